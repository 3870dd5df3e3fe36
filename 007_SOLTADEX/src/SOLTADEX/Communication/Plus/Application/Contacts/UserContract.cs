/*
 * Carries one user's identifier, exposed through the read-write UserID property.
 */
namespace SOLTADEX.Communication.Plus.Application.Contacts
{
    public class UserContract
    {
        private string userID;
        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }
    }
}
