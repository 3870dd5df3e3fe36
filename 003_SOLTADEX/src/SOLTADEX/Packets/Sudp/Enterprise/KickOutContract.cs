namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// Asks the server to kick a user out.
    /// </summary>
    public class KickOutContract
    {
        public string UserBeKickedOut { get; set; }
    }
}
