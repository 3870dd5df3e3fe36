using Protocol2;

namespace Events
{
    /// <summary>
    /// A file offered by the peer senderID: its project, name, length and the sender's comment.
    /// </summary>
    internal delegate void FileRequestHandler(string projectID, string senderID, string fileName, ulong totalSize, FileRequestKind kind, string comment);
}
