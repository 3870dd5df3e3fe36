namespace Networking3
{
    /// <summary>
    /// The channel's P2P side. The server's logon answer says whether P2P is allowed; where it is
    /// not, no P2P channel is opened and everything goes through the server.
    /// </summary>
    internal class P2PController
    {
        public bool P2PEnabled { get; set; }

        public void TryP2PConnect(string destUserID)
        {
        }

        public bool IsP2PChannelExist(string destUserID)
        {
            return false;
        }
    }
}
