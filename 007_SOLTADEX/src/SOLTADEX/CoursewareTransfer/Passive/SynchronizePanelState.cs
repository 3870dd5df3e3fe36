namespace SOLTADEX.CoursewareTransfer.Passive
{
    /// <summary>
    /// What the courseware transfer manager is doing: nothing, or moving files one way.
    /// </summary>
    internal enum SynchronizePanelState
    {
        Idel = 0,
        Downloading,
        Uploading
    }
}
