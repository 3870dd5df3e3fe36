/*
 * Describes one server endpoint as a serializable set of address, port, numeric ID and label.
 */
using System;

namespace ServerEndpoints
{
    [Serializable]
    internal class ServerAddress
    {
        public ServerAddress()
        {

        }
        /// <summary>
        /// Field initializers run first, so these values replace the defaults; the label stays
        /// empty.
        /// </summary>
        public ServerAddress(string _ip, int _port, int _serverID)
        {
            ip = _ip;
            port = _port;
            serverID = _serverID;
        }
        /// <summary>
        /// Defaults when the parameterless constructor is used: address from this static call, port
        /// 6543, ID 0.
        /// </summary>
        string ip = UueqWruxxfoAWUOLXqy.ef.ahf();
        int port = 6543;
        int serverID = 0;
        string label= string.Empty;

        public string Ip
        {
            get { return this.ip; }
            set { this.ip = value; }
        }
        
        public int Port
        {
            get { return this.port; }
            set { this.port = value; }
        }

        public int ServerId
        {
            get { return this.serverID; }
            set { this.serverID = value; }
        }
        
        public string Label
        {
            get { return this.label; }
            set { this.label = value; }
        }

        public override string ToString()
        {
            // Passes ID, label, address and port, in that order, to a stored format string.
            return string.Format(ResourceStrings.ev("UwBlAHIAdgBlAHIASQBEADoAewAwAH0ALABTAGUAcgB2AGUAcgBOAGEAbQBlADoAewAxAH0ALABJAFAAOgB7ADIAfQAsAFAAbwByAHQAOgB7ADMAfQA="), this.serverID, label, ip, port);
        }
    }
}
