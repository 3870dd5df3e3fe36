/// <summary>
/// Verifies a user who logs on to the server: the client's system token, the user's ID and
/// password; on refusal failureCause says why.
/// </summary>
internal interface IUserVerifier
{
    bool VerifyUser(string systemToken, string userID, string password, out string failureCause);
}
