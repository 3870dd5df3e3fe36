/*
 * Carries the lists of cameras, microphones and speakers to send, each kept in its own List
 * property on an IBaseContract.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using SOLTADEX.Passive;
using System.Management;


namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 发送多媒体设备列表
    ///</summary>
    public class DeviceListContract : IBaseContract
    {
        /// <summary>
        /// 摄像头列表
        ///</summary>
        public List<CameraInformation> CameraInformationList {
             // There is no constructor, so this list and the other two stay null until assigned,
             // and readers should check for null before iterating.
             set;
             get;
        }
        /// <summary>
        /// 麦克风列表
        ///</summary>
        public List<MicrophoneInformation> MicrophoneInformationList {
             set;
             get;
        }
        /// <summary>
        /// 扬声器列表
        ///</summary>
        public List<SpeakerInformation> SpeakerInformationList {
             set;
             get;
        }
    }
}
