/// <summary>
/// The verifier a handler uses until it is given one: the application's default check of the
/// user's ID and password.
/// </summary>
internal class DefaultUserVerifier : IUserVerifier
{
    private SOLTADEX.Server.DefaultUserVerifier userVerifier = new SOLTADEX.Server.DefaultUserVerifier();

    public bool VerifyUser(string systemToken, string userID, string password, out string failureCause)
    {
        failureCause = null;
        return this.userVerifier.VerifyUser(userID, password);
    }
}
