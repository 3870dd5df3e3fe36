/*
 * Reports whether a multimedia device of the given type is working while devices are detected, as
 * an IBaseContract pairing the device type with a flag.
 */
using System.Security.Cryptography;
using System.Management;


namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 多媒体设备是否在工作(Detect设备时)
    ///</summary>
    public class DeviceIsWorkingContract : IBaseContract
    {
        /// <summary>
        /// 设备类型
        ///</summary>
        public MultimediaDeviceType MultimediaDeviceType {
             set;
             get;
        }
        /// <summary>
        /// 是否正在工作
        ///</summary>
        public bool DeviceIsWorking {
             set;
             get;
        }
        /// <summary>
        /// The flag starts false and the type at its enum default when this constructor is used.
        /// </summary>
        public DeviceIsWorkingContract()
        {
        }
        public DeviceIsWorkingContract(MultimediaDeviceType multimediaDeviceType, bool isWorking)
        {
           this.MultimediaDeviceType = multimediaDeviceType;
           this.DeviceIsWorking = isWorking;
        }
    }
}
