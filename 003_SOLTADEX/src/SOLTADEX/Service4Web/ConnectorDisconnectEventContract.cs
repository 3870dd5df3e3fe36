/*
 * Carries the reason a multimedia device was disconnected, sent from the server to a remote client
 * along with the owner ID and device type. The constructor takes the reason as a
 * SOLTADEX.Passive.ConnectorDisconnectedType value but keeps it as text in a string property.
 */
using System.Security.Cryptography;
using System.Management;


namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// Server发送给远端客户端修改多媒体设备断开链接的原因
    ///</summary>
    public class ConnectorDisconnectEventContract : IBaseContract
    {
        /// <summary>
        /// 所有者ID的名称
        ///</summary>
        public string OwnerID {
             set;
             get;
        }
        /// <summary>
        /// 多媒体设备的类型
        ///</summary>
        public MultimediaDeviceType MultimediaDeviceType {
             set;
             get;
        }

        /// <summary>
        /// 多媒体设备断开链接的原因
        ///</summary>
        public string ConnectorDisconnectedType { set; get; }

        public ConnectorDisconnectEventContract()
        {
        }
        public ConnectorDisconnectEventContract(string _ownerID, MultimediaDeviceType _multimediaDeviceType, SOLTADEX.Passive.ConnectorDisconnectedType _connectorDisconnectedType)
        {
           this.OwnerID = _ownerID;
           this.MultimediaDeviceType = _multimediaDeviceType;
           // Enum ToString yields the member's name, so the property holds text rather than a
           // number, and a value with no named member becomes its digits, such as "7".
           this.ConnectorDisconnectedType = _connectorDisconnectedType.ToString();
        }
    }
}
