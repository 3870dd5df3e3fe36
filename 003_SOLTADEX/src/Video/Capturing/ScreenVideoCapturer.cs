namespace Video.Capturing
{
    using System;
    using System.Runtime.CompilerServices;
    using SOLTADEX.Passive.Core;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using Newtonsoft.Json;
    using ESBasic;

    /// <summary>
    /// 截屏方法：CopyFromScreen。
    /// </summary>
    internal class ScreenVideoCapturer : VideoCapturerBase, IVideoCapturer
    {
        #region IVideoDataProvider 成员
        /// <summary>
        /// 视频大小变化。事件线程。
        /// </summary>
        public event CbGeneric<Size> VideoSizeChanged;


        /// <summary>
        /// 双线程模式：采集线程。
        /// </summary>
        public event CbGeneric<byte[], bool> VideoCaptured;

        /// <summary>
        /// 三线程模式：采集线程只负责采集图像。
        /// </summary>
        public event CbGeneric<byte[]> Yuv420pCaptured;

        /// <summary>
        /// 采集错误时。事件线程。用于通知外界
        /// </summary>
        public event CbGeneric<Exception> VideoError;

        /// <summary>
        /// 如果true，则如果有必要转换为RGBA。
        /// </summary>
        public bool OutputRGBA { get { return true; } set { } }

        /// <summary>
        /// 是否支持输出raw video frame（yuv420p, rgba）。此属性在IVideoCapturer中定义.
        /// </summary>
        public bool SupportOutputYuv420p => true;

        // 子类实现-输出视频数据:通知相关事件
        // 参数是rgba编码
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RaiseYuv420pCaptured(byte[] rgbData)
        {
            // Both the RGBA and the YUV420p paths end here: the frame goes out through
            // VideoCaptured with the flag set to true, and Yuv420pCaptured is never raised.
            if (VideoCaptured != null) VideoCaptured(rgbData, true);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RaiseVideoError(Exception err)
        {
            // Raised on the calling thread; with no subscriber the error is dropped.
            if (VideoError != null) VideoError(err);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RaiseVideoSizeChanged(Size newSize)
        {
            // Runs synchronously on the caller's thread, so a handler that blocks also delays the
            // capturer.
            if (VideoSizeChanged != null) VideoSizeChanged(newSize);
        }
        #endregion

        #region 

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rectangle GetCaptureRect()
        {
            return captureRect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetScaleFactor()
        {
            return scaleFactor;
        }

        #endregion

        private object _getCapturerRectangLock = new object();
        private object _getVideoSizeRevisedLock = new object();
        protected int frameRate;
        private Thread captureThread;

        protected Rectangle captureRect = new Rectangle();//正在使用的采集区域
        protected Size outputSize; // 正在使用的视频尺寸。
        protected object frameBuffer;
        protected object encoderContext;

        protected Rectangle? captureRegion;
        protected float scaleFactor;
        private int frameCount;
        private Size lastVideoSize;
        private long lastTimestamp;

        public bool IsEncodedVideoData => false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetFrameRate()
        {
            return this.frameRate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeFrameRate(int fps)
        {
            this.frameRate = Math.Max(fps, 1);
        }

        /// <summary>
        /// 录制区域可以任意指定
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScreenVideoCapturer(int minFrameInterval, Rectangle? _capturerRect, float replayScale) : base()
        {
            this.frameRate = 1000 / Math.Max(minFrameInterval, 1);
            this.ConfigureCapture(_capturerRect, replayScale);
        }

        /// <summary>
        /// 更改捕捉窗口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConfigureCapture(Rectangle? _capturerRect, float replayScale)
        {            
            // Stop before the rectangle and the scale change, so the area and the size cannot
            // change while a capture is running.
            this.StopVideo();

            lock (this._getCapturerRectangLock)
            {
                // This can throw when the area is larger than the primary screen; the fields then
                // keep their old values and StartVideo is not reached.
                this.ChangeRectangleInternal(_capturerRect);

                // The scale must be set before the size is computed, because ExtendToEven reads
                // scaleFactor.
                this.scaleFactor = replayScale;
                this.outputSize = this.ExtendToEven(this.captureRect.Size);               

                if (this.VideoSizeChanged != null)
                {
                    // Raised while the rectangle lock is held, so a handler that calls
                    // GetSourceRect from another thread would wait on this lock.
                    this.VideoSizeChanged(this.outputSize);
                }                
            }

            this.StartVideo();            
        }

        /// <summary>
        /// 按缩放比例计算视频尺寸。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Size ExtendToEven(Size size)
        {
            // Despite the name, the result is scaled and truncated, not rounded to even. For
            // example, 1366x768 at 0.5 gives 683x384, with an odd width.
            return new Size((int)(size.Width*this.scaleFactor), (int)(size.Height* this.scaleFactor));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeRectangleInternal(Rectangle? _capturerRect)
        {
            if (_capturerRect != null)
            {
                // Only width and height are checked against the primary screen; the X and Y
                // offsets are not checked.
                System.Drawing.Size dsize = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
                    
                if (_capturerRect.Value.Width > dsize.Width)
                {
                    throw new Exception(ESBasic.Language.Current.GetMessage("ScreenWidthTooLarger", _capturerRect.Value.Width.ToString(), dsize.Width.ToString()));
                }
                else if (_capturerRect.Value.Height > dsize.Height)
                {
                    throw new Exception(ESBasic.Language.Current.GetMessage("ScreenHeightTooLarger", _capturerRect.Value.Height.ToString(), dsize.Height.ToString()));
                }
                    
                this.captureRect = _capturerRect.Value;
            }
            else
            {
                // With no area given, the whole primary screen is captured, and its origin is
                // kept.
                this.captureRect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetScreenRect()
        {
            // Checks the current area again against the primary screen as it is now, and throws if
            // the screen has become smaller.
            this.ChangeRectangleInternal(this.captureRect);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rectangle GetSourceRect()
        {
            Rectangle rect;
            // This lock guards captureRect against ConfigureCapture. GetCaptureRect reads the same
            // field without the lock.
            lock (this._getCapturerRectangLock)
            {
                rect = this.captureRect;
            }
            return rect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetFrameCount()
        {
            return 0;
        }

        public Size VideoSizeRevised => this.GetVideoSize();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Size GetVideoSize()
        {
            Size s;
            // outputSize is written in ConfigureCapture under the other lock, not this one, so
            // this lock does not order reads against that write.
            lock (this._getVideoSizeRevisedLock)
            {
                s = this.outputSize;
            }
            return s;
        }
        public bool IsVideoCapturing => this.captureThread != null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartVideo()
        {
            lock (this._getCapturerRectangLock)
            {
                if (this.captureThread == null)
                {
                    this.captureThread = new Thread(this.CaptureLoop) { IsBackground = true };
                    this.captureThread.Start();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void StopVideo()
        {
            Thread thread = this.captureThread;
            this.captureThread = null;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        /// <summary>
        /// Copies the capture area from the screen once a frame interval, scaled to the video
        /// size, and raises it as RGBA32 (the bitmap's 32-bit ARGB bytes).
        /// </summary>
        private void CaptureLoop()
        {
            while (this.captureThread == Thread.CurrentThread)
            {
                try
                {
                    Rectangle rect = this.GetSourceRect();
                    Size size = this.GetVideoSize();
                    using (Bitmap screen = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb))
                    {
                        using (Graphics g = Graphics.FromImage(screen))
                        {
                            g.CopyFromScreen(rect.Location, Point.Empty, rect.Size);
                        }
                        using (Bitmap frame = size == rect.Size ? (Bitmap)screen.Clone() : new Bitmap(screen, size))
                        {
                            BitmapData data = frame.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                            byte[] rgba = new byte[size.Width * size.Height * 4];
                            Marshal.Copy(data.Scan0, rgba, 0, rgba.Length);
                            frame.UnlockBits(data);
                            this.RaiseYuv420pCaptured(rgba);
                        }
                    }
                }
                catch (Exception err)
                {
                    this.RaiseVideoError(err);
                }
                Thread.Sleep(1000 / this.frameRate);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetTimestamp()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            this.Dispose(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVideoSize(Size size)
        {

        }
    }
}
