using System;
using System.Drawing;
using System.ComponentModel;
using SOLTADEX.Passive.Video;
using SOLTADEX.Contracts;
using ESBasic;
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

        protected override void OnConnectSucceed(ConnectResponseContract contract)
        {
             
        }

        protected override void OnDisconnect()
        {
             
        }

        protected override void Prepair(Size vSize)
        {
            
        }

        protected override IntPtr GetWindowHandle(ref Rectangle rect)
        {
            // Returns IntPtr.Zero and leaves rect unchanged, so the base class gets no native
            // window handle to render into.
            return IntPtr.Zero;
        }

        protected override void PrepairRendering(bool useGpuRendering)
        {
             
        }
          
        protected override void OnNotifyReceived(string ownerID, MultimediaDeviceType deviceType, int notifyType, byte[] content)
        {

        }

        protected override void DrawFrame(byte[] decoded)
        {
            
        }

        public event CbGeneric<string> OwnerAllowControlChanged
        {
            // Handlers are neither stored nor raised, so subscribing to OwnerAllowControlChanged
            // has no effect.
            add
            {
            }
            remove
            {
            }
        }

        [Category("SOLTADEX")]
        [Description("Owner是否允许操作桌面。注意其与WatchingOnly的区别：只有OwnerAllowControl为true的前提下，WatchingOnly的属性设置才有效果。")]
        public bool OwnerAllowControl
        {
            get
            {
                // Always returns true whatever the owner side reports, so the precondition in the
                // Description never blocks WatchingOnly here.
                return true;
            }
        }
        
        [Category("SOLTADEX")]
        [Description("是否仅仅允许查看远程桌面，但是不能进行操作。注意：该属性用于guest端控制，前提是Owner端的AllowControl必须为true，才有效；否则，即使WatchingOnly为false，仍然不能操作桌面。")]
        public bool WatchingOnly
        {
            get
            {
                // Always returns true, and the setter discards the value, so callers cannot switch
                // off view-only mode through this property.
                return true;
            }
            set
            {
            }
        }

        [Category("SOLTADEX")]
        [Description("是否在远程桌面上显示Owner的鼠标光标。")]
        public bool ShowMouseCursor
        {
            // Always true, and the setter ignores its value.
            get { return true; }
            set 
            { 
            }
        }

        [Category("SOLTADEX")]
        [Description("视频图像绘制模式。")]
        public VideoDrawMode VideoDrawMode
        {
            // Returns null rather than a mode, so callers must handle a null VideoDrawMode.
            get { return null; }
            set
            {
            }
        }

         

        private Rectangle? GetCurrentVidoeSourceRect(VideoDrawMode videoDrawMode)
        {
             
            // A null draw mode yields no source rectangle; callers treat null as "use the whole
            // frame".
            if (videoDrawMode == null) return null;
              
            // Every path returns null, so no cropping rectangle is ever produced.
            return null;
        }

        private Rectangle? GetDefaulDesktoptSourceRect(VideoDrawMode videoDrawMode)
        {
               
            if (videoDrawMode == null) return null;
            
            return null;
        }

        /// <summary>
        /// This overload has a separate body from the IDesktopPanel one, so changes to one are not
        /// picked up by the other.
        /// </summary>
        public void SetViewer(WpfDesktopPanel newPanel)
        {
        }

        public void SetViewer(IDesktopPanel newPanel)
        {
        }

#region 更改远端的相关状态

        public void ChangeOwnerOutput(bool output)
        {
        }
 
        public void ChangeOwnerDesktopEncodeQuality(int quality)
        { 
        }

        public void ChangeOwnerDesktopZoomCoef(float coef)
        {
             
        }
       
        public void SendMouseOperation(Point location, bool leftButton, bool down)
        {
        }

        public void SendKeyOperation(int keyValue, bool down)
        {
        }

        public void SendMouseMove(Point location)
        {
           
        }

        public void CtrlGoToMainDesktop()
        {
             
        }

        public void CtrlGoBack()
        {
             
        }

        public void CtrlGoToRunningAppList()
        {
             
        }
#endregion

        public Bitmap GetCurrentImage()
        {
            // Returns null, so callers must check the result before using the Bitmap.
            return null;  
        }



        /// <summary>
        /// The base Dispose is not called and components is not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
