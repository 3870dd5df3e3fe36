using System;
using System.Drawing;
using ESBasic;

namespace SOLTADEX.Passive.Core
{
    /// <summary>
    /// 视频采集器：摄像头、桌面或者外部视频源。The platform capturer (OSPlatform.IVideoCapturer,
    /// which the manager's camera captures through) with what a Core source adds.
    /// </summary>
    public interface IVideoCapturer : SOLTADEX.Passive.OSPlatform.IVideoCapturer
    {
        /// <summary>
        /// Raw frames come out as RGBA32 when set, else as RGB24.
        /// </summary>
        bool OutputRGBA { get; set; }

        /// <summary>
        /// True when the capturer can raise Yuv420pCaptured.
        /// </summary>
        bool SupportOutputYuv420p { get; }

        void ChangeFrameRate(int fps);

        event CbGeneric<byte[]> Yuv420pCaptured;
    }
}
