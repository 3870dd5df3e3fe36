/*
 * Carries a disconnect request started by a Hall client, naming the guest ID that Hall generated
 * and the multimedia device type.
 */
using System.Security.Cryptography;
using System.Management;

namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// Hall客户端发送发起的断开链接的请求
    ///</summary>
    public class MultimediaDisconnectEventContract : IBaseContract
    {
        /// <summary>
        /// guestID(Hall生成发送过来的)
        ///</summary>
        public string GuestID {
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
        /// Leaves GuestID null and the device type at its enum default until both are set.
        /// </summary>
        public MultimediaDisconnectEventContract()
        {
        }
        public MultimediaDisconnectEventContract(string _guestID, MultimediaDeviceType _multimediaDeviceType)
        {
           this.GuestID = _guestID;
           this.MultimediaDeviceType = _multimediaDeviceType;
        }
    }
}
