using SOLTADEX.Linux;
using SOLTADEX.Passive.OSPlatform;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;
using SOLTADEX.Passive.Video;
using SOLTADEX.Contracts;
using System.Threading.Tasks;
using ESBasic;
using GuestBase;
using Infrastructure;
using Signaling;

namespace CameraCapture
{
    /// <summary>
    /// 摄像头设备
    /// </summary>
    class CameraDevice : IRemoteChannel
    {
        #region Protected Variables
        private volatile bool hasRemoteGuests = false;
        private int reservedValue = 0;
        private byte[] reservedBuffer = null;
        private string ownerID = null;
        private ESBasic.Collections.SortedArray<string> guestRegistry = null;
        private MultimediaClient messenger = null;
        private IVideoCapturer capturer = null;
        private IVideoEncoder encoder = null;
        private ESBasic.Loggers.IAgileLogger logger = null;
        private int cameraIndex = 0;
        private int requestedFrameRate;

        private SOLTADEX.Passive.Core.IVideoCapturerFactory capturerFactory = null;
        private IVideoFactory codecFactory = null;
        private object reservedLocker = null;

        private const int CameraInfoNotify = 0;
        private const int OutputVideoNotify = 1;
        private const int FrameRateNotify = 2;
        #endregion

        /// <summary>
        /// Captures through the manager's video factory, or through the capturer factory that the
        /// program hands the manager (006's add-ons), and encodes with an encoder
        /// the video factory makes for the capturer's size. The camera counts as present when the
        /// factory lists its index.
        /// </summary>
        public CameraDevice(string currentUserID, MultimediaClient client, IVideoFactory videoFactory, SOLTADEX.Passive.Core.IVideoCapturerFactory capturerFactory, int cameraIndex, Size videoSize, int maxFrameRate, int encodeQuality, ESBasic.Loggers.IAgileLogger logger)
        {
            this.ownerID = currentUserID;
            this.messenger = client;
            this.codecFactory = videoFactory;
            this.cameraIndex = cameraIndex;
            this.frameInterval = 1000 / Math.Max(maxFrameRate, 1);
            this.requestedFrameRate = encodeQuality;
            this.logger = logger;
            this.outputVideo = true;
            this.guestRegistry = new ESBasic.Collections.SortedArray<string>();
            this.sizeSupported = cameraIndex >= 0 && cameraIndex < videoFactory.GetCameraCount();
            this.capturerFactory = capturerFactory;
            this.capturer = this.capturerFactory != null ? this.capturerFactory.CreateVideoCapturer(cameraIndex) : videoFactory.CreateVideoCapturer(cameraIndex);
            this.capturer.ChangeVideoSize(videoSize);
            this.CreateEncoder(this.capturer.VideoSizeRevised);
            this.capturer.VideoCaptured += this.OnVideoCaptured;
            this.capturer.VideoError += this.OnCaptureError;
            this.capturer.VideoSizeChanged += this.OnVideoSizeChanged;
        }

        private int frameInterval;
        private bool encodingEnabled;
        private volatile bool keyFrameRequested;
        private volatile bool busy;
        private DateTime lastFrameTime;
        private DateTime statStartTime = DateTime.Now;
        private int capturedCount = 0;
        private int discardedCount = 0;


        #region IMultimediaDevice 成员

        public SOLTADEX.MultimediaDeviceType MultimediaDeviceType
        {
            get { return SOLTADEX.MultimediaDeviceType.Camera; }
        }

        /// <summary>
        /// 设备发生异常错误
        /// </summary>
        public event ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, int, string> DeviceErrorOccurred;


        private bool outputVideo;

        /// <summary>
        /// 是否输出视频
        /// </summary>
        public bool IsCameraOpen()
        {
            return this.outputVideo;
        }

        public void SetCameraOpen(bool value)
        {
            {
                // Setting the same value again sends no notification.
                if (value == this.outputVideo) return;

                this.outputVideo = value;
                // With no viewer there is nobody to notify. The new state is still kept and is
                // reported later through GetCameraInfo and CreateConnectResponse.
                if (this.guestRegistry.Count == 0) return;

                this.messenger.SendNotify(this.hardwareID, this.MultimediaDeviceType, OutputVideoNotify, BitConverter.GetBytes(this.outputVideo), this.guestRegistry.Contains(this.ownerID));
            }
        }

        private bool sizeSupported;
        public bool IsConnected()
        {
            return sizeSupported;
        }
        public int GetCaptureQuality()
        {
            return this.encoder.QuantCoef;
        }
        public void SetQuality(int outputFPS)
        {
            this.encoder.QuantCoef = outputFPS;
        }

