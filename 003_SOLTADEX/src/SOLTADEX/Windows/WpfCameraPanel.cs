/*
 * A WPF panel implementing ICameraPanel that shows camera frames in an Image control, in one of
 * two ways. The first draws scaled frames into a WriteableBitmap back buffer. The second replaces
 * the Image source with a BitmapSource built from a GDI HBITMAP. PrepairRendering chooses the
 * first way by installing a black Bgr24 WriteableBitmap, and DrawBitmap takes that way whenever
 * the current Source is a WriteableBitmap. DrawImage copies raw frame bytes into a reusable GDI+
 * bitmap, stores the VideoParameters and renders on the dispatcher thread, where ClearImage also
 * runs. Init, run on Loaded, records the hosting window handle that GetWindowHandle returns.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;

namespace SOLTADEX.Windows
{
    /// <summary>
    /// WPF摄像头显示面板。该类以插件的方式工作。如果你在自己的宿主程序中无法添加该WPF插件，你可以使用WPF提供的WindowsFormsHost来寄宿该插件。
    /// </summary>
    public partial class WpfCameraPanel : UserControl, ICameraPanel
    {
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 面板窗口发生变化。
        /// </summary>
        public event ESBasic.CbGeneric PanelSizeChanged;

        /// <summary>
        /// 渲染窗口的句柄。使用DX进行渲染
        /// </summary>
        /// <returns></returns>
        public IntPtr GetWindowHandle()
        {
            return this.VideoWindowHandle;
        }

        /// <summary>
        /// The GPU renders into the hosting window's handle (GetWindowHandle), so the rectangle is
        /// moved by this panel's offset in that window; when the panel is not hosted yet it is
        /// returned as given.
        /// </summary>
        public Rectangle Translate4GpuRender(Rectangle rectFromCurPanelOrigin)
        {
            Rectangle rect = rectFromCurPanelOrigin;
            // Invoke waits until the lambda has run on the UI thread. The closure changes the
            // captured rect variable itself, so the returned value is already offset: a panel at
            // (20, 40) in its window turns (0, 0, 320, 240) into (20, 40, 320, 240).
            this.Dispatcher.Invoke(() =>
            {
                System.Windows.Interop.HwndSource src = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
                if (null != src && null != src.RootVisual)
                {
                    System.Windows.Point origin = this.TransformToAncestor(src.RootVisual).Transform(new System.Windows.Point(0, 0));
                    // The casts truncate fractional coordinates, so an origin of 20.7 moves the
                    // rectangle by 20.
                    rect.Offset((int)origin.X, (int)origin.Y);
                }
            });
            return rect;
        }

        /// <summary>
        /// Stays IntPtr.Zero until Init finds an HwndSource when the panel is loaded.
        /// </summary>
        private IntPtr VideoWindowHandle;
        /// <summary>
        /// A reused frame buffer. DrawImage recreates it only when an incoming frame's size differs
        /// from its current size.
        /// </summary>
        private Bitmap YUV420Bitmap;
        /// <summary>
        /// Shown as label text after each draw. ClearImage resets it to default.
        /// </summary>
        private VideoParameters videoParameters;

        /// <summary>
        /// 获取渲染表面的尺寸
        /// </summary>
        public System.Drawing.Size PanelSize
        {
            get
            {
                return new System.Drawing.Size((int)this.imgPanel.DesiredSize.Width, (int)this.imgPanel.DesiredSize.Height);
            }
        }

        /// <summary>
        /// 准备展现环境。在视频连接成功后立即调用。
        /// </summary>
        /// <param name="useGpu"></param>
        public void PrepairRendering(bool useGpu)
        {
            // Invoke marshals to the UI thread and waits, so a caller on any thread sees the new
            // Source once this returns.
            this.Dispatcher.Invoke(() =>
            {
                //必须要先让Image控件展开。否则image.DesiredSize.Height为0；
                imgPanel.Visibility = Visibility.Visible;

                if (useGpu)
                {
                    //在没有视频信号时显示黑色背景，适用于GPU绘图。
                    int width = (int)this.imgPanel.DesiredSize.Width;
                    int height = (int)this.imgPanel.DesiredSize.Height;

                    //这里使用Bgr24是为了底色更干净。
                    if (width > 0 && height > 0)
                    {
                        WriteableBitmap bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
                        this.imgPanel.Source = bitmap;
                    }

                    // Raised whenever useGpu is true, whether or not a new bitmap was installed
                    // above.
                    if (null != this.PanelSizeChanged)
                    {
                        this.PanelSizeChanged();
                    }
                }
            });
        }

        /// <summary>
        /// WPF摄像头显示面板
        /// </summary>
        public WpfCameraPanel()
        {
            this.InitializeComponent();

            //使用RGB24格式的Bitmap是为了方便进行绘图
            this.YUV420Bitmap = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Init is deferred to Loaded because PresentationSource.FromVisual finds a source only
            // once the panel is in a presented visual tree.
            this.Loaded += (s, e) => { this.Init(); };
        }

        private bool flipY180 = true;
        /// <summary>
        /// 是否需要将图像垂直镜像翻转？
        /// </summary>
        [System.ComponentModel.Description("是否需要将图像垂直镜像翻转？"),System.ComponentModel.Category("SOLTADEX")]
        public bool FlipY180
        {
            get { return this.flipY180; }
            set { this.flipY180 = value; }
        }

        /// <summary>
        /// 视频图像的显示方式。
        /// </summary>
        [System.ComponentModel.Description("视频图像的显示方式"), System.ComponentModel.Category("SOLTADEX")]
        public Stretch VideoLayout
        {
            get 
            {
                return this.imgPanel.Stretch;
            }
            set 
            {
                this.imgPanel.Stretch = value;
            }
        }

        /// <summary>
        /// 绘制视频图像。
        /// </summary>
        /// <param name="argb32"></param>
        /// <param name="imgSize"></param>
        public void DrawImage(byte[] argb32, System.Drawing.Size imgSize, Rectangle destRect ,VideoParameters para)
        {
           // A null or empty buffer is rejected before any bitmap is touched.
           if (argb32 == null || argb32.Length < 1)
            {
                throw new ArgumentException("argb32是空的");
            }

            // Example: a 1x1 placeholder meeting a 640x480 frame is disposed here, and a 640x480
            // bitmap in FrameData.PixelFormat is created below. A frame of the same size keeps the
            // existing bitmap.
            if (null != this.YUV420Bitmap && this.YUV420Bitmap.Size != imgSize)
            {
                this.YUV420Bitmap.Dispose();
                this.YUV420Bitmap = null;
            }

            if (null == this.YUV420Bitmap)
            {
                this.YUV420Bitmap = new Bitmap(imgSize.Width, imgSize.Height, FrameData.PixelFormat);    
            }

            System.Drawing.Imaging.BitmapData bmpData = this.YUV420Bitmap.LockBits(new Rectangle(0, 0, imgSize.Width, imgSize.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, FrameData.PixelFormat);
            // The bytes are copied to Scan0 as they stand, so argb32 must already follow the
            // locked bitmap's row layout and hold no more than Stride times Height bytes.
            System.Runtime.InteropServices.Marshal.Copy(argb32, 0, bmpData.Scan0, argb32.Length);
            this.YUV420Bitmap.UnlockBits(bmpData);

            this.videoParameters = para;
            // DrawBitmap renders through a blocking Dispatcher.Invoke, so this returns only after
            // the frame has been drawn into the Image source.
            this.DrawBitmap();
        }

        /// <summary>
        /// 清除背景图
        /// </summary>
        public void ClearImage()
        {
            this.Dispatcher.Invoke(() => 
            {
                if (null != this.imgPanel.Source)
                {
                    this.videoParameters = default(VideoParameters);
                    this.videoParametersLabel.Text = "";

                    WriteableBitmap wb = this.imgPanel.Source as WriteableBitmap;
                    if (null != wb)
                    {
                        wb.Lock();
                        IntPtr renderBuffer = wb.BackBuffer;

                        //将整个后台缓冲区填充为黑色
                        unsafe
                        {
                            byte* pData = (byte*)renderBuffer.ToPointer();
                            // Stride times height covers the whole back buffer, including any
                            // padding bytes at the end of each row.
                            int length = wb.BackBufferStride * wb.PixelHeight;
                            for (int i = 0; i < length; i++)
                            {
                                *(pData + i) = 0;
                            }
                        }

                        // Marking the full area dirty before Unlock makes WPF present the cleared
                        // buffer.
                        wb.AddDirtyRect(new Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight));
                        wb.Unlock();
                    }
                }
                else
                {
                    // With no Source there is nothing to blank, so only the stored parameters are
                    // reset.
                    this.videoParameters = default(VideoParameters);
                }
            });
        }

        private void DrawBitmap()
        {
            this.Dispatcher.Invoke(() => 
            {
                // A bitmap with no rows is skipped, and the label is left unchanged.
                if (null != this.YUV420Bitmap && this.YUV420Bitmap.Size.Height > 0)
                {
                    WriteableBitmap wb = this.imgPanel.Source as WriteableBitmap;
                    if (null != wb)
                    {//DX绘图
                        //Bgr24格式=3字节*8，不透明
                        wb.Lock();
                        IntPtr renderBuffer = wb.BackBuffer;

                        if (this.flipY180)
                        {//垂直镜像翻转
                            // The flip is done in place on the stored frame. This is repeatable
                            // because DrawImage refills the frame before every draw.
                            this.YUV420Bitmap.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipY);
                        }

                        //将this.YUV420Bitmap宽高调整到和wb相同
                        using (Bitmap bmpWb = new Bitmap(wb.PixelWidth, wb.PixelHeight, wb.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, renderBuffer))
                        using (Graphics g = Graphics.FromImage(bmpWb))
                        {//用bmpWb对象的绘图表面
                            g.DrawImage(this.YUV420Bitmap, new Rectangle(0, 0, bmpWb.Width, bmpWb.Height));
                            if (this.flipY180)
                            {
                                // A horizontal flip is asked for on the scaled surface after the
                                // vertical flip of the source. These are the same two axes the GDI
                                // branch flips in one call.
                                bmpWb.RotateFlip(RotateFlipType.RotateNoneFlipX);
                            }
                        }

                        System.Windows.Int32Rect rect = new Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight);
                        wb.AddDirtyRect(rect);
                        wb.Unlock();
                    }
                    else
                    {//GDI绘图
                        if (this.flipY180)
                        {
                            this.YUV420Bitmap.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipXY);
                        }

                        // GetHbitmap creates a GDI object owned by the caller. The finally block
                        // releases it through DeleteObject even if the conversion throws.
                        IntPtr hBitmap = this.YUV420Bitmap.GetHbitmap();
                        try
                        {
                            System.Windows.Media.Imaging.BitmapSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, new System.Windows.Int32Rect(0, 0, this.YUV420Bitmap.Width, this.YUV420Bitmap.Height), System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                            this.imgPanel.Source = source;
                        }
                        finally
                        {
                            DeleteObject(hBitmap);
                        }
                    }

                    this.videoParametersLabel.Text = Convert.ToString(this.videoParameters);
                }
            });
        }

        #region WPF插件初始化
        private void Init()
        {
            this.videoParametersLabel.Foreground = System.Windows.Media.Brushes.White;
            this.videoParametersLabel.Background = System.Windows.Media.Brushes.Black;
            this.videoParametersLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.videoParametersLabel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            this.videoParametersLabel.FontSize = 14;

            #region 视频显示表面
            //取得承载该面板的窗口句柄
            System.Windows.Interop.HwndSource src = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            // If the panel is not hosted in an HwndSource, VideoWindowHandle keeps IntPtr.Zero and
            // GetWindowHandle returns zero.
            if (null != src)
            {
                this.VideoWindowHandle = src.Handle;
            }
            #endregion
        }
        #endregion
    }
}
