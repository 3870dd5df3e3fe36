namespace ChannelModel
{
    using System.Net;

    /// <summary>
    /// A channel opened to another user: the user, the address it reaches and its mode (0 for a
    /// direct channel).
    /// </summary>
    internal class ChannelInfo
    {
        private IPEndPoint address;
        private int mode;

        public ChannelInfo(string destUserID, IPEndPoint address, int mode)
        {
            this.DestUserID = destUserID;
            this.address = address;
            this.mode = mode;
        }

        public string DestUserID { get; private set; }

        public IPEndPoint GetAddress()
        {
            return this.address;
        }

        public int GetMode()
        {
            return this.mode;
        }
    }
}
