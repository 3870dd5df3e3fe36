/*
 * Creates a capturer per camera index, and encoders and decoders for a frame size, with a decoder
 * flag for RGB/BGR order. It also reports the camera count and each camera's DeviceState.
 */
using System.Drawing;

namespace SOLTADEX.Passive.OSPlatform
{
    public interface IVideoFactory
    {
        /// <summary> 创建视频采集器 </summary>
        IVideoCapturer CreateVideoCapturer(int deviceIndex);

        int GetCameraCount();

        DeviceState GetCameraState(int cameraDeviceIndex);

        IVideoEncoder CreateVideoEncoder(Size videoSize);

        /// <summary> 创建视频解码器 </summary>
        IVideoDecoder CreateVideoDecoder(Size videoSize, bool swapRGB_BGR);
    }
}
