/*
 * A Windows Forms user control that acts as a camera connector through the IMultimediaConnector
 * contract, exposing its events and settings to the designer under the SOLTADEX category.
 * Notifications go through private On helpers that raise the public events with
 * EventHelper.Trigger, passing the control itself as sender. A disconnection is moved onto the
 * control's UI thread before Disconnected is raised, so those handlers can touch controls
 * directly. Disposal releases designer components first, then the base control, and then runs the
 * connector unregistration step.
 */
using System.Windows.Forms;
using SOLTADEX.Passive;
using SOLTADEX.Engine;
using SOLTADEX;
using SOLTADEX.Engine.MediaData;
using SOLTADEX.Engine.Video;
using SOLTADEX.Engine.MultiplexSocket;
using ESBasic;
using SOLTADEX.Engine.MediaData.AudioRelated;
using SOLTADEX.Engine.NetworkTransmit;
using System.ComponentModel;
using System.Drawing;

namespace SOLTADEX.Passive.Video
{
    /// <summary>
    /// 摄像头连接。
    /// </summary>
    public partial class CameraConnector : UserControl, IMultimediaConnector
    {
        /// <summary>
        /// Designer-owned container of components; Dispose releases it only on the disposing path
        /// and only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DynamicCameraConnector dynamicCameraConnector;

        #region 事件

        /// <summary>
        /// 当检测到Owner的摄像头采集的视频大小发生变化时，触发此事件。
        /// </summary>
        [Description("当检测到Owner的摄像头采集的视频大小发生变化时，触发此事件。"),Category("SOLTADEX")]
        public event CbGeneric<Size> OwnerCameraVideoSizeChanged;

        /// <summary>
        /// 当Owner视频输出控制改变时，触发此事件。
        /// </summary>
        [Description("当Owner视频输出控制改变时，触发此事件。"), Category("SOLTADEX")]
        public event CbGeneric OwnerOutputChanged;

        #endregion 事件
        /// <summary>
        /// Owner是否输出了视频。
        /// </summary>
        [Description("Owner是否输出了视频。"), Category("SOLTADEX")]
        public bool OwnerOutput
        {
            get
            {
                return true;
            }
        }

     

        /// <summary>
        /// 视频的尺寸（长和宽都已经修正为8的整数倍）。
        /// </summary>
        [Description("视频的尺寸（长和宽都已经修正为8的整数倍）。"), Category("SOLTADEX")]
        public Size VideoSize
        {
            get
            {
                return new Size();

            }
        }
        /// <summary>
        /// 是否在视频图像上面打印视频的相关信息（视频尺寸、编码质量、帧频）。
        /// </summary>
        [Description("是否在视频图像上面打印视频的相关信息（视频尺寸、编码质量、帧频）。"), Category("SOLTADEX")]
        public bool DisplayVideoParameters
        {
            get
            {
                return true;
            }
            set
            {
              
            }
        }

        #region 构造函数

        /// <summary>
        /// InitializeComponent builds the designer-defined child controls and components for this
        /// control.
        /// </summary>
        public  CameraConnector()

        {
            InitializeComponent();
        }

        private  void OnConnect()
        {
         
        }
        /// <summary>
        /// Raises OwnerCameraVideoSizeChanged with this control as sender; there is no thread
        /// switch, so handlers run on whichever thread calls this method.
        /// </summary>
        private  void OnVideoSizeChanged(Size videoSize)
        {
            EventHelper.Trigger(OwnerCameraVideoSizeChanged, this, videoSize);
        }

        /// <summary>
        /// Guarantees Disconnected is raised on the UI thread: from any other thread it calls
        /// itself again through Control.Invoke, which blocks the caller until the handlers have
        /// finished.
        /// </summary>
        private void OnDisconnected(ConnectorDisconnectedType disType)
        {
            // InvokeRequired is true when the calling thread differs from the thread that created
            // the control's handle.
            if (this.InvokeRequired)
            {
                // Invoke takes the delegate arguments as an object array; its single element
                // becomes the disType parameter of the re-entered call.
                object[] p = new object[] { disType };
                // The second call runs on the UI thread, where InvokeRequired is false, so the
                // recursion stops after exactly one level.
                this.Invoke(new CbGeneric<ConnectorDisconnectedType>(this.OnDisconnected), p);
            }
            else
            {
                // Reached either directly on the UI thread or through the Invoke branch above, so
                // subscribers always run on the UI thread.
                EventHelper.Trigger(Disconnected, this, disType);
            }
        }

        /// <summary>
        /// Raises ConnectEnded with the given result; unlike OnDisconnected it does not marshal to
        /// the UI thread.
        /// </summary>
        private void OnConnectEnded(ConnectResult result)
        {
            EventHelper.Trigger(ConnectEnded, this, result);
        }

        #endregion 构造函数

