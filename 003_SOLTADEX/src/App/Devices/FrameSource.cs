using SOLTADEX;
using SOLTADEX.Passive;

namespace App.Devices
{
    /// <summary>
    /// Frame source for a single capture device. It starts with the discard mode set to None.
    /// </summary>
    internal class FrameSource : MediaSourceBase
    {
        private FrameDisardedMode discardMode;
        private MultimediaDeviceType deviceType;
        private int queueSize;

        public FrameSource(MultimediaDeviceType deviceType)
        {
            this.discardMode = FrameDisardedMode.None;

            // Two frames are queued in low-latency mode and four otherwise. At 25 fps that is
            // about 80 ms of buffering against 160 ms.
            this.queueSize = IsLowLatency() ? 2 : 4;
        }

        public bool CanCapture() { return true; }

        private bool IsLowLatency() { return true; }

        /// <summary>
        /// Device setup runs once, before the first FrameSource is created.
        /// </summary>
        static FrameSource()
        {
            InitializeDevices();
        }

        internal static void ResetDevices() { }

        internal static void ReleaseDevice(object device) { }

        internal static object GetSourceHandle() { return null; }

        internal static FrameDisardedMode GetDiscardMode(object source) { return default(FrameDisardedMode); }

        internal static bool IsDeviceOpen() { return true; }

        internal static bool IsStreaming() { return true; }

        internal static object GetFrameBuffer() { return null; }

        internal static int GetFrameIndex(object frame) { return 0; }

        internal static object GetFrameData(object frame) { return null; }

        internal static bool IsSameFrame(object first, object second) { return true; }

        internal static object CreateDeviceHandle(object owner, MultimediaDeviceType type) { return null; }

        internal static bool CanAttachTo(object source, object target) { return true; }

        internal static bool CanDetachFrom(object source, object target) { return true; }

        internal static void InitializeDevices() { }
    }
}
