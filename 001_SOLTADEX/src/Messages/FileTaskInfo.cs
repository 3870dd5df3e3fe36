using System.IO;
using FileEvents;

namespace Messages
{
    /// <summary>
    /// One file being sent or received: its project ID, its path on this side (the sender's file, or
    /// the offered name until the receiver gives where it saves it), its peer, length and comment, and
    /// how far it has got.
    /// </summary>
    internal class FileTaskInfo : FileTransCompletedArgs
    {
        private string projectID;
        private string filePath;
        private bool isSender;
        private string comment;

        public FileTaskInfo(string projectID, string filePath, string peerID, ulong totalSize, bool isSender, string comment)
        {
            this.projectID = projectID;
            this.filePath = filePath;
            this.PeerID = peerID;
            this.TotalSize = totalSize;
            this.isSender = isSender;
            this.comment = comment;
        }

        internal string PeerID { get; set; }

        internal ulong TotalSize { get; private set; }

        internal ulong TransferedSize { get; set; }

        /// <summary>
        /// The receiver's file while it is being written.
        /// </summary>
        internal Stream Stream { get; set; }

        internal volatile bool Canceled;

        public string GetMessageID()
        {
            return this.projectID;
        }

        public string GetFilePath()
        {
            return this.filePath;
        }

        internal void SetFilePath(string path)
        {
            this.filePath = path;
        }

        public bool IsSender()
        {
            return this.isSender;
        }

        public string GetComment()
        {
            return this.comment;
        }
    }
}
