/*
 * Carries the camera and microphone device indexes, the camera resolution and encode quality, and
 * switches for sending video and audio. All of them are plain auto-properties with no validation.
 */
namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// MultimediaManager初始化后，用此类设置其参数。
    /// </summary>
    public class SetMultimediaManagerParametersContract
    {
        public int CameraDeviceIndex { get; set; }

        public int CameraVideoWidth { get; set; }

        public int CameraVideoHight { get; set; }

        public int CameraEncodeQuality { get; set; }

        public bool OutputVideo { get; set; }

        public int MicrophoneDeviceIndex { get; set; }

        public bool OutputAudio { get; set; }
    }
}
