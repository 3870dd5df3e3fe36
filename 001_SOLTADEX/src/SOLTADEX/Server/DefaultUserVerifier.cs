namespace SOLTADEX.Server
{
    /// <summary>
    /// Lets a user in when the user ID is not empty and within GlobalUtil.MaxLengthOfUserID, and,
    /// once GlobalUtil holds a non-empty authorized user, only when ID and password are that user's.
    /// </summary>
    public class DefaultUserVerifier : IUserVerifier
    {
        public bool VerifyUser(string userID, string password)
        {
            if (string.IsNullOrEmpty(userID) || userID.Length > GlobalUtil.MaxLengthOfUserID)
            {
                return false;
            }

            if (string.IsNullOrEmpty(GlobalUtil.AuthorizedUser))
            {
                return true;
            }

            return userID == GlobalUtil.AuthorizedUser && password == GlobalUtil.AuthorizedPassword;
        }
    }
}
