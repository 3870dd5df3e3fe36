/*
 * Implements IAuthenticator so that every user check succeeds and every session-key lookup returns
 * null, whatever arguments are passed.
 */
namespace Authentication
{
    class StubUserValidator : IAuthenticator
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool VerifyUser(string userID, string password, string extraInfo, out string failureCause)
        {
            // The out parameter must be assigned on every path; null means there is no failure to
            // report.
            failureCause = null;
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ResolveSessionKey(SOLTADEX.Communication.Basic.AgileIPE endPoint, int number, string text)
        {
            // Callers get null for any endpoint, number or text.
            return null;
        }
    }
}