        #region IMultimediaConnector 成员
        /// <summary>
        /// Raised by OnConnectEnded on the caller's thread, so a handler that updates UI must
        /// marshal the call itself.
        /// </summary>
        [Description("当连接目标多媒体设备的尝试（由BeginConnect发起）结束时，触发此事件。"), Category("SOLTADEX")]
        public event CbGeneric<ConnectResult> ConnectEnded;
        /// <summary>
        /// Raised by OnDisconnected, which always delivers it on the control's UI thread.
        /// </summary>
        [Description("当与目标多媒体设备的连接断开时，触发该事件。"), Category("SOLTADEX")]
        public event CbGeneric<ConnectorDisconnectedType> Disconnected;

        [Description("设备主人的UserID。"), Category("SOLTADEX")]
        public string OwnerID
        {
            get { return null; }
        }

        [Description("与目标设备是否已连接？"), Category("SOLTADEX")]
        public bool Connected
        {
            get{return true;}
        }


        [Description("目标多媒体设备的类型。"), Category("SOLTADEX")]
        public MultimediaDeviceType MultimediaDeviceType
        {
            get
            {
                return new MultimediaDeviceType(); ;
            }
        }

        [Description("当调用BeginConnect连接Owner的设备时，如果Owner不在线，则等待对方上线的最长时间。如果超过这个时间，owner还没连接上来，则BeginConnect的结果仍然为TargetUserOffline。单位：秒。"), Category("SOLTADEX")]
        public int WaitOwnerOnlineSpanInSecs
        {
            get { return 0; }
            set { }
        }

        public void SetMultimediaManager(IMultimediaManager mgr)

        {
        }

        /// <summary>
        /// 连接目标设备。
        /// </summary>
        public void BeginConnect(string destUserID)
        {
        }

        /// <summary>
        /// 断开与目标设备的连接。
        /// </summary>
        public void Disconnect()

        {
        }

        [Description("[从Guest的角度]如果连接了同一个Owner的摄像头和话筒，那么，CameraConnector在播放视频时是否自动与音频保持同步。"), Category("SOLTADEX")]
        public bool AutoSynchronizeVideoToAudio
        {
            get
            {
                return true;
            }
            set
            {
               
            }
        }

        public Bitmap GetCurrentImage()
        {
            return null;
        }
        /// <summary>
        /// 当Owner是CameraMaker时，获取当前的视频编码质量。
        /// </summary>
        /// <returns></returns>
        public int GetVideoQuality()
        {
            return 0;
        }
        /// <summary>
        /// 由Guest发起，改变Owner摄像头采集视频的大小。
        /// </summary>
        /// <param name="newSize"></param>
        public void ChangeOwnerCameraVideoSize(Size newSize)
        {
        
        }
        public void ChangeOwnerCameraVideoSize(int widthAddHeight)
        {
        }
        /// <summary>
        /// 改变OwnerOutput的值。
        /// </summary>
        /// <param name="output"></param>
        public void ChangeOwnerOutput(bool output)
        {
         
        }
        /// <summary>
        /// 设置CameraMaker是否采用自动调节视频编码质量的策略。
        /// </summary>
        /// <param name="autoAdjust"></param>
        public void ChangeOwnerAutoAdjustCameraEncodeQuality(bool autoAdjust)
        {
        }
        /// <summary>
        /// 设置CameraMaker的视频编码质量。
        /// </summary>
        /// <param name="quality"></param>
        public void ChangeOwnerCameraEncodeQuality(int quality)
        {
        }


        /// <summary>
        /// 获取从AV Server收到的视频帧总数。
        /// </summary>
        /// <returns></returns>
        public int GetReceivedFrameCount()
        {
           return 0;
        }

        /// <summary>
        /// 取得实时的视频参数信息：视频尺寸/视频编码（质量，参见StaticMediaData.VideoEncodeQualityMin）/视频编码产生的帧频
        /// </summary>
        /// <returns></returns>
        public VideoParameters GetRTVideoParameters()
        {
            return null;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Follows the standard dispose pattern: the components container is released only when
        /// disposing is true (an explicit Dispose), not on the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            // The base control is disposed before unregistration, so its handle and child controls
            // are already released when UnRegisterMMConnector runs.
            base.Dispose(disposing);
            // Sits outside the disposing check, so it runs on both the explicit-dispose and
            // finalizer paths.
            this.UnRegisterMMConnector();
        }
        private void UnRegisterMMConnector()
        {
        }

        /// <summary>
        /// This explicit interface implementation forwards to Control.IsDisposed, so code holding
        /// the IMultimediaConnector reference sees the same disposed state as the control.
        /// </summary>
        bool IMultimediaConnector.IsDisposed
        {
            get
            {
                return base.IsDisposed;
            }
        }

        #endregion Dispose
    }
}
