namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// The endpoint the server sees a user at.
    /// </summary>
    public class UserIpeResContract
    {
        public UserIpeResContract()
        {
        }

        public UserIpeResContract(string ipAddress, int port)
        {
            this.IPAddress = ipAddress;
            this.Port = port;
        }

        public string IPAddress { get; set; }

        public int Port { get; set; }
    }
}
