using System.Drawing;

using ESBasic;
using SOLTADEX.Passive;

namespace SOLTADEX.Server.ExDeviceInput{
    /// <summary>
    /// Capture settings for one device owner. CameraVideoSize is sent back to each new camera
    /// watcher on connect.
    /// </summary>
    public class DeviceParas{

        /// <summary>
        /// 表示摄像头的分辨率
        /// </summary>
        public Size CameraVideoSize { get; set; }
             
        /// <summary>
        /// 表示摄像机视频的编解码方式
        /// </summary>
        public VideoCodecType VideoCodecType { get; set; }

        /// <summary>
        /// 表示摄像机音频的编解码方式
        /// </summary>
        public AudioCodecType AudioCodecType { get; set; }
    }
}
