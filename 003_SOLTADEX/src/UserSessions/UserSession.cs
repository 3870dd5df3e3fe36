namespace UserSessions
{
    /// <summary>
    /// A user's session on the server.
    /// </summary>
    internal class UserSession
    {
    }
}
