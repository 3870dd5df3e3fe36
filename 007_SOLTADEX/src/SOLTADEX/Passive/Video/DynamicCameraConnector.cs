/*
 * Draws a remote camera's decoded frames onto an attached ICameraPanel and sends control messages
 * to the camera owner through MultimediaEventBus. The central shared state is the cached target
 * rectangle, which is recomputed from the draw mode, the video size and the panel size whenever
 * one of them may change: on connect, on a mode change, on a panel swap, on a panel resize and on
 * a window-handle request. After recomputing, most of these paths pass the rectangle, translated
 * by the panel for GPU rendering, to ChangeRenderRegion and report the panel size to the owner.
 * Frames are skipped until a rectangle can be computed.
 */
using ESBasic;
using CPF;
using CompactSerialization;
using SOLTADEX.Contracts;
using SOLTADEX.Engines;
using SOLTADEX.Passive.Core;
using System;
using System.ComponentModel;
using System.Drawing;

namespace SOLTADEX.Passive.Video
{
    /// <summary>
    /// 操作远程摄像头的编程接口。
    /// </summary>
    public class DynamicCameraConnector : VideoConnector, IVideoConnector
    {
        /// <summary>
        /// Null means no usable rectangle yet: there is no panel, the video size is empty, or the
        /// panel has a zero width or height.
        /// </summary>
        private Rectangle? _display_video_rect;
        /// <summary>
        /// Video pixels per panel pixel on each axis. They are written only by the Fill and
        /// aspect-preserving branches; Origin leaves the previous values in place.
        /// </summary>
        private float _rateX;
        private float _rateY;
        private VideoDrawMode _video_draw_mode = VideoDrawMode.Scale;   //缺省为保持缩放比例
        private ICameraPanel _render_panel;        //用来绘制视频的面板
        private System.ComponentModel.IContainer _components;

        #region 连接

        /// <summary>
        /// The base overload is called first so that VideoSize holds the connected stream's size
        /// before the rectangle is computed from it.
        /// </summary>
        protected override void OnConnectSucceed(ConnectResponseContract contract)
        {
            this.OnConnectSucceed(contract.MachineType, contract.Output, contract.VideoSize);

            _display_video_rect = GetVideoRect4DrawMode(_video_draw_mode);

            // Passing false sends the size report without consulting Connected.
            FireGraphicsPropertyChanged(false);     // 把面板尺寸报告给拥有者

            if (_display_video_rect != null)
            {
                this.ChangeRenderRegion(_render_panel.Translate4GpuRender(_display_video_rect.Value));
            }
        }
        protected override void OnDisconnect()
        {
            base.OnDisconnect();

            _render_panel?.ClearImage();
        }
        #endregion      

        #region 执行渲染 显示
        protected override void Prepair(Size vSize)
        {
            base.Prepair(vSize);
        }
        /// <summary>
        /// Returns without drawing while no panel is attached or while the rectangle cannot be
        /// computed; it retries the computation lazily on each frame.
        /// </summary>
        protected override void DrawFrame(byte[] decoded)
        {
            if (_render_panel == null) return;

            Size vSize = this.VideoSize;
            if (_display_video_rect == null)
            {
                _display_video_rect = GetVideoRect4DrawMode(_video_draw_mode);
                if (_display_video_rect == null) return;
            }
            // Real-time video parameters are passed to the panel only when DisplayVideoParameters
            // is set; otherwise null is passed.
            _render_panel.DrawImage(decoded, vSize, _display_video_rect.Value, DisplayVideoParameters ? this.GetRTVideoParameters() : null);
        }

        #endregion

