/*
 * Carries the report that automatic reconnection of a multimedia device failed, as an
 * IBaseContract holding the sender's GuestID, the device type and the connection result. Build it
 * empty and set all three properties, or pass all three values to the second constructor, which
 * only stores them.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using SOLTADEX.Passive;


namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 多媒体设备AutoConnection失败
    ///</summary>
    public class ConnectorAutoReconnectFailedContract : IBaseContract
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
        /// 链接结果
        ///</summary>
        public ConnectResult ConnectResult {
             set;
             get;
        }
        /// <summary>
        /// Leaves OwnerID null and both enum properties at their default values until they are set.
        /// </summary>
        public ConnectorAutoReconnectFailedContract()
        {
        }
        public ConnectorAutoReconnectFailedContract(string _ownerID, MultimediaDeviceType _multimediaDeviceType, ConnectResult _connectResult)
        {
           this.OwnerID = _ownerID;
           this.MultimediaDeviceType = _multimediaDeviceType;
           this.ConnectResult = _connectResult;

        }
    }
}
