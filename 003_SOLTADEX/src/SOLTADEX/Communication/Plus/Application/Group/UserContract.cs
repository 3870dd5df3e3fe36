/*
 * Carries one user ID as a settable property; the parameterless constructor leaves it null, the
 * other sets it directly.
 */
namespace SOLTADEX.Communication.Plus.Application.Group
{
    public class UserContract
    {
        private string userID;
        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        public UserContract()
        {
        }

        public UserContract(string _userID)
        {
            userID = _userID;
        }

    }
}
