namespace SOLTADEX.Passive.MicroMessages
{
    /// <summary>
    /// A short message from the server to its assistant users.
    /// </summary>
    internal class MicroMessage
    {
    }
}
