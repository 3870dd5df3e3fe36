using System;
using System.Drawing;
using ESBasic;

namespace SOLTADEX.Passive.Core
{
    /// <summary>
    /// 视频采集器：摄像头、桌面或者外部视频源。
    /// </summary>
    public interface IVideoCapturer : IDisposable
    {
        /// <summary>
        /// True when VideoCaptured hands out encoded frames rather than raw pixels.
        /// </summary>
        bool IsEncodedVideoData { get; }

        /// <summary>
        /// The size actually used, which can differ from the one requested.
        /// </summary>
        Size VideoSizeRevised { get; }

        bool IsVideoCapturing { get; }

        /// <summary>
        /// Raw frames come out as RGBA32 when set, else as RGB24.
        /// </summary>
        bool OutputRGBA { get; set; }

        /// <summary>
        /// True when the capturer can raise Yuv420pCaptured.
        /// </summary>
        bool SupportOutputYuv420p { get; }

        void StartVideo();

        void StopVideo();

        void ChangeVideoSize(Size newSize);

        void ChangeFrameRate(int fps);

        /// <summary>
        /// The bool tells whether the frame is a key frame.
        /// </summary>
        event CbGeneric<byte[], bool> VideoCaptured;

        event CbGeneric<byte[]> Yuv420pCaptured;

        event CbGeneric<Exception> VideoError;

        event CbGeneric<Size> VideoSizeChanged;
    }
}