        #region 供调用的属性
        [Description("视频图像绘制模式。"), Category("SOLTADEX")]
        public VideoDrawMode VideoDrawMode
        {
            get { return _video_draw_mode; }
            // This setter only refreshes the cached rectangle; it does not call ChangeRenderRegion
            // or notify the owner.
            set
            {
                _video_draw_mode = value;
                _display_video_rect = GetVideoRect4DrawMode(_video_draw_mode);
            }
        }
        //根据不同的drawMode来计算目标区域
        private Rectangle? GetVideoRect4DrawMode(VideoDrawMode drawMode)
        {
            // The zero-width and zero-height checks keep the later divisions by panel size from
            // producing Infinity.
            if (_render_panel == null || this.VideoSize == Size.Empty || _render_panel.PanelSize.Width == 0 || _render_panel.PanelSize.Height == 0) return null;

            Size vSize = this.VideoSize;
            // Stretches the video over the whole panel with independent axis rates; for example,
            // 1280x720 on a 640x480 panel gives rateX 2 and rateY 1.5.
            if (drawMode == VideoDrawMode.Fill)
            {
                _rateX = vSize.Width * 1.0f / _render_panel.PanelSize.Width;
                _rateY = vSize.Height * 1.0f / _render_panel.PanelSize.Height;

                return new Rectangle(new Point(0, 0), _render_panel.PanelSize);
            }
            else if (drawMode == VideoDrawMode.Origin)
            {
                // Native video size anchored at the top-left, which may overflow the panel or
                // leave part of it uncovered.
                return new Rectangle(new Point(0, 0), vSize);
            }
            else
            {
                // Handles Scale and every other mode that is neither Fill nor Origin. Each
                // multiplier is panel size divided by video size.
                Size videoSize = vSize;
                float xMultipler = _render_panel.PanelSize.Width * 1.0f / videoSize.Width;
                float yMultipler = _render_panel.PanelSize.Height * 1.0f / videoSize.Height;
                // Exactly equal aspect ratios fill the panel in both cases.
                if (xMultipler == yMultipler)
                {
                    _rateX = 1 / xMultipler;
                    _rateY = _rateX;
                    return new Rectangle(new Point(0, 0), _render_panel.PanelSize);
                }
                // Scale takes the smaller multiplier, so the image fits inside the panel. Any
                // other mode takes the larger one, so the image covers the panel and is centred,
                // overflowing on one axis. For example, a 640x480 panel and 1280x720 video give x
                // 0.5 and y 0.667. Scale yields (0, 60, 640, 360). The other branch yields a width
                // of 853 and the rectangle (-106, 0, 853, 480).
                if (xMultipler < yMultipler == (drawMode == VideoDrawMode.Scale))
                {
                    _rateX = 1 / xMultipler;
                    _rateY = _rateX;
                    int height = (int)(xMultipler * videoSize.Height);
                    return new Rectangle(0, (_render_panel.PanelSize.Height - height) / 2, _render_panel.PanelSize.Width, height);
                }
                else
                {
                    _rateX = 1 / yMultipler;
                    _rateY = _rateX;
                    int width = (int)(yMultipler * videoSize.Width);
                    return new Rectangle((_render_panel.PanelSize.Width - width) / 2, 0, width, _render_panel.PanelSize.Height);
                }
            }
        }
        #region ICameraPanel

        /// <summary>
        /// Subscribes the new panel before recomputing and unsubscribes and clears the old one only
        /// afterwards. Passing null detaches the panel: the rectangle becomes null, a 0 x 0 size is
        /// reported, and IntPtr.Zero is given to the decoder.
        /// </summary>
        public void SetViewer(ICameraPanel newPanel)
        {
            ICameraPanel oldPanel = _render_panel;
            _render_panel = newPanel;

            if (_render_panel != null)
            {
                _render_panel.PanelSizeChanged += this.OnPanelSizeChanged;   // 监控尺寸切换        
            }

            _display_video_rect = GetVideoRect4DrawMode(_video_draw_mode);

            FireGraphicsPropertyChanged(true);     // 把面板尺寸报告给拥有者

            if (Connected)
            {
                // 把窗口句柄告诉解码器
                ChangeDxva2HWND(_render_panel == null ? IntPtr.Zero : _render_panel.GetWindowHandle());

                if (_display_video_rect != null)
                {
                    this.ChangeRenderRegion(_render_panel.Translate4GpuRender(_display_video_rect.Value));
                }
            }

            if (oldPanel != null)
            {
                oldPanel.PanelSizeChanged -= this.OnPanelSizeChanged;
                oldPanel.ClearImage();
            }
        }
        /// <summary>渲染面板尺寸改变时重新计算绘制区域。</summary>
        private void OnPanelSizeChanged()
        {
            // The render region is updated even while disconnected; the redraw and the size report
            // below happen only when connected.
            _display_video_rect = GetVideoRect4DrawMode(_video_draw_mode);

            if (_display_video_rect != null)
            {
                this.ChangeRenderRegion(_render_panel.Translate4GpuRender(_display_video_rect.Value));
            }

            if (!Connected)
            {
                return;
            }

            this.RenderOnUIRefreshed();

            FireGraphicsPropertyChanged(true);     // 把面板尺寸报告给拥有者
        }

