using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.ComponentModel;
using SOLTADEX.Passive.Video;
using SOLTADEX.Contracts;
using ESBasic;
using Infrastructure;
using SOLTADEX.Passive.Core;
using SOLTADEX.Windows;
 

namespace SOLTADEX.Passive.RemoteDesktop
{
    public class DynamicDesktopConnector :VideoConnector, IVideoConnector
    {  
        private byte[] toggleScreenContent;
        private bool ownerAllowControl;
        private bool watchingOnly;
        private bool showMouseCursor;
        private Rectangle? sourceRect;
        private float scaleXRate;
        private float scaleYRate;
        private VideoDrawMode videoDrawMode;
        private IDesktopPanel desktopPanel;
        private bool mouseDown;
        private Point lastMouseLocation;
        private IContainer components;
        private CbGeneric<string> ownerAllowControlChanged;
        private byte[] currentFrame;

        public override MultimediaDeviceType MultimediaDeviceType
        {
            get { return MultimediaDeviceType.Desktop; }
        }

        protected override void OnConnectSucceed(ConnectResponseContract contract)
        {
            this.ownerAllowControl = contract.AllowControl;
            this.sourceRect = this.GetCurrentVidoeSourceRect(this.videoDrawMode);
        }

        protected override void OnDisconnect()
        {
            base.OnDisconnect();
            this.currentFrame = null;
            if (this.desktopPanel != null)
            {
                this.desktopPanel.ClearImage();
            }
        }

        protected override void Prepair(Size vSize)
        {
            base.Prepair(vSize);
            this.sourceRect = this.GetCurrentVidoeSourceRect(this.videoDrawMode);
        }

        protected override IntPtr GetWindowHandle(ref Rectangle rect)
        {
            // Returns IntPtr.Zero and leaves rect unchanged: the desktop is drawn by the panel
            // from decoded frames, into no native window handle.
            return IntPtr.Zero;
        }

        protected override void PrepairRendering(bool useGpuRendering)
        {
             
        }
          
        /// <summary>
        /// The owner's desktop info (notify 0) tells its video size (a zoom changes it) and whether it
        /// allows control now.
        /// </summary>
        protected override void OnNotifyReceived(string ownerID, MultimediaDeviceType deviceType, int notifyType, byte[] content)
        {
            if (notifyType != (int)DesktopCmd.DesktopInfoNotify)
            {
                return;
            }
            DesktopInfoContract info = DesktopInfoContract.DeserializeCompatitable(content);
            if (info.SrceenSize != this.VideoSize)
            {
                this.Prepair(info.SrceenSize);
            }
            if (info.AllowControl != this.ownerAllowControl)
            {
                this.ownerAllowControl = info.AllowControl;
                if (this.ownerAllowControlChanged != null)
                {
                    this.ownerAllowControlChanged(ownerID);
                }
            }
        }

        protected override void DrawFrame(byte[] decoded)
        {
            this.currentFrame = decoded;
            if (this.desktopPanel == null)
            {
                return;
            }
            if (this.sourceRect == null)
            {
                this.sourceRect = this.GetCurrentVidoeSourceRect(this.videoDrawMode);
                if (this.sourceRect == null) return;
            }
            this.desktopPanel.DrawImage(decoded, this.VideoSize, this.sourceRect.Value, null, null);
        }

        public event CbGeneric<string> OwnerAllowControlChanged
        {
            add
            {
                this.ownerAllowControlChanged += value;
            }
            remove
            {
                this.ownerAllowControlChanged -= value;
            }
        }

        [Category("SOLTADEX")]
        [Description("Owner是否允许操作桌面。注意其与WatchingOnly的区别：只有OwnerAllowControl为true的前提下，WatchingOnly的属性设置才有效果。")]
        public bool OwnerAllowControl
        {
            get
            {
                return this.ownerAllowControl;
            }
        }
        
        [Category("SOLTADEX")]
        [Description("是否仅仅允许查看远程桌面，但是不能进行操作。注意：该属性用于guest端控制，前提是Owner端的AllowControl必须为true，才有效；否则，即使WatchingOnly为false，仍然不能操作桌面。")]
        public bool WatchingOnly
        {
            get
            {
                return this.watchingOnly;
            }
            set
            {
                this.watchingOnly = value;
            }
        }

