namespace FileEvents
{
    /// <summary>
    /// What the transfer events carry: the project (a Messages.FileTaskInfo) they are about.
    /// </summary>
    internal abstract class FileTransCompletedArgs
    {
    }
}
