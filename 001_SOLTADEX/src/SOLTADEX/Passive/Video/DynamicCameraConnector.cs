/*
 * Receives one remote owner's camera stream on the guest side. On connection it queries the
 * owner's camera info, prepares a decoder for the reported size, and subscribes to the friend
 * manager's video-packet and device-command callbacks; OnDisconnecting removes both. Incoming
 * packets are filtered by owner and device type, passed through a reorder cache, and routed to the
 * encoded-frame and decoded-frame events, which can draw onto a panel set with SetViewer. Owner
 * commands update the size or output flag, and the ChangeOwner methods send numbered commands
 * back.
 */
using System;
using System.Text;
using System.Drawing;
using System.Threading;
using System.ComponentModel;

using ESBasic;
using ESBasic.ObjectManagement;

using Infrastructure;
using SOLTADEX.Contract;
using SOLTADEX.Passive;
using SOLTADEX.Passive.OSPlatform;

namespace SOLTADEX.Passive.Video
{
    /// <summary>
    /// 摄像机连接器组件
    /// </summary>
    public class DynamicCameraConnector: BaseConnectorComponent
    {
        /// <summary>
        /// Counts every accepted packet since the last connection, before reordering. The display
        /// timer diffs it each second to get the frame rate, and OnConnectionEstablished resets it
        /// to zero.
        /// </summary>
        private int receivedFrameCount = 0;

        /// <summary>
        /// Created by ChangeVideoSize for the current owner size only when decoding is needed. It
        /// stays null in listen-only mode, and OnDisconnecting disposes it.
        /// </summary>
        private IVideoDecoder decoder;
        /// <summary>
        /// False when the owner is the current user and the raw image may be used directly. Packets
        /// then go to NewFrameReceived without decoding.
        /// </summary>
        private bool needDecode;
        private CbGeneric<Size> ownerCameraVideoSizeChangedHandler;
        private CbGeneric outputChangedHandler;
        private CbGeneric<byte[]> frameEncodedReceivedHandler;
        private CbGeneric<byte[]> framReceivedHandler;
        /// <summary>
        /// Exists only while DisplayVideoParameters is true, ticking OnDisplayTimer once per
        /// second.
        /// </summary>
        private Timer displayVideoParametersTimer;

        /// <summary>
        /// 当检测到Owner的摄像头采集的视频大小发生变化时，触发此事件。
        /// </summary>
        [Category("SOLTADEX"), Description("当检测到Owner的摄像头采集的视频大小发生变化时，触发此事件。")]
        public event CbGeneric<Size> OwnerCameraVideoSizeChanged
        {
            add { this.ownerCameraVideoSizeChangedHandler += value; }
            remove { this.ownerCameraVideoSizeChangedHandler -= value; }
        }
        /// <summary>
        /// 当Owner视频输出控制改变时，触发此事件。
        /// </summary>
        [Category("SOLTADEX"), Description("当Owner视频输出控制改变时，触发此事件。")]
        public event CbGeneric OwnerOutputChanged
        {
            add { this.outputChangedHandler += value; }
            remove { this.outputChangedHandler -= value; }
        }
        /// <summary>
        /// 当接收到目标用户的摄像头的一帧视频数据（尚未解码）时，触发该事件。
        /// </summary>
        [Description("当接收到目标用户的摄像头的一帧视频数据（尚未解码）时，触发该事件。")]
        public event CbGeneric<byte[]> FrameEncodedReceived
        {
            add { this.frameEncodedReceivedHandler += value; }
            remove { this.frameEncodedReceivedHandler -= value; }
        }
        /// <summary>
        /// 当接收到来自Owner的新的一帧图像（已解码）时，触发此事件。参数为图像的RGB位图数据（不包含头信息）。
        /// </summary>
        [Category("SOLTADEX"), Description("当接收到来自Owner的新的一帧图像（已解码）时，触发此事件。参数为图像的RGB位图数据（不包含头信息）。")]
        public event CbGeneric<byte[]> NewFrameReceived
        {
            add { this.framReceivedHandler += value; }
            remove { this.framReceivedHandler -= value; }
        }

