namespace SOLTADEX
{
    /// <summary>
    /// Settings shared by the server and the client library: the authorized user the server
    /// accepts, the longest user ID, and the longest message.
    /// </summary>
    public static class GlobalUtil
    {
        private static string authorizedUser = null;
        private static string authorizedPassword = null;
        private static byte maxLengthOfUserID = 20;
        private static int maxLengthOfMessage = 1024 * 1024 * 10;

        public static string AuthorizedUser
        {
            get { return authorizedUser; }
        }

        public static string AuthorizedPassword
        {
            get { return authorizedPassword; }
        }

        public static byte MaxLengthOfUserID
        {
            get { return maxLengthOfUserID; }
        }

        /// <summary>
        /// Longest message, header included, that the engines send or take.
        /// </summary>
        public static int MaxLengthOfMessage
        {
            get { return maxLengthOfMessage; }
        }

        public static void SetAuthorizedUser(string user, string password)
        {
            authorizedUser = user;
            authorizedPassword = password;
        }

        public static void SetMaxLengthOfUserID(byte maxLength)
        {
            maxLengthOfUserID = maxLength;
        }
    }
}
