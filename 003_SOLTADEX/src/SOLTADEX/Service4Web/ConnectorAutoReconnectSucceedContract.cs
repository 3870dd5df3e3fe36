/*
 * Carries the notice that automatic reconnection of a multimedia device succeeded, as an
 * IBaseContract holding the sender's GuestID and the device type.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;


namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 多媒体设备AutoConnection成功
    ///</summary>
    public class ConnectorAutoReconnectSucceedContract : IBaseContract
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
        public ConnectorAutoReconnectSucceedContract()
        {
        }
        public ConnectorAutoReconnectSucceedContract(string _ownerID, MultimediaDeviceType _multimediaDeviceType)
        {
           this.OwnerID = _ownerID;
           this.MultimediaDeviceType = _multimediaDeviceType;

        }
    }
}
