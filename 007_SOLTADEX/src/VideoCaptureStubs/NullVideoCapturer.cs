using System;
using System.Drawing;

using SOLTADEX.Passive.Core;

namespace VideoCaptureStubs
{
    /// <summary>
    /// Stub capturer: never captures or raises frames, reports a 0x0 size and no buffered frames.
    /// </summary>
    internal class NullVideoCapturer : CaptureSource, IDisposable
    {
        /// <summary>
        /// Handlers added here are stored but never invoked by this class.
        /// </summary>
        private ESBasic.CbGeneric<CaptureSource, Byte[]> frameCaptured;

        private bool ready;

        public event ESBasic.CbGeneric<int, int> FrameDiscarded;

        public void AddFrameCapturedHandler(ESBasic.CbGeneric<CaptureSource, Byte[]> handler)
        {
            frameCaptured += handler;
        }

        public void RemoveFrameCapturedHandler(ESBasic.CbGeneric<CaptureSource, Byte[]> handler)
        {
            frameCaptured -= handler;
        }

        public event ESBasic.CbGeneric<CaptureSource, Byte[], bool> VideoCaptured;

        public event ESBasic.CbGeneric<CaptureSource, System.Exception> VideoError;

        public event ESBasic.CbGeneric<CaptureSource, Size> VideoSizeChanged;

        public bool IsCapturing { get { return false; } }

        public bool IsPaused()
        {
            return false;
        }

        public void Resume()
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Only state this class keeps; nothing else reads or changes it.
        /// </summary>
        public bool IsReady()
        {
            return ready;
        }

        public void SetReady(bool value)
        {
            ready = value;
        }

        public int GetBufferedFrames()
        {
            return 0;
        }

        /// <summary>
        /// The count is discarded, so GetBufferedFrames still returns 0.
        /// </summary>
        public void SetBufferedFrames(int count)
        {
        }

        public void Reset()
        {
        }

        public Size VideoSizeRevised
        {
            get
            {
                return new Size(0, 0);
            }
        }

        public Size GetDefaultVideoSize()
        {
            return new Size(0, 0);
        }

        public void Flush()
        {
        }

        /// <summary>
        /// Callers get null, so any use of the result must check for it.
        /// </summary>
        public IVideoCapturer GetVideoCapturer()
        {
            return null;
        }
    }
}
