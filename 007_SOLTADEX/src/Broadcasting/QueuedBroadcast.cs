namespace Broadcasting
{
    /// <summary>
    /// A broadcast kept until it can be handled: who sent it, to whom, its tag and its content.
    /// </summary>
    internal class QueuedBroadcast
    {
        private string sourceUserID;
        private string destUserID;
        private int tag;

        public QueuedBroadcast(string sourceUserID, string destUserID, int tag, byte[] content)
        {
            this.sourceUserID = sourceUserID;
            this.destUserID = destUserID;
            this.tag = tag;
            this.Content = content;
        }

        public string GetSourceUserID()
        {
            return this.sourceUserID;
        }

        public int GetTag()
        {
            return this.tag;
        }

        public byte[] Content { get; private set; }
    }
}
