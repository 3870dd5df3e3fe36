using System;

namespace SOLTADEX.Communication.Basic.Server.UserManagement
{
    /// <summary>
    /// 用户用于P2P连接的地址：公网（服务器看到的）和内网（本机的）IP及其TCP、UDP端口。
    /// </summary>
    [Serializable]
    public class P2PAddress
    {
        public string PublicIP { get; set; }

        public int PublicTcpPort { get; set; }

        public int PublicUdpPort { get; set; }

        public string PrivateIP { get; set; }

        public int PrivateTcpPort { get; set; }

        public int PrivateUdpPort { get; set; }
    }
}
