using SOLTADEX.Communication.Basic.Server;

namespace App.Security
{
    /// <summary>
    /// Verifies a logon with the application's default check of the user's ID and password
    /// (SOLTADEX.Server.DefaultUserVerifier: a valid ID, and the authorized user once one is set).
    /// </summary>
    internal class AuthenticationHandler : IAuthenticator
    {
        public bool VerifyUser(string loginName, string loginPass, string serialNo, out string returnMsg)
        {
            returnMsg = null;
            return new SOLTADEX.Server.DefaultUserVerifier().VerifyUser(loginName, loginPass);
        }

        public string GetSessionKey(SOLTADEX.Communication.Basic.AgileIPE ipe, int userName, string password)
        {
            return null;
        }

        public AuthenticationHandler()
        {
        }
    }
}
