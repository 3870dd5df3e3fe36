namespace Networking.Udp
{
    /// <summary>
    /// What UdpSession's DataReceived carries; nothing reads its members.
    /// </summary>
    internal class SessionEventArgs
    {
    }
}