        /// <summary>
        /// 目标多媒体设备的类型。
        /// </summary>
        [Category("SOLTADEX"), Description("目标多媒体设备的类型。")]
        public override MultimediaDeviceType MultimediaDeviceType
        {
            get
            {
                return MultimediaDeviceType.Camera;
            }
        }
        /// <summary>
        /// [从Guest的角度]如果连接了同一个Owner的摄像头和话筒，那么，CameraConnector在播放视频时是否自动与音频保持同步。
        /// </summary>
        [Category("SOLTADEX"), Description("[从Guest的角度]如果连接了同一个Owner的摄像头和话筒，那么，CameraConnector在播放视频时是否自动与音频保持同步。")]
        public bool AutoSynchronizeVideoToAudio
        {
            get
            {
                return this.autoSynchronizeVideoToAudio;
            }
            set
            {
                this.autoSynchronizeVideoToAudio = value;
            }
        }
        /// <summary>
        /// Owner是否输出了视频。
        /// </summary>
        [Category("SOLTADEX"), Description("Owner是否输出了视频。")]
        public bool OwnerOutput
        {
            get
            {
                return this.ownerOutput;
            }
        }

        private bool autoSynchronizeVideoToAudio = false;
        /// <summary>
        /// Starts true, is refreshed from the owner's camera info on connect and by command type 1,
        /// and is forced to false on disconnect.
        /// </summary>
        private bool ownerOutput = true;

        private MachineType ownerMachineType = MachineType.Unknown;

        /// <summary>
        /// Owner端的机器类型。初始值为Unknown，连接对方摄像头成功后，才会返回正确的机器类型。
        /// </summary>
        [Category("SOLTADEX"), Description("Owner端的机器类型。初始值为Unknown，连接对方摄像头成功后，才会返回正确的机器类型。")]
        public MachineType OwnerMachineType
        {
            get
            {
                return this.ownerMachineType;
            }
        }
        /// <summary>
        /// Set from the owner's camera info on connect and on each size command. DrawFrame treats
        /// an empty size as nothing to draw.
        /// </summary>
        private Size ownerCameraVideoSize = Size.Empty;

        /// <summary>
        /// 视频的尺寸（长和宽都已经修正为8的整数倍）。
        /// </summary>
        [Category("SOLTADEX"), Description("视频的尺寸（长和宽都已经修正为8的整数倍）。")]
        public System.Drawing.Size VideoSize
        {
            get
            {
                // Outside a connection this reports Size.Empty even though the last owner size is
                // still stored.
                return this.Connected ? this.ownerCameraVideoSize : System.Drawing.Size.Empty;
            }
        }
        private bool displayVideoParameters = false;
        /// <summary>
        /// 是否在视频图像上面打印视频的相关信息（视频尺寸、编码质量、帧频）。
        /// </summary>
        [Category("SOLTADEX"), Description("是否在视频图像上面打印视频的相关信息（视频尺寸、编码质量、帧频）。")]
        public bool DisplayVideoParameters
        {
            get
            {
                return this.displayVideoParameters;
            }
            set
            {
                // Repeated assignments return early, so a second true does not start an extra
                // timer.
                if (value == this.displayVideoParameters) return;
                this.displayVideoParameters = value;
                if (this.displayVideoParameters)
                {
                    // The first tick comes after 1000 ms and then every 1000 ms, so each snapshot
                    // covers about one second.
                    this.displayVideoParametersTimer = new Timer(OnDisplayTimer, null, 1000, 1000);
                }
                else
                {
                    if (this.displayVideoParametersTimer != null)
                    {
                        this.displayVideoParametersTimer.Dispose();
                        this.displayVideoParametersTimer = null;
                    }
                }
            }
        }
        private int parametersReceivedFrameCount = 0;
        private VideoParameters lastCaptureParameters = null;
        /// <summary>
        /// Written on the packet path and read by the timer and GetVideoQuality, which may run on
        /// other threads.
        /// </summary>
        private volatile int localVideoQuality = 0;
        /// <summary>
        /// Bytes received since the last timer tick. They are added only while parameters are
        /// displayed and cleared on each tick.
        /// </summary>
        private int sentBytes = 0;

        /// <summary>
        /// Turns the running counters into a once-per-second snapshot that DrawFrame overlays and
        /// GetRTVideoParameters returns.
        /// </summary>
        private void OnDisplayTimer(object state)
        {
            // When disconnected or display is off, the snapshot is cleared so a stale one is not
            // shown.
            if (!this.Connected || !this.displayVideoParameters)
            {
                this.lastCaptureParameters = null;
                return;
            }

            // Example: if the count was 250 at the last tick and is 275 now, 25 frames are
            // reported and 275 becomes the new baseline.
            int frameInLastSecond = this.receivedFrameCount - this.parametersReceivedFrameCount;
            this.parametersReceivedFrameCount = this.receivedFrameCount;
            this.lastCaptureParameters = new VideoParameters(this.ownerCameraVideoSize, frameInLastSecond, this.localVideoQuality, this.sentBytes);
            this.sentBytes = 0;
        }

