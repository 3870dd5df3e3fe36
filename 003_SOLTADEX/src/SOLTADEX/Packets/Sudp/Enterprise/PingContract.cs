namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// A ping between two users through the server; the answer carries it back.
    /// </summary>
    public class PingContract
    {
    }
}
