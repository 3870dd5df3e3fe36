using PeerSessions;

namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// Tells whether a user is online on the server.
    /// </summary>
    internal class FriendFilter
    {
        private UserRegistry users;

        public FriendFilter(UserRegistry users)
        {
            this.users = users;
        }

        public bool ContainsUser(string userID)
        {
            return this.users.ContainsUser(userID);
        }
    }
}