        private bool justListen;

        /// <summary>
        /// 是否启用仅监听模式。如果为true，表示只接收数据，而不解码和绘制图像。必须在BeginConnect之前设置该属性。
        /// </summary>
        [Category("SOLTADEX"), Description("是否启用仅监听模式。如果为true，表示只接收数据，而不解码和绘制图像。必须在BeginConnect之前设置该属性。")]
        public bool JustListen
        {
            get { return justListen; }
            set
            {
                // Setting the same value is allowed even while connected. Only a real change is
                // rejected during a connection.
                if (value == justListen) return;

                if (this.Connected)
                {
                    throw new Exception("不能在连接状态下改变该属性的值！可以在BeginConnect调用之前改变该属性的值。");
                }

                justListen = value;
            }
        }
        /// <summary>
        /// Order matters: ChangeVideoSize must run before the packet handler is attached, so that a
        /// decoder exists for the first frame. The info query uses info type 0, the same type that
        /// OnMultimediaInfoChanged parses as camera info.
        /// </summary>
        internal override void OnConnectionEstablished()
        {
            this.receivedFrameCount = 0;
            byte[] infoData = this.friendManager.QueryDevice(this.ownerUserId, this.MultimediaDeviceType, 0, null);
            CameraInfoContract contract = ObjectSerializer.DefaultSerializer().Deserialize<CameraInfoContract>(infoData, 0);
            this.ownerOutput = contract.Output;
            this.ownerMachineType = contract.MachineType;
            this.ChangeVideoSize(contract.VideoSize);
            // The handlers are added by delegate value, so OnDisconnecting can remove them with
            // newly created delegates for the same methods.
            this.friendManager.AddVideoFrameReceived(new CbGeneric<string, MultimediaDeviceType, short, byte, byte[]>(this.OnPacketReceived));
            this.friendManager.AddDeviceCommandHandler(new CbGeneric<string, MultimediaDeviceType, int, byte[]>(this.OnMultimediaInfoChanged));
        }

        #region 多媒体控制
        /// <summary>
        /// Handles device commands pushed by the owner. The friend manager delivers them for every
        /// owner and device, so anything not matching this connector is ignored.
        /// </summary>
        private void OnMultimediaInfoChanged(string ownerID, MultimediaDeviceType dt, int infoType, byte[] infoData)
        {
            if (ownerID != this.ownerUserId)
            {
                return;
            }
            if (dt != this.MultimediaDeviceType)
            {
                return;
            }

            // Type 0 carries a serialized CameraInfoContract. The decoder is rebuilt for the new
            // size before subscribers are told about it.
            if (infoType == 0) //录像机信息
            {
                CameraInfoContract contract = ObjectSerializer.DefaultSerializer().Deserialize<CameraInfoContract>(infoData, 0);
                ChangeVideoSize(contract.VideoSize);
                if (this.ownerCameraVideoSizeChangedHandler != null)
                {
                    this.ownerCameraVideoSizeChangedHandler(contract.VideoSize);
                }
            }
            else if (infoType == 1) //Output
            {
                // Type 1 carries a boolean in its first byte. The new value is stored before
                // OutputChanged fires, so handlers that read OwnerOutput see it.
                bool tmpOut = System.BitConverter.ToBoolean(infoData, 0);
                this.ownerOutput = tmpOut;
                if (this.outputChangedHandler != null)
                {
                    this.outputChangedHandler();
                }
            }
        }
        /// <summary>
        /// Records the owner size and decides whether and how incoming frames will be decoded.
        /// </summary>
        private void ChangeVideoSize(Size videoSize)
        {
            this.ownerCameraVideoSize = videoSize;
            // In listen-only mode the size is still stored, but needDecode and the decoder are
            // left untouched.
            if (this.justListen)
            {
                return;
            }

            this.needDecode = true;
            // Decoding can be skipped only when watching one's own camera and the advanced setting
            // allows using the original image.
            if (this.ownerUserId == this.friendManager.GetCurrentUserID())
            {
                this.needDecode = !this.multimediaManager.Advanced.UseOriginImage4Myself; //自己可以处理原始图像时，不需要解码
            }
            if (this.needDecode)
            {
                // Each size change creates a decoder sized for the new dimensions.
                this.decoder = this.multimediaManager.VideoFactory.CreateVideoDecoder(this.ownerCameraVideoSize, true);
            }
        }
        /// <summary>
        /// 改变Owner端摄像头采集的视频大小。！不会报错！
        /// 如果目前没有连接上，则该调用不起作用；如果连接上，则告知Owner更换捕捉尺寸。
        /// </summary>
        /// <param name="newSize"></param>
        public void ChangeOwnerCameraVideoSize(Size newSize)
        {
            if (!this.Connected)
            {
                return;
            }

            // The owner receives only the sum of width and height. For example, 640x480 is sent as
            // 1120.
            this.ChangeOwnerCameraVideoSize(newSize.Width + newSize.Height);
        }
        public void ChangeOwnerCameraVideoSize(int widthAddHeight)
        {
            if (!this.Connected)
            {
                return;
            }

            // Device command 1 is the size request. Commands 2, 3 and 4 below set output,
            // automatic quality adjustment and encode quality.
            this.friendManager.SendCommand(this.OwnerID, this.MultimediaDeviceType, 1, BitConverter.GetBytes(widthAddHeight));
        }
        /// <summary>
        /// 更改（Owner）摄像头的视频质量自动控制。如果目前没有连接上，则该调用不起作用。
        /// </summary>
        /// <param name="autoAdjust"></param>
        public void ChangeOwnerAutoAdjustCameraEncodeQuality(bool autoAdjust)
        {
            if (!this.Connected)
            {
                return;
            }
            this.friendManager.SendCommand(this.OwnerID, this.MultimediaDeviceType, 3, BitConverter.GetBytes(autoAdjust));
        }

