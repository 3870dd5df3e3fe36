using System.Net.Sockets;

namespace SOLTADEX.Communication.Plus.Application.P2PSession
{
    /// <summary>
    /// “响应公网的UDP端口号”消息类。
    /// 1、作用于点对点内网穿透过程。
    /// </summary>
    public class ResPublicUdpPortContract
    {
        /// <summary>
        /// “响应公网的UDP端口号”消息类的实例的初始化。
        /// </summary>
        public ResPublicUdpPortContract()
        { }

        /// <summary>
        /// “响应公网的UDP端口号”消息类的实例的初始化。
        /// </summary>
        /// <param name="port">公网UDP端口号。</param>
        public ResPublicUdpPortContract(int port)
        {
            // No range check: any int is kept, although UDP ports only span 0 to 65535.
            this.PublicUdpPort = port;
        }


        /// <summary>
        /// 公网UDP端口号。
        /// </summary>
        public int PublicUdpPort
        {
            get;
            set;
        }

    }

}