        /// <summary>
        /// By default it sends nothing while disconnected; passing false skips that check.
        /// </summary>
        private void FireGraphicsPropertyChanged(bool checkConnected = true)
        {
            if (checkConnected && !Connected)
            {
                return;
            }

            // With no panel attached, it reports a size of 0 x 0.
            Size size = _render_panel == null ? new Size(0, 0) : _render_panel.PanelSize;
            MultimediaEventBus.SendMessage(this.OwnerID, this.MultimediaDeviceType, OwnerCameraPropertyType.WindowSize, CompactObjectSerializer.Instance().Serialize<Size>(size));
        }


        /// <summary>通知摄像头拥有者视频窗口大小已改变。</summary>
        public void SendWindowSizeChangedNotify(Size size)
        {
            // Sends the caller's size instead of the panel's size, using the same WindowSize
            // message as FireGraphicsPropertyChanged.
            if (!Connected)
            {
                return;
            }

            MultimediaEventBus.SendMessage(this.OwnerID, this.MultimediaDeviceType, OwnerCameraPropertyType.WindowSize, CompactObjectSerializer.Instance().Serialize<Size>(size));
        }

        /// <summary>
        /// The rect argument is overwritten only when a rectangle can be computed; otherwise the
        /// caller's value is left as it was. Returns IntPtr.Zero when no panel is attached.
        /// </summary>
        protected override IntPtr GetWindowHandle(ref Rectangle rect)
        {
            if (_render_panel == null)
            {
                return IntPtr.Zero;
            }

            _display_video_rect = GetVideoRect4DrawMode(_video_draw_mode);
            if (_display_video_rect.HasValue)
            {
                rect = _display_video_rect.Value;
            }

            return _render_panel.GetWindowHandle();
        }

        /// <summary>
        /// Forwards the GPU rendering choice to the panel if one is attached; otherwise it does
        /// nothing.
        /// </summary>
        protected override void PrepairRendering(bool useGpuRendering)
        {
            if (_render_panel != null)
            {                
                _render_panel.PrepairRendering(useGpuRendering);
            }
        }
        #endregion

        #region 控制拥有者摄像头

        /// <summary>
        /// Sends width plus height as one int; for example, 640x480 is sent as 1120.
        /// </summary>
        public void ChangeOwnerCameraVideoSize(Size newSize)
        {            
            if (!Connected)
            {
                return;
            }

            ChangeOwnerCameraVideoSize(newSize.Width + newSize.Height);
            
        }
        public void ChangeOwnerCameraVideoSize(int widthAddHeight)
        {
            if (!Connected)
            {
                return;
            }

            // BitConverter produces the 4 bytes of the int in this machine's byte order.
            MultimediaEventBus.SendMessage(this.OwnerID, this.MultimediaDeviceType, OwnerCameraPropertyType.VideoSize, BitConverter.GetBytes(widthAddHeight));
        }
        public void ChangeOwnerAutoAdjustCameraEncodeQuality(bool autoAdjust)
        {
            if (!Connected)
            {
                return;
            }

            // A bool is encoded as a single byte, 1 or 0.
            MultimediaEventBus.SendMessage(this.OwnerID, this.MultimediaDeviceType, OwnerCameraPropertyType.AutoAdjust, BitConverter.GetBytes(autoAdjust));
        }
        public void ChangeOwnerOutput(bool output)
        {
            if (!Connected)
            {
                return;
            }

            MultimediaEventBus.SendMessage(this.OwnerID, this.MultimediaDeviceType, OwnerCameraPropertyType.Output, BitConverter.GetBytes(output));
        }
        public void ChangeOwnerCameraEncodeQuality(int quality)
        {
            if (!Connected)
            {
                return;
            }

            MultimediaEventBus.SendMessage(this.OwnerID, this.MultimediaDeviceType, OwnerCameraPropertyType.EncodeQuality, BitConverter.GetBytes(quality));
        }
        #endregion

        #endregion
        #region IDispose及其他
        /// <summary>
        /// Disposes the component container only on the disposing path and always calls the base
        /// Dispose afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (_components != null))
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