        /// <summary>
        /// 更改（Owner）摄像头的视频输出状态。如果目前没有连接上，则该调用不起作用。
        /// </summary>
        /// <param name="output"></param>
        public void ChangeOwnerOutput(bool output)
        {
            if (!this.Connected)
            {
                return;
            }

            this.friendManager.SendCommand(this.OwnerID, this.MultimediaDeviceType, 2, BitConverter.GetBytes(output));
        }
        /// <summary>
        /// 改变远端（Owner）摄像头的视频编码质量。如果目前没有连接上，则该调用不起作用。
        /// </summary>
        /// <param name="quality"></param>
        public void ChangeOwnerCameraEncodeQuality(int quality)
        {
            if (this.Connected)
            {
                // The quality value is sent as the 4-byte BitConverter encoding of the int.
                this.friendManager.SendCommand(this.OwnerID, this.MultimediaDeviceType, 4, BitConverter.GetBytes(quality));
            }
        }

        /// <summary>
        /// 目前累计已经接收的帧数目。
        /// </summary>
        /// <returns></returns>
        public int GetReceivedFrameCount()
        {
            return this.receivedFrameCount;
        }
        /// <summary>
        /// 获取实时的视频参数。
        /// </summary>
        /// <returns></returns>
        public VideoParameters GetRTVideoParameters()
        {
            // Returns null until the first timer tick after display is enabled, and again whenever
            // the timer finds display off or the connection closed.
            return this.lastCaptureParameters;
        }

        /// <summary>
        /// 获取最近收到的视频帧的编码质量。
        /// </summary>
        /// <returns></returns>
        public int GetVideoQuality()
        {
            return this.localVideoQuality;
        }
        #endregion

        internal override void OnDisconnecting()
        {
            // Cleared first, so OwnerOutput reads false once teardown begins.
            this.ownerOutput = false;
            this.friendManager.RemoveVideoFrameReceived(new CbGeneric<string, MultimediaDeviceType, short, byte, byte[]>(this.OnPacketReceived));
            this.friendManager.RemoveDeviceCommandHandler(new CbGeneric<string, MultimediaDeviceType, int, byte[]>(this.OnMultimediaInfoChanged));
            // The decoder is released here. The next connection builds a new one in
            // ChangeVideoSize.
            if (this.decoder != null)
            {
                this.decoder.Dispose();
                this.decoder = null;
            }
        }

        private ICameraPanel viewer;
        private VideoDrawMode videoDrawMode = VideoDrawMode.Scale;

        /// <summary>
        /// 视频图像绘制模式。
        /// </summary>
        [Category("SOLTADEX"), Description("视频图像绘制模式。")]
        public VideoDrawMode VideoDrawMode
        {
            get { return this.videoDrawMode; }
            set { this.videoDrawMode = value; }
        }

