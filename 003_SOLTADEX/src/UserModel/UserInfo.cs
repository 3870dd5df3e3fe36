using System.Net;
using PeerModels;

namespace UserModel
{
    /// <summary>
    /// A user the server knows; when the user was pushed out, also who and where.
    /// </summary>
    internal class UserInfo : PeerInfo
    {
        /// <summary>
        /// The user's ID.
        /// </summary>
        public string GetUserID()
        {
            return this.UserID;
        }

        public string PushedOutID { get; set; }

        public IPEndPoint PushedOutPersonIpe { get; set; }
    }
}
