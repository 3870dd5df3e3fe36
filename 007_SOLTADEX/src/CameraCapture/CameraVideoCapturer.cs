using System;
using System.Drawing;
using System.Runtime.InteropServices;
using ESBasic;
using SOLTADEX.Passive.OSPlatform;

namespace CameraCapture
{
    /// <summary>
    /// The platform capturer of one camera, over a native capture session: raw RGBA32 frames of the
    /// size the camera offers nearest the one asked for.
    /// </summary>
    internal class CameraVideoCapturer : IVideoCapturer
    {
        private object locker = new object();
        private int cameraIndex;
        private NativeVideoCapture capture;
        private Size videoSize;
        private volatile bool capturing;

        public CameraVideoCapturer(int cameraIndex)
        {
            this.cameraIndex = cameraIndex;
            this.videoSize = SOLTADEX.Linux.Camera.MatchCameraVideoSize2(cameraIndex, 0);
        }

        public event CbGeneric<byte[], bool> VideoCaptured;

        public event CbGeneric<Exception> VideoError;

        public event CbGeneric<Size> VideoSizeChanged;

        public bool IsEncodedVideoData
        {
            get { return false; }
        }

        public Size VideoSizeRevised
        {
            get { return this.videoSize; }
        }

        public bool IsVideoCapturing
        {
            get { return this.capturing; }
        }

        /// <summary>
        /// A camera that will not open at the current size raises VideoError.
        /// </summary>
        public void StartVideo()
        {
            lock (this.locker)
            {
                if (this.capturing)
                {
                    return;
                }
                int fps;
                SOLTADEX.Linux.Camera.Support(this.cameraIndex, this.videoSize, out fps);
                this.capture = new NativeVideoCapture();
                this.capture.AddFrameHandler(this.OnFrameCaptured);
                this.capturing = this.capture.Initialize(this.cameraIndex, this.videoSize, fps) == CaptureModel.CaptureStatus.Succeed && this.capture.Start();
            }
            if (!this.capturing)
            {
                this.VideoError?.Invoke(new Exception(string.Format("Camera {0} could not be opened at {1}x{2}.", this.cameraIndex, this.videoSize.Width, this.videoSize.Height)));
            }
        }

        public void StopVideo()
        {
            lock (this.locker)
            {
                if (this.capture == null)
                {
                    return;
                }
                this.capturing = false;
                this.capture.Stop();
                this.capture.Close();
                this.capture = null;
            }
        }

        /// <summary>
        /// A size the camera does not offer becomes the offered one nearest it (width plus height);
        /// a running capture restarts at the new size.
        /// </summary>
        public void ChangeVideoSize(Size newSize)
        {
            int fps;
            Size revised = SOLTADEX.Linux.Camera.Support(this.cameraIndex, newSize, out fps) ? newSize : SOLTADEX.Linux.Camera.MatchCameraVideoSize2(this.cameraIndex, newSize.Width + newSize.Height);
            if (revised == this.videoSize)
            {
                return;
            }
            lock (this.locker)
            {
                bool restart = this.capturing;
                this.StopVideo();
                this.videoSize = revised;
                if (restart)
                {
                    this.StartVideo();
                }
            }
            this.VideoSizeChanged?.Invoke(revised);
        }

        /// <summary>
        /// The native frame is valid only during the call, so it is copied.
        /// </summary>
        private void OnFrameCaptured(IntPtr data, int length)
        {
            byte[] frame = new byte[length];
            Marshal.Copy(data, frame, 0, length);
            this.VideoCaptured?.Invoke(frame, false);
        }

        public void Dispose()
        {
            this.StopVideo();
        }
    }
}
