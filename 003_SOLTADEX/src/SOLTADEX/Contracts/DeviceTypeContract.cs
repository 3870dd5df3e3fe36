/*
 * Carries only a MultimediaDeviceType, as a private field behind a get/set property. The empty
 * constructor leaves it at the enum's default value, and the other constructor sets it directly.
 */
using SOLTADEX.Passive;

namespace SOLTADEX.Contracts
{
    /// <summary>
    /// 设备类型 契约
    /// </summary>
    public class DeviceTypeContract
    {
        /// <summary>
        /// 多媒体设备类型
        /// </summary>
        public MultimediaDeviceType MultimediaDeviceType
        {
            get { return multimediaDeviceType; }
            set { multimediaDeviceType = value; }
        }
        private MultimediaDeviceType multimediaDeviceType;

        public DeviceTypeContract()
        {
        }
        public DeviceTypeContract(MultimediaDeviceType type)
        {
            this.multimediaDeviceType = type;
        }
        
    }
}