        [Category("SOLTADEX")]
        [Description("是否在远程桌面上显示Owner的鼠标光标。")]
        public bool ShowMouseCursor
        {
            get { return this.showMouseCursor; }
            set 
            { 
                this.showMouseCursor = value;
            }
        }

        [Category("SOLTADEX")]
        [Description("视频图像绘制模式。")]
        public VideoDrawMode VideoDrawMode
        {
            get { return this.videoDrawMode; }
            set
            {
                this.videoDrawMode = value;
                this.sourceRect = this.GetCurrentVidoeSourceRect(value);
            }
        }

         

        /// <summary>
        /// The area of the panel the desktop is drawn into, and the rates from panel to desktop
        /// coordinates; null until both the panel and the desktop size are known.
        /// </summary>
        private Rectangle? GetCurrentVidoeSourceRect(VideoDrawMode videoDrawMode)
        {
            Size vSize = this.VideoSize;
            if (this.desktopPanel == null || vSize.Width == 0 || vSize.Height == 0 || this.desktopPanel.Size.Width == 0 || this.desktopPanel.Size.Height == 0) return null;
            if (videoDrawMode == VideoDrawMode.Fill)
            {
                this.scaleXRate = vSize.Width * 1.0f / this.desktopPanel.Size.Width;
                this.scaleYRate = vSize.Height * 1.0f / this.desktopPanel.Size.Height;
                return new Rectangle(new Point(0, 0), this.desktopPanel.Size);
            }
            if (videoDrawMode == VideoDrawMode.Origin)
            {
                this.scaleXRate = 1;
                this.scaleYRate = 1;
                return new Rectangle(new Point(0, 0), vSize);
            }
            return this.GetDefaulDesktoptSourceRect(videoDrawMode);
        }

        /// <summary>
        /// Keeps the desktop's aspect: Scale fits the whole desktop in the panel, the other modes
        /// fill the panel and centre what overflows.
        /// </summary>
        private Rectangle? GetDefaulDesktoptSourceRect(VideoDrawMode videoDrawMode)
        {
            Size vSize = this.VideoSize;
            Size pSize = this.desktopPanel.Size;
            float xMultipler = pSize.Width * 1.0f / vSize.Width;
            float yMultipler = pSize.Height * 1.0f / vSize.Height;
            float multipler = (xMultipler < yMultipler) == (videoDrawMode == VideoDrawMode.Scale) ? xMultipler : yMultipler;
            this.scaleXRate = 1 / multipler;
            this.scaleYRate = this.scaleXRate;
            int width = (int)(multipler * vSize.Width);
            int height = (int)(multipler * vSize.Height);
            return new Rectangle((pSize.Width - width) / 2, (pSize.Height - height) / 2, width, height);
        }

        /// <summary>
        /// The old panel's mouse and keys no longer go to the owner; the new one's do.
        /// </summary>
        public void SetViewer(IDesktopPanel newPanel)
        {
            IDesktopPanel oldPanel = this.desktopPanel;
            if (oldPanel != null)
            {
                oldPanel.MouseDown -= this.OnPanelMouseDown;
                oldPanel.MouseUp -= this.OnPanelMouseUp;
                oldPanel.MouseMove -= this.OnPanelMouseMove;
                oldPanel.KeyDown -= this.OnPanelKeyDown;
                oldPanel.KeyUp -= this.OnPanelKeyUp;
                oldPanel.SizeChanged -= this.OnPanelSizeChanged;
                oldPanel.ClearImage();
            }
            this.desktopPanel = newPanel;
            if (newPanel != null)
            {
                newPanel.MouseDown += this.OnPanelMouseDown;
                newPanel.MouseUp += this.OnPanelMouseUp;
                newPanel.MouseMove += this.OnPanelMouseMove;
                newPanel.KeyDown += this.OnPanelKeyDown;
                newPanel.KeyUp += this.OnPanelKeyUp;
                newPanel.SizeChanged += this.OnPanelSizeChanged;
            }
            this.sourceRect = this.GetCurrentVidoeSourceRect(this.videoDrawMode);
        }

        private void OnPanelSizeChanged()
        {
            this.sourceRect = this.GetCurrentVidoeSourceRect(this.videoDrawMode);
        }

