/*
 * Wraps a native video capture library through P/Invoke. Initialize stores the camera index, size
 * and rate, then creates a native handle and registers OnFrameCaptured as the native frame
 * callback. Start, Stop, ChangeFrameRate and Close then act on that handle. Each frame arrives as
 * a pointer and a length and is passed unchanged to the handlers attached through AddFrameHandler.
 * The handle is the shared state: every method that uses it returns early, or returns false, while
 * it is zero, and Close resets it to zero so later calls do nothing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CameraCapture
{
    internal class NativeVideoCapture : CaptureCore.CaptureBase
    {
        /// <summary>
        /// Holds the delegate handed to native code. Native code keeps only a function pointer, so
        /// keeping the delegate in a field keeps it reachable by the garbage collector while this
        /// object lives.
        /// </summary>
        private NativeVideoCapture.FrameCallback frameCallback;

        /// <summary>
        /// Zero before Initialize and after Close; each method that uses the handle checks for zero
        /// first.
        /// </summary>
        private IntPtr handle;

        private Size videoSize;

        private int cameraIndex;

        private int frameRate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<IntPtr, int> frameHandler;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<Exception> errorHandler;

        /// <summary>
        /// Signature native code calls for each frame: a pointer to the frame data and its length.
        /// </summary>
        internal delegate void FrameCallback(IntPtr rgba32, int len);

        [DllImport("libOraycnMedia.so", EntryPoint = "VideoCapInit")]
        internal static extern IntPtr VideoCapInit(int cameraIndex, int fps, int width, int height, NativeVideoCapture.FrameCallback callback, ref int error);

        [DllImport("libOraycnMedia.so", EntryPoint = "VideoCapStart")]
        internal static extern bool VideoCapStart(IntPtr handle);

        [DllImport("libOraycnMedia.so", EntryPoint = "VideoCapStop")]
        internal static extern void VideoCapStop(IntPtr handle);

        [DllImport("libOraycnMedia.so", EntryPoint = "VideoCapRelease")]
        internal static extern void VideoCapRelease(IntPtr handle);

        [DllImport("libOraycnMedia.so", EntryPoint = "VideoChangeFps")]
        internal static extern void VideoChangeFps(IntPtr handle, int fps);

        /// <summary>
        /// The array and count are marshalled in both directions, so the native side can write
        /// entries into the caller's array and change count.
        /// </summary>
        [DllImport("libOraycnMedia.so", EntryPoint = "GetCameraCapacity")]
        internal static extern bool GetCameraCapacity(int cameraIndex, [In] [Out] SOLTADEX.Linux.CameraCapacity[] capacities, [In] [Out] ref int count);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFrameCaptured(IntPtr data, int length)
        {
            if (this.frameHandler != null)
            {
                this.frameHandler(data, length);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaptureModel.CaptureStatus Initialize(int cameraIndex, Size size, int fps)
        {
            this.videoSize = size;
            this.cameraIndex = cameraIndex;
            this.frameRate = fps;
            // Starts at -1 and is passed by ref so the native call can write its status; if the
            // native side leaves it untouched, the returned status is -1.
            int error = -1;
            // Stored in a field before being passed, so the callback stays alive as long as this
            // object.
            this.frameCallback = new NativeVideoCapture.FrameCallback(this.OnFrameCaptured);
            this.handle = NativeVideoCapture.VideoCapInit(this.cameraIndex, this.frameRate, this.videoSize.Width, this.videoSize.Height, this.frameCallback, ref error);
            // The handle is kept whatever the status is; the returned status is the only failure
            // signal to the caller.
            CaptureModel.CaptureStatus result = (CaptureModel.CaptureStatus)error;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeFrameRate(int fps)
        {
            // Calls before Initialize or after Close are ignored, as are zero or negative rates;
            // for example, ChangeFrameRate(0) leaves frameRate and the native rate unchanged.
            if (this.handle == IntPtr.Zero || fps <= 0)
            {
                return;
            }
            this.frameRate = fps;
            NativeVideoCapture.VideoChangeFps(this.handle, fps);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            if (this.handle == IntPtr.Zero)
            {
                return;
            }
            // Releases without calling VideoCapStop first, then zeroes the handle so a second
            // Close, or a later Start or Stop, never passes a released handle.
            NativeVideoCapture.VideoCapRelease(this.handle);
            this.handle = IntPtr.Zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Start()
        {
            if (this.handle == IntPtr.Zero)
            {
                // Start reports false before Initialize or after Close; otherwise it returns the
                // native result.
                return false;
            }
            return NativeVideoCapture.VideoCapStart(this.handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            if (this.handle == IntPtr.Zero)
            {
                return;
            }
            NativeVideoCapture.VideoCapStop(this.handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void AddFrameHandler(ESBasic.CbGeneric<IntPtr, int> handler)
        {
            ESBasic.CbGeneric<IntPtr, int> cbGeneric = this.frameHandler;
            ESBasic.CbGeneric<IntPtr, int> cbGeneric2;
            // Combines with a snapshot and publishes only if the field still equals that snapshot;
            // otherwise it retries with the value another thread wrote, so concurrent adds and
            // removes are not lost.
            do
            {
                cbGeneric2 = cbGeneric;
                ESBasic.CbGeneric<IntPtr, int> value = (ESBasic.CbGeneric<IntPtr, int>)Delegate.Combine(cbGeneric2, handler);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<IntPtr, int>>(ref this.frameHandler, value, cbGeneric2);
            }
            while (cbGeneric != cbGeneric2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void RemoveFrameHandler(ESBasic.CbGeneric<IntPtr, int> handler)
        {
            ESBasic.CbGeneric<IntPtr, int> cbGeneric = this.frameHandler;
            ESBasic.CbGeneric<IntPtr, int> cbGeneric2;
            // Same compare-exchange loop as AddFrameHandler; removing a handler that is not
            // attached leaves the list as it was, and removing the last one leaves null, which
            // OnFrameCaptured treats as no handlers.
            do
            {
                cbGeneric2 = cbGeneric;
                ESBasic.CbGeneric<IntPtr, int> value = (ESBasic.CbGeneric<IntPtr, int>)Delegate.Remove(cbGeneric2, handler);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<IntPtr, int>>(ref this.frameHandler, value, cbGeneric2);
            }
            while (cbGeneric != cbGeneric2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void AddErrorHandler(ESBasic.CbGeneric<Exception> handler)
        {
            ESBasic.CbGeneric<Exception> cbGeneric = this.errorHandler;
            ESBasic.CbGeneric<Exception> cbGeneric2;
            // Same lock-free pattern, applied to the error handler list.
            do
            {
                cbGeneric2 = cbGeneric;
                ESBasic.CbGeneric<Exception> value = (ESBasic.CbGeneric<Exception>)Delegate.Combine(cbGeneric2, handler);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<Exception>>(ref this.errorHandler, value, cbGeneric2);
            }
            while (cbGeneric != cbGeneric2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void RemoveErrorHandler(ESBasic.CbGeneric<Exception> handler)
        {
            ESBasic.CbGeneric<Exception> cbGeneric = this.errorHandler;
            ESBasic.CbGeneric<Exception> cbGeneric2;
            do
            {
                cbGeneric2 = cbGeneric;
                ESBasic.CbGeneric<Exception> value = (ESBasic.CbGeneric<Exception>)Delegate.Remove(cbGeneric2, handler);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<Exception>>(ref this.errorHandler, value, cbGeneric2);
            }
            while (cbGeneric != cbGeneric2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool IsSupported()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool IsEnabled()
        {
            return false;
        }
    }
}
