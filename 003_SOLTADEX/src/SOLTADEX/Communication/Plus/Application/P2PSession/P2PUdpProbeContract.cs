using System.Net;

using SOLTADEX.Communication.Basic;

namespace SOLTADEX.Communication.Plus.Application.P2PSession
{
    /// <summary>
    /// “P2P内网环境下探测UDP消息类型”消息类。
    /// </summary>
    public class P2PUdpProbeContract
    {
        /// <summary>
        /// Leaves EndingIPE null until it is set.
        /// </summary>
        public P2PUdpProbeContract()
        { }

        public P2PUdpProbeContract(IPEndPoint _endingIPE)
        {
            // The given IPEndPoint is wrapped in an AgileIPE rather than stored directly.
            this.EndingIPE = new AgileIPE { IPAddress = _endingIPE.Address.ToString(), Port = _endingIPE.Port };
        }

        /// <summary>
        /// 发送的内网节点的公网UDP终结点。
        /// </summary>
        public AgileIPE EndingIPE
        {
            get;
            set;
        }
        
    }
}
