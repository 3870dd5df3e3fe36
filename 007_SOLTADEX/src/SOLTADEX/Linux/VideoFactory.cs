using System;
using System.Drawing;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Core;
using SOLTADEX.Passive.OSPlatform;

namespace SOLTADEX.Linux
{
    /// <summary>
    /// The manager's video factory until the program sets another: cameras through the native
    /// capture library, codecs through the native codec library.
    /// </summary>
    internal class VideoFactory : IVideoFactory
    {
        private IMultimediaManager manager;

        public VideoFactory(IMultimediaManager manager)
        {
            this.manager = manager;
        }

        public SOLTADEX.Passive.OSPlatform.IVideoCapturer CreateVideoCapturer(int deviceIndex)
        {
            return new CameraCapture.CameraVideoCapturer(deviceIndex);
        }

        public int GetCameraCount()
        {
            return Camera.GetCameraCount();
        }

        public SOLTADEX.Passive.DeviceState GetCameraState(int cameraDeviceIndex)
        {
            return Camera.GetCameraState(cameraDeviceIndex);
        }

        /// <summary>
        /// As CodecFactory makes a camera's encoder: H.264 at the manager's frame rate, a key frame
        /// at least every MaxInterval4CameraKeyFrame seconds; no bit rate, since the camera's bit
        /// rate control is None by default and the quantizer (set by the camera) rules.
        /// </summary>
        public SOLTADEX.Passive.OSPlatform.IVideoEncoder CreateVideoEncoder(Size videoSize)
        {
            int frameRate = Math.Max(this.manager.MaxCameraFrameRate, 1);
            return new Video.Encoding.NativeVideoEncoder(new ESBasic.Loggers.EmptyAgileLogger(), false, false, GpuType._Unknown, (FFMpegVCodecType)0, frameRate, videoSize, 0, this.manager.Advanced.MaxInterval4CameraKeyFrame * frameRate, 0);
        }

        public SOLTADEX.Passive.OSPlatform.IVideoDecoder CreateVideoDecoder(Size videoSize, bool swapRGB_BGR)
        {
            return new Video.Decoding.NativeVideoDecoder(videoSize, swapRGB_BGR);
        }
    }
}