        public void SetPreferredQuality(int frameRate)
        {
            this.requestedFrameRate = frameRate;
        }

        public List<string> GetGuests()
        {
            return this.guestRegistry.GetAll();
        }
        public bool IsSessionActive()
        {
            return this.guestRegistry.Contains(this.ownerID);
        }

        /// <summary>
        /// Encoding is needed when any remote viewer watches or the owner wants encoded images.
        /// Registration and the encoding switch happen under captureLocker, so IsCameraAvailable
        /// never sees a half-registered viewer. Starting the capture itself runs on a worker task.
        /// </summary>
        public void RequestConnect(string guest)
        {
            lock (captureLocker)
            {
                this.guestRegistry.Add(guest);
                this.encodingEnabled = (this.GetRemoteGuestCount() > 0 || !SOLTADEX.Passive.AdvancedOptions.GetInstance().UseOriginImage4Myself);

                Task.Run(() =>
                {
                    this.RunCaptureStart(guest);
                });
            }
        }
        /// <summary>
        /// A remote viewer is announced to the device center first. The capture is then activated
        /// after a fixed 2000 ms wait, so the caller of StartCapture never blocks on it.
        /// </summary>
        void RunCaptureStart(string guest)
        {
            if (guest != this.ownerID)
            {
                this.messenger.GetBroadcaster().Recruit(this.hardwareID, guest);
            }
            Thread.Sleep(2000);
            this.ActivateCapture();
        }
        private object restartLocker = new object();
        /// <summary>
        /// restartLocker serialises activations from several concurrent StartCapture tasks. Any
        /// exception is logged and swallowed, so a failed start does not reach the caller.
        /// </summary>
        void ActivateCapture()
        {
            lock (restartLocker)
            {
                try
                {
                    this.hasRemoteGuests = this.GetRemoteGuestCount() > 0;
                    // The preferred quality is applied only on a cold start with at least one
                    // viewer. Either way the next frame is encoded as a key frame for the new viewer.
                    if (!this.capturer.IsVideoCapturing && this.guestRegistry.Count > 0)
                    {
                        this.encoder.QuantCoef = this.requestedFrameRate;
                        this.capturer.StartVideo();
                    }
                    this.keyFrameRequested = true;
                }
                catch (Exception error)
                {
                    this.logger.Log(error, SOLTADEX.SOLTADEXDefaultStringResource.Loggers_Error, ESBasic.Loggers.ErrorLevel.Standard);
                }
            }
           
        }

        public bool IsGuestAllowed(string guest)
        {
            return this.guestRegistry.Contains(guest);
        }

        /// <summary>
        /// Unlike StartCapture this runs without captureLocker. The encoding switch is recomputed
        /// from the remaining viewers, and the stream is closed once the last viewer, owner
        /// included, has left.
        /// </summary>
        public void Disconnect(string guest)
        {
            this.guestRegistry.Remove(guest);

            this.encodingEnabled = (this.GetRemoteGuestCount() > 0 || !SOLTADEX.Passive.AdvancedOptions.GetInstance().UseOriginImage4Myself);

            if (guest != this.ownerID)
            {
                this.messenger.GetBroadcaster().Fire(this.hardwareID, guest);
            }

            if (this.guestRegistry.Count == 0)
            {
                //关闭旧的Stream
                this.capturer.StopVideo();
            }

            this.hasRemoteGuests = this.GetRemoteGuestCount() > 0;
        }