        /// <summary>
        /// 设置绘制视频的面板：此后收到的每一帧图像都按VideoDrawMode画在该面板上；为null则不再绘制。
        /// </summary>
        public void SetViewer(ICameraPanel panel)
        {
            // Removing before adding ensures DrawFrame is subscribed at most once, however often
            // SetViewer is called.
            this.framReceivedHandler -= this.DrawFrame;
            this.viewer = panel;
            if (panel != null)
            {
                this.framReceivedHandler += this.DrawFrame;
            }
        }

        private void DrawFrame(byte[] frame)
        {
            // The viewer and size are read into locals once, so a SetViewer call or size change
            // during drawing cannot swap them mid-frame.
            ICameraPanel panel = this.viewer;
            Size videoSize = this.ownerCameraVideoSize;
            if (panel == null || videoSize.IsEmpty)
            {
                return;
            }
            Size panelSize = panel.PanelSize;
            // Origin draws at the video's own size from the top-left. Any other mode starts from
            // the full panel, and Scale and EnlargeToFillContainer replace that below.
            Rectangle dest = new Rectangle(Point.Empty, this.videoDrawMode == VideoDrawMode.Origin ? videoSize : panelSize);
            if (this.videoDrawMode == VideoDrawMode.Scale || this.videoDrawMode == VideoDrawMode.EnlargeToFillContainer)
            {
                // Scale fits the smaller multiplier, so the whole frame shows between bars;
                // EnlargeToFillContainer takes the larger and centres a frame that overflows.
                float xMultipler = panelSize.Width * 1.0f / videoSize.Width;
                float yMultipler = panelSize.Height * 1.0f / videoSize.Height;
                // Example: a 640x360 frame on an 800x600 panel gives x=1.25 and y≈1.667. Scale
                // picks 1.25, giving 800x450 at (0,75). EnlargeToFillContainer picks 1.667, giving
                // 1066x600 at (-133,0).
                float multipler = (xMultipler < yMultipler) == (this.videoDrawMode == VideoDrawMode.Scale) ? xMultipler : yMultipler;
                int width = (int)(multipler * videoSize.Width);
                int height = (int)(multipler * videoSize.Height);
                dest = new Rectangle((panelSize.Width - width) / 2, (panelSize.Height - height) / 2, width, height);
            }
            // The parameters snapshot is passed only while display is on, otherwise null.
            panel.DrawImage(frame, videoSize, dest, this.displayVideoParameters ? this.lastCaptureParameters : null);
        }

        /// <summary>
        /// Holds out-of-order packets. Index 0 resets it, and each other index is fed through Add
        /// and GetNext.
        /// </summary>
        private ReorderCache<byte[]> videoQueue = new ReorderCache<byte[]>();

        private void OnPacketReceived(string ownerID, MultimediaDeviceType dt, short pktIndex, byte quality, byte[] pktContent)
        {
            if (dt != this.MultimediaDeviceType || ownerID != this.ownerUserId)
            {
                return;
            }
            // Late packets that arrive after disconnect, or after the friend manager is disposed,
            // are dropped before any counter changes.
            if (!this.Connected || this.friendManager.IsDisposed())
            {
                return;
            }

            this.receivedFrameCount++;
            if (this.displayVideoParameters)
            {
                this.sentBytes += pktContent.Length;
            }
            this.localVideoQuality = quality;

            byte[] originRGBData = pktContent;
            // Packet index 0 resets the cache and is handled immediately, without passing through
            // it.
            if (pktIndex == 0)
            {
                videoQueue.Reset();
            }
            else
            {
                // Add returns a packet to process now, or null if nothing is ready yet.
                originRGBData = videoQueue.Add(pktContent, (int)pktIndex);
            }

            // Processes the returned packet, then keeps taking GetNext results until it returns
            // null, so every released packet is dispatched in one call.
            while (originRGBData != null)
            {
                // Encoded data goes to FrameEncodedReceived on the decoding path and in listen-only
                // mode. When decoding is off otherwise, the raw data goes to NewFrameReceived instead.
                if (this.frameEncodedReceivedHandler != null && (this.needDecode || this.justListen))
                {
                    this.frameEncodedReceivedHandler(originRGBData);
                }

                if (!this.needDecode && !this.justListen && this.framReceivedHandler != null)
                {
                    this.framReceivedHandler(originRGBData);
                }

                // Decoded frames go to NewFrameReceived whenever a decoder exists and the mode is
                // not listen-only.
                if (!this.justListen && this.framReceivedHandler != null && this.decoder != null)
                {
                    byte[] decodedData = this.decoder.Decode(originRGBData);
                    this.framReceivedHandler(decodedData);
                }

                originRGBData = videoQueue.GetNext();
            }
        }
    }
}
