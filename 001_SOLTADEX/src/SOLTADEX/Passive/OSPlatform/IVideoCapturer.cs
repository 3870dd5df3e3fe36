/*
 * Disposable camera source. StartVideo and StopVideo bracket capture; frames arrive through
 * VideoCaptured with a flag, and errors and size changes have their own events.
 */
using System;
using System.Drawing;
using ESBasic;

namespace SOLTADEX.Passive.OSPlatform
{
    /// <summary>
    /// 视频捕获、编码器。
    /// </summary>
    public interface IVideoCapturer : IDisposable
    {
        bool IsEncodedVideoData { get; }

        Size VideoSizeRevised { get; }

        bool IsVideoCapturing { get; }

        void StartVideo();

        void StopVideo();

        void ChangeVideoSize(Size newSize);

        event CbGeneric<byte[], bool> VideoCaptured;

        event CbGeneric<Exception> VideoError;

        event CbGeneric<Size> VideoSizeChanged;
    }
}