        public void SendData(string guest, int cmd, byte[] cmdPara)
        {
            //是否注册了本机
            if (this.guestRegistry.Contains(guest) == false) return;

            switch ((SOLTADEX.Passive.Cmd)cmd)
            {
                case SOLTADEX.Passive.Cmd.DetectVideoCaptureSize:
                    {
                        // The payload is a single Int32 size value, which is matched to a
                        // supported camera size. ChangeVideoSize then matches it again from width
                        // plus height.
                        int capSize = BitConverter.ToInt32(cmdPara, 0);
                        //转换
                        Size capSizeWithRatio = SOLTADEX.Linux.Camera.MatchCameraVideoSize2(this.cameraIndex, capSize);
                        this.ChangeVideoSize2(capSizeWithRatio);

                        break;
                    }
                case SOLTADEX.Passive.Cmd.Ratio:
                    {
                        // The Ratio command's Int32 payload is applied directly as the encode
                        // quality.
                        int ratio_percent = BitConverter.ToInt32(cmdPara, 0);
                        this.SetQuality(ratio_percent);

                        break;
                    }
                case SOLTADEX.Passive.Cmd.CameraZoom:
                    {
                        bool zoomed = BitConverter.ToBoolean(cmdPara, 0);
                        if (this.OutputStateChanged != null)
                        {
                            this.OutputStateChanged(guest, zoomed);
                        }
                        break;
                    }

                case SOLTADEX.Passive.Cmd.OutputVideo:
                    {
                        bool output = BitConverter.ToBoolean(cmdPara, 0);
                        this.SetCameraOpen(output);
                        break;
                    }
                default:
                    break;
            }
        }
        public byte[] ReceiveData(string guest, int cmd, byte[] cmdPara)
        {
            byte[] backData = null;

            // Only ConnectCmd yields data. Every other command returns null.
            if ((SOLTADEX.Passive.Cmd)cmd == SOLTADEX.Passive.Cmd.ConnectCmd)
            {
                backData = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Passive.Video.CameraInfoContract>(new SOLTADEX.Passive.Video.CameraInfoContract(this.capturer.VideoSizeRevised, this.outputVideo));

            }

            return backData;
        }
        /// <summary>
        /// All viewers, the owner included, are dropped at once. No removal notices are sent for
        /// them.
        /// </summary>
        public void Close()
        {
            this.guestRegistry.Clear();
            this.capturer.StopVideo();
        }
        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            this.capturer.StopVideo();
            this.capturer.Dispose();
            this.encoder.Dispose();
        }

        #endregion

        #region IVideoMaker Members

        public void ReapplyQuality()
        {
            this.SetQuality(this.requestedFrameRate);
        }

        public ConnectResponseContract CreateConnectResponse()
        {
            return new ConnectResponseContract() { Result = SOLTADEX.Passive.ConnectResult.Succeed, VideoSize = this.capturer.VideoSizeRevised, Output = this.outputVideo, MachineType = SOLTADEX.Passive.Video.MachineType.DotNET };
        }

        #endregion
   

        public event ESBasic.CbGeneric<int, int> FrameSizeChanged = null;
        public void AddQualityChanged(ESBasic.CbGeneric<int, int> handler) { this.FrameSizeChanged += handler; }
        public void AddGuestStateChanged(ESBasic.CbGeneric<string, bool> handler) { this.OutputStateChanged += handler; }
        public void AddVideoSizeChanged(ESBasic.CbGeneric<Size> handler) { this.VideoSizeChanged += handler; }

        void CreateEncoder(Size videoSize)
        {
            int quality = this.encoder == null ? this.requestedFrameRate : this.encoder.QuantCoef;
            this.encoder = this.codecFactory.CreateVideoEncoder(videoSize);
            this.encoder.QuantCoef = quality;
            this.encoder.FrameEncoded += (result) => this.OnImageEncoded(result.Data.ToArray(), result.IsIFrame);
        }

        /// <summary>
        /// Raw frames closer than 80% of the frame interval are skipped, and so is a frame coming
        /// while the one before is still being encoded and sent; the captured and discarded counts
        /// are reported every 10 seconds (FrameSizeChanged).
        /// </summary>
        void OnVideoCaptured(byte[] frame, bool isKeyFrame)
        {
            if ((DateTime.Now - this.statStartTime).TotalSeconds >= 10)
            {
                this.RaiseFrameSizeChanged(this.capturedCount, this.discardedCount);
                this.statStartTime = DateTime.Now;
                this.capturedCount = 0;
                this.discardedCount = 0;
            }
            if (this.capturer.IsEncodedVideoData)
            {
                this.OnImageEncoded(frame, isKeyFrame);
                return;
            }
            double sinceLast = (DateTime.Now - this.lastFrameTime).TotalMilliseconds;
            if (sinceLast > 0 && sinceLast <= this.frameInterval * 0.8)
            {
                return;
            }
            this.lastFrameTime = DateTime.Now;
            this.capturedCount++;
            if (this.busy)
            {
                this.discardedCount++;
                return;
            }
            this.busy = true;
            try
            {
                this.OnOriginImageCaptured(frame);
                if (!this.encodingEnabled)
                {
                    return;
                }
                bool keyFrame = this.keyFrameRequested;
                this.keyFrameRequested = false;
                bool iFrame;
                byte frameNumber;
                DataBuffer encoded = this.encoder.Encode(frame, keyFrame, out iFrame, out frameNumber);
                if (encoded != null)
                {
                    this.OnImageEncoded(encoded.ToArray(), iFrame);
                }
            }
            finally
            {
                this.busy = false;
            }
        }

