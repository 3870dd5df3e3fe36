/*
 * Carries a request to disconnect one guest for a multimedia device type, with a flag saying
 * whether that guest should be told.
 */
using System.Security.Cryptography;
using System.Management;

namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 断开链接的请求
    ///</summary>
    public class DisconnectGuestContract : IBaseContract
    {
        /// <summary>
        /// 需要断开链接的GuestID
        ///</summary>
        public string GuestID {
             set;
             get;
        }
        /// <summary>
        /// 断开链接的设备类型
        ///</summary>
        public MultimediaDeviceType MultimediaDeviceType {
             set;
             get;
        }
        /// <summary>
        /// 是否通知对方
        ///</summary>
        public bool NotifyGuest {
             set;
             get;
        }
        /// <summary>
        /// Leaves GuestID null, the device type at its enum default and NotifyGuest false, so no
        /// notice is requested unless the flag is set.
        /// </summary>
        public DisconnectGuestContract()
        {
        }
        public DisconnectGuestContract(string guestID, MultimediaDeviceType deviceType, bool notifyGuest)
        {
           this.GuestID = guestID;
           this.MultimediaDeviceType = deviceType;
           this.NotifyGuest = notifyGuest;
        }
    }
}
