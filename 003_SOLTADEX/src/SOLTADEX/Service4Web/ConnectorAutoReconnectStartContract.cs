/*
 * Carries the notice that automatic reconnection has begun for a multimedia device that lost its
 * connection, as an IBaseContract holding the sender's GuestID and the device type.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;


namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 多媒体设备断开链接时，开始AutoConnection的通知
    ///</summary>
    public class ConnectorAutoReconnectStartContract : IBaseContract
    {
        /// <summary>
        /// 发送者的GuestID
        ///</summary>
        public string OwnerID {
             set;
             get;
        }
        /// <summary>
        /// 多媒体设备类型
        ///</summary>
        public MultimediaDeviceType MultimediaDeviceType {
             set;
             get;
        }
        /// <summary>
        /// Leaves OwnerID null and MultimediaDeviceType at its enum default until both are set.
        /// </summary>
        public ConnectorAutoReconnectStartContract()
        {
        }
        public ConnectorAutoReconnectStartContract(string _ownerID, MultimediaDeviceType _multimediaDeviceType)
        {
           this.OwnerID = _ownerID;
           this.MultimediaDeviceType = _multimediaDeviceType;

        }
    }
}
