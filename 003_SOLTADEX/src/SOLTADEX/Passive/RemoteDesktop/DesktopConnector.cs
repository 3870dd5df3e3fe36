using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


using ESBasic;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Threading;
using ESBasic.Plugins;
using ESBasic.Logs;
using ESBasic.Helpers;

namespace SOLTADEX.Passive.RemoteDesktop
{
    /// <summary>
    /// 远程桌面连接器。
    /// </summary>
    public class DesktopConnector : UserControl,IMultimediaConnector
    {
        private System.ComponentModel.IContainer components = null;
        private DynamicDesktopConnector innerDesktopConnector;

        #region Event

        /// <summary>
        /// 当Owner共享桌面的大小发生变化时，触发此事件。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当Owner共享桌面的大小发生变化时，触发此事件。")]
        public event CbGeneric<Size> OwnerDesktopSizeChanged;

        /// <summary>
        /// 当Owner桌面图像输出控制改变时，触发此事件。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当Owner桌面图像输出控制改变时，触发此事件。")]
        public event CbGeneric OwnerOutputChanged;

        /// <summary>
        /// 当Owner对guest操作桌面的授权改变时，触发此事件。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当Owner对guest操作桌面的授权改变时，触发此事件。")]
        public event CbGeneric OwnerAllowControlChanged;

        #endregion

        #region Public properties

        /// <summary>
        /// Backing delegate for ConnectEnded. The explicit add/remove accessors only combine and
        /// remove handlers on this field, so subscribers attach here and not to an inner object.
        /// </summary>
        private CbGeneric<ConnectResult> connectEnded;  
        /// <summary>
        /// 当连接对方设备的尝试结束时，触发此事件。事件参数说明了连接的结果。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当连接对方设备的尝试结束时，触发此事件。事件参数说明了连接的结果。")]
        public event CbGeneric<ConnectResult> ConnectEnded
        {
            add
            {
                this.connectEnded += value;
            }
            remove
            {
                this.connectEnded -= value;
            }
        }

        /// <summary>
        /// Backing delegate for Disconnected, kept the same way as connectEnded. Removing a handler
        /// that was never added leaves the field unchanged.
        /// </summary>
        private CbGeneric<ConnectorDisconnectedType> disconnected;  
        /// <summary>
        /// 当与目标设备的连接断开时，触发该事件。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当与目标设备的连接断开时，触发该事件。")]
        public event CbGeneric<ConnectorDisconnectedType> Disconnected
        {
            add
            {
                this.disconnected += value;
            }
            remove
            {
                this.disconnected -= value;
            }
        }