        int GetRemoteGuestCount()
        {
            return this.guestRegistry.Count - (this.guestRegistry.Contains(this.ownerID) ? 1 : 0);
        }

        string GetFirstRemoteGuest()
        {
            return this.guestRegistry.GetAll().Find(guest => guest != this.ownerID);
        }
        void RaiseFrameSizeChanged(int mostRecentFPS, int captureFPS)
        {
            if (this.FrameSizeChanged != null)
            {
                this.FrameSizeChanged(mostRecentFPS, captureFPS);
            }
        }

        public void SendQualityLevel(int frameRate)
        {
            this.messenger.SendNotify(this.hardwareID, this.MultimediaDeviceType, FrameRateNotify, BitConverter.GetBytes(frameRate), this.guestRegistry.Contains(this.ownerID));
        }

        /// <summary>
        /// 上报设备状态
        /// </summary>
        public void SendCameraInfo()
        {
            SOLTADEX.Passive.Video.CameraInfoContract info = new SOLTADEX.Passive.Video.CameraInfoContract(this.capturer.VideoSizeRevised, this.outputVideo); ;
            //发送
            this.messenger.SendNotify(this.hardwareID, MultimediaDeviceType, CameraInfoNotify, ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Passive.Video.CameraInfoContract>(info), this.guestRegistry.Contains(this.ownerID));

        }

        public event ESBasic.CbGeneric<Size> VideoSizeChanged = null;
        void OnVideoSizeChanged(Size videoSizeRevised)
        {
            this.encoder.Dispose();
            this.CreateEncoder(videoSizeRevised);
            if (this.VideoSizeChanged != null)
            {
                this.VideoSizeChanged(videoSizeRevised);
            }

            var info = new SOLTADEX.Passive.Video.CameraInfoContract(videoSizeRevised, this.outputVideo);

            //发送
            this.messenger.SendNotify(this.hardwareID, MultimediaDeviceType, CameraInfoNotify, ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Passive.Video.CameraInfoContract>(info), this.guestRegistry.Contains(this.ownerID));
        }

        /// <summary>
        /// Raw images go only to the owner, and only when raw images are enabled for the owner.
        /// Package index and frame rate are sent as 0 here.
        /// </summary>
        void OnOriginImageCaptured(byte[] processedImg)
        {
            if (this.guestRegistry.Contains(this.ownerID) && SOLTADEX.Passive.AdvancedOptions.GetInstance().UseOriginImage4Myself)
            {
                //内存直通
                byte[] data = processedImg;
                this.messenger.SendVideoFrame(this.MultimediaDeviceType, this.ownerID, 0, 0, data);
            }
        }
        public event ESBasic.CbGeneric<string, bool> OutputStateChanged = null;

        void OnCaptureError(Exception error)
        {
            if (this.DeviceErrorOccurred != null)
            {
                this.DeviceErrorOccurred(this.MultimediaDeviceType, this.cameraIndex, error.Message);
            }
            this.logger.Log(error, SOLTADEX.SOLTADEXDefaultStringResource.Loggers_Error, ESBasic.Loggers.ErrorLevel.Standard);
        }

