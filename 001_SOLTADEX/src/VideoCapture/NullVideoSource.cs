/*
 * Stands in as a capture engine that never captures. Every query reports an idle, empty source:
 * not capturing, not paused, zero frames, zero size and no capturer. The control methods do
 * nothing. Frame handlers are only collected into a private delegate, and the events are declared
 * here, so nothing reaches subscribers.
 */
namespace VideoCapture
{
    using System;
    using System.Drawing;

    using ESBasic;
    using SOLTADEX.Passive.OSPlatform;

    /// <summary>
    /// 视频捕获器。
    /// </summary>
    internal class NullVideoSource : CaptureEngine, IDisposable
    {
        /// <summary>
        /// Combined delegate of frame handlers; nothing in this class invokes it.
        /// </summary>
        private CbGeneric<CaptureEngine, DataBuffer> frameReceived;

        #region 事件定义
        /// <summary>
        /// Declared with new, so subscribers using a NullVideoSource reference attach here rather
        /// than to the base event, and this class never raises it.
        /// </summary>
        public new event CbGeneric<int, int> FrameDiscarded;

        public new event CbGeneric<CaptureEngine, DataBuffer, bool> VideoCaptured;

        public new event CbGeneric<CaptureEngine, Exception> VideoError;

        public new event CbGeneric<CaptureEngine, Size> VideoSizeChanged;
        #endregion

        /// <summary>
        /// 注册帧接收处理器。
        /// </summary>
        public void AddFrameReceivedHandler(CbGeneric<CaptureEngine, DataBuffer> handler)
        {
            // Delegate combination: adding one handler twice registers it twice, and each removal
            // drops one copy.
            this.frameReceived += handler;
        }

        /// <summary>
        /// 注销帧接收处理器。
        /// </summary>
        public void RemoveFrameReceivedHandler(CbGeneric<CaptureEngine, DataBuffer> handler)
        {
            this.frameReceived -= handler;
        }

        /// <summary>
        /// 是否正在捕获视频。
        /// </summary>
        /// <value>
        /// 如果正在捕获视频，则为真；否则，为假。
        /// </value>
        public bool IsCapturing => false;

        public bool IsPaused()
        {
            return false;
        }

        /// <summary>
        /// Because new hides rather than overrides, a call through a CaptureEngine reference
        /// reaches the base method, not this empty one.
        /// </summary>
        public new void Dispose()
        {

        }

        public new void Reset()
        {
            return;
        }

        public new void Pause()
        {

        }
        /// <summary>
        /// 开始捕获。
        /// </summary>
        public new void Start()
        {
        }

        /// <summary>
        /// 停止捕获。
        /// </summary>
        public new void Stop()
        {
        }

        public int GetFrameCount()
        {
            return 0;
        }

        public void SetFrameCount(int count)
        {
        }

        /// <summary>
        /// Gets the size of the video revised.
        /// </summary>
        /// <value>
        /// The size of the video revised.
        /// </value>
        public Size VideoSizeRevised
        {
            get
            {
                return new Size(0, 0);
            }
        }

        public Size GetVideoSize()
        {
            return new Size(0, 0);
        }

        public IVideoCapturer GetCapturer()
        {
            // Always null, so callers must handle a missing capturer.
            return null;
        }
    }
}