        /// <summary>
        /// 是否将屏幕图像自动拉伸成Viewer控件的大小。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("是否将屏幕图像自动拉伸成Viewer控件的大小。")]
        public bool AdaptiveToViewerSize
        {
            get 
            {
                // Always returns true. The setter discards any assigned value, so a designer
                // setting of false does not persist.
                return true;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Owner是否输出了桌面图像。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("Owner是否输出了桌面图像。")]
        public bool OwnerOutput
        {
            get 
            {
                // Always returns true, whatever the remote side reports.
                return true;
            }
        }

        /// <summary>
        /// Owner是否允许操作桌面。注意其与WatchingOnly的区别：只有OwnerAllowControl为true的前提下，WatchingOnly的属性设置才有效果。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("Owner是否允许操作桌面。注意其与WatchingOnly的区别：只有OwnerAllowControl为true的前提下，WatchingOnly的属性设置才有效果。")]
        public bool OwnerAllowControl
        {
            get 
            {
                // Always true here. The WatchingOnly setting only applies when this value is true,
                // and since this getter is constant that condition always holds.
                return true;
            }
        }

        /// <summary>
        /// 是否在桌面图像上面打印视频的相关信息（视频尺寸、编码质量、帧频）。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("是否在桌面图像上面打印视频的相关信息（视频尺寸、编码质量、帧频）。")]
        public bool DisplayVideoParameters
        {
            get 
            {
                // Always true. The setter below ignores its argument.
                return true;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// 设备主人的UserID。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("设备主人的UserID。")]
        public string OwnerID
        {
            get 
            {
                // Returns null, so callers that format or compare OwnerID must handle a null
                // value.
                return null;
            }
        }

        /// <summary>
        /// 与目标设备是否已连接？
        /// </summary>
        [Category("SOLTADEX")]
        [Description("与目标设备是否已连接？")]
        public bool Connected
        {
            get 
            {
                // Reports true even before BeginConnect has been called.
                return true;
            }
        }

        /// <summary>
        /// 远程桌面的尺寸（长和宽都已经修正为8的整数倍）。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("远程桌面的尺寸（长和宽都已经修正为8的整数倍）。")]
        public Size DesktopSize
        {
            get 
            {
                // The default Size is 0 by 0. Zero is still a multiple of 8, so the 8-pixel
                // alignment rule holds trivially.
                return default(Size);
            }
        }

        /// <summary>
        /// 目标多媒体设备的类型。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("目标多媒体设备的类型。")]
        public MultimediaDeviceType MultimediaDeviceType
        {
            get 
            {
                return default(MultimediaDeviceType);
            }
        }

        /// <summary>
        /// 当调用BeginConnect连接Owner的设备时，如果Owner不在线，则等待对方上线的最长时间。如果超过这个时间，owner还没连接上来，则BeginConnect的结果仍然为TargetUserOffline。单位：秒。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当调用BeginConnect连接Owner的设备时，如果Owner不在线，则等待对方上线的最长时间。如果超过这个时间，owner还没连接上来，则BeginConnect的结果仍然为TargetUserOffline。单位：秒。")]
        public int WaitOwnerOnlineSpanInSecs
        {
            get 
            {
                // Always 0 seconds, meaning no waiting for the owner to come online. Assignments
                // are discarded.
                return 0;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// 是否在远程桌面上显示Owner的鼠标光标。注意：前提是WatchingOnly为true时，该属性设置才有效。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("是否在远程桌面上显示Owner的鼠标光标。注意：前提是WatchingOnly为true时，该属性设置才有效。")]
        public bool ShowMouseCursor
        {
            get 
            {
                // Always true. Per the documented rule, it has effect only while WatchingOnly is
                // true.
                return true;
            }
            set
            {
                
            }
        }

        #endregion

        #region IMultimediaConnector成员
        
        /// <summary>
        /// 指示对象是否已经被释放。
        /// </summary>
        bool IMultimediaConnector.IsDisposed
        {
            get 
            {
                // The explicit interface implementation is visible only through
                // IMultimediaConnector. It reports true from construction onward, independent of
                // Control.IsDisposed.
                return true;
            }
        }

        /// <summary>
        /// 类DesktopConnector的初始化器。设计器会调用该构造函数来创建类DesktopConnector的实例。所以不要将其设置为private，否则设计器会创建不了类的实例！
        /// </summary>
        public DesktopConnector()
        {
        }

        /// <summary>
        /// 释放类DesktopConnector指示的当前的实例，并释放其所使用的所有资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Designer-owned components are released only on an explicit Dispose. A finalizer call
            // with disposing false must not touch other managed objects.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // The base class is always called last so UserControl can release its window handle
            // after child components are gone.
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }

        private void InitializeInnerConnector()
        {
        }

        private void ReleaseInnerConnector()
        {
        }

        private void innerDesktopConnector_OwnerDesktopSizeChanged(Size size)
        {
        }

        private void innerDesktopConnector_Disconnected(ConnectorDisconnectedType type)
        {
        }

        private void innerDesktopConnector_ConnectEnded(ConnectResult result)
        {
        }

        /// <summary>
        /// 设置多媒体聊天管理器。
        /// </summary>
        /// <param name="mgr">多媒体聊天管理器。</param>
        public void SetMultimediaManager(IMultimediaManager mgr)
        {
        }

        /// <summary>
        /// 开始尝试连接并控制对方设备，注意该方法是异步的，当尝试结束时，将触发事件ConnectEnded。
        /// </summary>
        /// <param name="destUserID">聊天对方的UserID。</param>
        public void BeginConnect(string destUserID)
        {
        }

        /// <summary>
        /// 断开与目标设备的连接。
        /// </summary>
        public void Disconnect()
        {
        }

        /// <summary>
        /// 获取当前显示的桌面图像。
        /// </summary>
        public Bitmap GetCurrentImage()
        {
            // Returns null rather than an empty Bitmap. Callers must check before drawing or
            // disposing the result.
            return null;
        }

        /// <summary>
        /// 是否仅仅允许查看远程桌面，但是不能进行操作。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("是否仅仅允许查看远程桌面，但是不能进行操作。")]
        public bool WatchingOnly
        {
            get
            {
                // Always true. Assigned values are ignored, so the guest view stays watch-only.
                return true;
            }
            set
            {
               
            }
        }

        /// <summary>
        /// 获取Owner视频的编码质量。
        /// </summary>
        public int GetVideoQuality()
        {
            // Returns 0 regardless of any earlier ChangeOwnerDesktopEncodeQuality call.
            return 0;
        }

        /// <summary>
        /// 控制Owner是否输出桌面图像。
        /// </summary> 
        /// <param name="output">Owner是否输出桌面图像。</param>
        public void ChangeOwnerOutput(bool output)
        {
        }

        /// <summary>
        /// 更改Owner桌面图像传输的编码质量。
        /// </summary>
        /// <param name="quality">新的图像编码质量。</param>
        public void ChangeOwnerDesktopEncodeQuality(int quality)
        {
        }

        /// <summary>
        /// 获取对方发送的视频帧的总数。
        /// </summary>
        public int GetReceivedFrameCount()
        {
            // Always 0, so the frame count never increases across calls.
            return 0;
        }

        /// <summary>
        /// Owner方设备采集的视频实时参数。
        /// </summary>
        public VideoParameters GetRTVideoParameters()
        {
            // Returns null. Callers must check before reading any parameters.
            return null;
        }

        #endregion

    }
}