        short packageIndex = 0;
        /// <summary>
        /// Frames are dropped when nothing was encoded or no viewer is registered. When only the
        /// owner watches and the owner is fed raw images, encoded frames go nowhere.
        /// </summary>
        void OnImageEncoded(byte[] processedImg, bool isKeyFrame)
        {
            if (processedImg == null || this.guestRegistry.Count == 0)
            {
                return;
            }

            if (this.GetRemoteGuestCount() == 0 && SOLTADEX.Passive.AdvancedOptions.GetInstance().UseOriginImage4Myself)
            {
                return;
            }

            // The package index restarts at 0 on every key frame and counts up on each delta frame
            // after it. As a short it wraps to negative after 32767 deltas without a key frame.
            if (isKeyFrame)
            {
                this.packageIndex = 0;
            }
            else
            {
                this.packageIndex++;
            }

            byte[] data = processedImg;
            // The owner gets the encoded frame only when raw images are not used for the owner.
            // Otherwise the owner already received it in OnOriginImageCaptured.
            if (this.guestRegistry.Contains(this.ownerID) && !SOLTADEX.Passive.AdvancedOptions.GetInstance().UseOriginImage4Myself)
            {
                //内存直通
                this.messenger.SendVideoFrame(this.MultimediaDeviceType, this.ownerID, this.packageIndex, (byte)this.encoder.QuantCoef, data);
            }

            // As the microphone: frames are still encoded while the output is off, and no guest
            // is sent one.
            if (this.GetRemoteGuestCount() == 0 || !this.outputVideo)
            {
                return;
            }

            // A single remote viewer is sent the frame directly, and several remote viewers get a
            // broadcast. The direct send also waits for hasRemoteGuests, which is refreshed only
            // in ActivateCapture and StopCapture. So a viewer just registered gets no frames until
            // the delayed activation has run.
            if (this.GetRemoteGuestCount() == 1)
            {
                if (this.hasRemoteGuests)
                {
                    string guest = this.GetFirstRemoteGuest();
                    this.messenger.SendVideoFrame(this.MultimediaDeviceType, guest, this.packageIndex, (byte)this.encoder.QuantCoef, data);
                }
                return;
            }

            //发送
            this.messenger.BroadcastVideoFrame(this.MultimediaDeviceType, this.hardwareID, this.packageIndex, (byte)this.encoder.QuantCoef, data);
        }

        /// <summary>
        /// 判断是否摄像头被使用了, True 表示使用了， False 表示没有
        /// </summary>
        /// <returns></returns>
        public bool IsAvailable()
        {
            // Any own viewer, running capture, an earlier state check or a custom capturer factory
            // rules out the check, and false is returned.
            if (this.guestRegistry.Count != 0 ||
                this.capturer.IsVideoCapturing ||
                this.cameraStateChecked)
            {
                return false;
            }

            if (this.capturerFactory != null)
            {
                return false;
            }

            lock (this.captureLocker)
            {
                // This is checked again under the lock, because a viewer may have registered since
                // the first unlocked check.
                if (this.guestRegistry.Count != 0)
                {
                    return false;
                }

                SOLTADEX.Passive.DeviceState state = this.codecFactory.GetCameraState(this.cameraIndex);

                // Unless every call must check, a camera found not in use is remembered. From then
                // on the method returns false without querying the device again.
                if (!SOLTADEX.Passive.AdvancedOptions.GetInstance().CheckCameraStateEveryTime &&
                    state != SOLTADEX.Passive.DeviceState.InUsing)
                {
                    this.cameraStateChecked = true;
                }

                return state == SOLTADEX.Passive.DeviceState.InUsing;
            }
        }

        bool cameraStateChecked;
        Object captureLocker = new Object();
        string hardwareID = null;

        public void ChangeVideoSize2(Size capSizeWithRatio)
        {
            // Size changes are ignored entirely when the camera does not support resizing.
            if (!this.sizeSupported)
            {
                return;
            }

            capSizeWithRatio = SOLTADEX.Linux.Camera.MatchCameraVideoSize2(this.cameraIndex, capSizeWithRatio.Width + capSizeWithRatio.Height);
            // This throws NotSupportedException for a size the camera rejects, so the device size
            // is left unchanged.
            this.CheckVideoSize(this.cameraIndex, capSizeWithRatio);
            this.capturer.ChangeVideoSize(capSizeWithRatio);
        }

        int CheckVideoSize(int machineID, Size capSizeWithRatio)
        {
            // With a custom capturer factory, the camera support check is skipped.
            if (this.capturerFactory != null)
            {
                return 20;
            }

            int caps = 0;
            if (this.sizeSupported && !SOLTADEX.Linux.Camera.Support(machineID, capSizeWithRatio, out caps))
            {
                string msg = string.Format(SOLTADEX.SOLTADEXDefaultStringResource.Info_UnsupportedVideoSize, machineID, capSizeWithRatio.Width, capSizeWithRatio.Height);
                throw new NotSupportedException(msg);
            }
            return caps;
        }

        /// <summary>
        /// The hardware ID is derived from the owner and the device type. It must be set before any
        /// notify or guest notice, since those all carry it. The manager, and the guests of a camera
        /// switched from, then learn the size this camera gives.
        /// </summary>
        public void RegisterSession()
        {
            this.hardwareID = DeviceKeys.DeviceKeyHelper.BuildDeviceKey(this.ownerID, MultimediaDeviceType);
            this.messenger.GetBroadcaster().JoinGroup(this.hardwareID);
            this.VideoSizeChanged?.Invoke(this.capturer.VideoSizeRevised);
            this.SendCameraInfo();
        }
    }
}