        private void OnPanelMouseDown(bool leftButton, Point location)
        {
            this.mouseDown = true;
            this.SendMouseOperation(this.ToDesktopLocation(location), leftButton, true);
        }

        private void OnPanelMouseUp(bool leftButton, Point location)
        {
            this.mouseDown = false;
            this.SendMouseOperation(this.ToDesktopLocation(location), leftButton, false);
        }

        private void OnPanelMouseMove(Point location)
        {
            Point desktopLocation = this.ToDesktopLocation(location);
            if (desktopLocation == this.lastMouseLocation)
            {
                return;
            }
            this.lastMouseLocation = desktopLocation;
            this.SendMouseMove(desktopLocation);
        }

        private void OnPanelKeyDown(int keyValue)
        {
            this.SendKeyOperation(keyValue, true);
        }

        private void OnPanelKeyUp(int keyValue)
        {
            this.SendKeyOperation(keyValue, false);
        }

        private Point ToDesktopLocation(Point panelLocation)
        {
            Rectangle rect = this.sourceRect ?? Rectangle.Empty;
            return new Point((int)((panelLocation.X - rect.X) * this.scaleXRate), (int)((panelLocation.Y - rect.Y) * this.scaleYRate));
        }

        /// <summary>
        /// Mouse and keys go to the owner only while connected, the owner allows control and this
        /// guest is not watching only.
        /// </summary>
        private bool CanControl()
        {
            return this.Connected && this.ownerAllowControl && !this.watchingOnly;
        }

        private void SendToOwner(DesktopCmd cmd, byte[] content)
        {
            this.friendManager.SendCommand(this.OwnerID, this.MultimediaDeviceType, (int)cmd, content);
        }

#region 更改远端的相关状态

        public void ChangeOwnerOutput(bool output)
        {
            if (this.Connected)
            {
                this.SendToOwner(DesktopCmd.OutputDesktop, BitConverter.GetBytes(output));
            }
        }
 
        public void ChangeOwnerDesktopEncodeQuality(int quality)
        { 
            if (this.Connected)
            {
                this.SendToOwner(DesktopCmd.EncodeQuality, BitConverter.GetBytes(quality));
            }
        }

        public void ChangeOwnerDesktopZoomCoef(float coef)
        {
            if (this.Connected)
            {
                this.SendToOwner(DesktopCmd.ZoomCoef, BitConverter.GetBytes(coef));
            }
        }
       
        public void SendMouseOperation(Point location, bool leftButton, bool down)
        {
            if (this.CanControl())
            {
                this.SendToOwner(DesktopCmd.MousePress, ObjectSerializer.DefaultSerializer().Serialize<MousePressCommandContract>(new MousePressCommandContract(down, leftButton, location)));
            }
        }

        public void SendKeyOperation(int keyValue, bool down)
        {
            if (this.CanControl())
            {
                this.SendToOwner(DesktopCmd.Keyboard, ObjectSerializer.DefaultSerializer().Serialize<KeyboardCommandContract>(new KeyboardCommandContract(down, keyValue)));
            }
        }

        public void SendMouseMove(Point location)
        {
            if (this.CanControl())
            {
                this.SendToOwner(DesktopCmd.MouseMove, ObjectSerializer.DefaultSerializer().Serialize<MouseMoveContract>(new MouseMoveContract(location)));
            }
        }

        public void CtrlGoToMainDesktop()
        {
            if (this.CanControl())
            {
                this.SendToOwner(DesktopCmd.GoToMainDesktop, null);
            }
        }

        public void CtrlGoBack()
        {
            if (this.CanControl())
            {
                this.SendToOwner(DesktopCmd.GoBack, null);
            }
        }

        public void CtrlGoToRunningAppList()
        {
            if (this.CanControl())
            {
                this.SendToOwner(DesktopCmd.GoToRunningAppList, null);
            }
        }
#endregion

        /// <summary>
        /// The last frame of the owner's desktop; null before the first.
        /// </summary>
        public Bitmap GetCurrentImage()
        {
            byte[] frame = this.currentFrame;
            Size size = this.VideoSize;
            if (frame == null || size.IsEmpty) return null;
            Bitmap image = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            BitmapData data = image.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, image.PixelFormat);
            Marshal.Copy(frame, 0, data.Scan0, Math.Min(frame.Length, data.Stride * size.Height));
            image.UnlockBits(data);
            return image;  
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
