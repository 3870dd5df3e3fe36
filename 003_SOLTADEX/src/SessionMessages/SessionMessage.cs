namespace SessionMessages
{
    /// <summary>
    /// A message that arrived in a user's session.
    /// </summary>
    internal class SessionMessage
    {
    }
}
