namespace VideoCapture2
{
    using ESBasic;
    using SOLTADEX.Passive.OSPlatform;
    using System;
    using System.Drawing;

    internal interface CaptureEngine : IDisposable
    {
        event CbGeneric<int, int> FrameDiscarded;

        /// <summary>
        /// Frame handlers receive the engine itself, so one handler can serve several engines.
        /// </summary>
        void AddFrameHandler(CbGeneric<CaptureEngine, DataBuffer> handler);

        void RemoveFrameHandler(CbGeneric<CaptureEngine, DataBuffer> handler);

        event CbGeneric<CaptureEngine, DataBuffer, bool> VideoCaptured;

        event CbGeneric<CaptureEngine, Exception> VideoError;

        event CbGeneric<CaptureEngine, Size> VideoSizeChanged;

        Size VideoSizeRevised { get; }

        bool IsCapturing { get; }

        IVideoCapturer Capturer { get; }

        int DeviceIndex { get; set; }

        void Start();

        void Stop();

        /// <summary>
        /// Pause and Resume are separate operations from Start and Stop.
        /// </summary>
        void Pause();

        void Resume();
    }
}
