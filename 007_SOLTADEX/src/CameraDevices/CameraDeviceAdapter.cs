using SOLTADEX.Linux;
using SOLTADEX.Passive.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;
using SOLTADEX.Passive.Video;
using SOLTADEX.Contracts;
using System.Threading.Tasks;
using ObjectSerialization;

namespace CameraDevices
{
    /// <summary>
    /// 摄像头设备
    /// </summary>
    class CameraDeviceAdapter : DeviceContracts.IVideoMaker, IDisposable
    {
        #region Protected Variables
        private volatile bool hasRemoteGuests = false;
        private int reservedValue = 0;
        private byte[] reservedBuffer = null;
        private string ownerID = null;
        private GuestManagement.GuestRegistry guestRegistry = null;
        private DeviceMessaging.DeviceMessenger messenger = null;
        private VideoCapturing.VideoCapturer capturer = null;
        private ESBasic.Loggers.IAgileLogger logger = null;
        private int cameraIndex = 0;
        private int requestedFrameRate;

        private IVideoCapturerFactory capturerFactory = null;
        private IVideoCodecFactory codecFactory = null;
        private object reservedLocker = null;

        private const int CameraInfoNotify = 0;
        private const int OutputVideoNotify = 1;
        private const int FrameRateNotify = 2;
        #endregion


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
        public bool OutputVideo
        {
            get { return this.outputVideo; }
            set
            {
                // Setting the same value again sends no notification.
                if (value == this.outputVideo) return;

                this.outputVideo = value;
                // With no viewer there is nobody to notify. The new state is still kept and is
                // reported later through GetCameraInfo and CreateConnectResponse.
                if (this.guestRegistry.GetTotalCount() == 0) return;

                this.messenger.SendNotify(this.hardwareID, this.MultimediaDeviceType, OutputVideoNotify, BitConverter.GetBytes(this.outputVideo), this.guestRegistry.ContainsOwner());
            }
        }

        private bool sizeSupported;
        public bool IsSizeSupported()
        {
            return sizeSupported;
        }
        public int GetCaptureFrameRate()
        {
            return this.capturer.GetFrameRate();
        }
        public void SetCaptureFrameRate(int outputFPS)
        {
            this.capturer.SetFrameRate(outputFPS);
        }

        public void SetRequestedFrameRate(int frameRate)
        {
            this.requestedFrameRate = frameRate;
        }

        public List<string> GetGuests()
        {
            return this.guestRegistry.GetGuests();
        }
        public bool IsStreaming()
        {
            return this.guestRegistry.ContainsOwner();
        }

        /// <summary>
        /// Encoding is needed when any remote viewer watches or the owner wants encoded images.
        /// Registration and the encoding switch happen under captureLocker, so IsCameraAvailable
        /// never sees a half-registered viewer. Starting the capture itself runs on a worker task.
        /// </summary>
        public void StartCapture(string guest)
        {
            lock (captureLocker)
            {
                this.guestRegistry.Register(guest);
                this.capturer.EnableEncoding(this.guestRegistry.GetRemoteGuestCount() > 0 || !SOLTADEX.Passive.AdvancedOptions.Instance().UseOriginImage4Myself);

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
            bool flag = guest != this.ownerID;
            if (flag)
            {
                this.messenger.GetDeviceCenter().NotifyGuestAdded(this.hardwareID, guest);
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
                    this.hasRemoteGuests = this.guestRegistry.GetRemoteGuestCount() > 0;
                    // The requested frame rate and the settings are applied only on a cold start
                    // with at least one viewer. If capture is already running, StartCapture is
                    // simply called again.
                    if (!this.capturer.IsCapturing && this.guestRegistry.GetTotalCount() > 0)
                    {
                        this.capturer.SetFrameRate(this.requestedFrameRate);
                        this.capturer.StartCapture();
                        this.capturer.ApplySettings();
                    }
                    else
                    {
                        this.capturer.StartCapture();
                    }
                }
                catch (Exception error)
                {
                    this.logger.Log(error, SOLTADEX.SOLTADEXDefaultStringResource.Loggers_Error, ESBasic.Loggers.ErrorLevel.Standard);
                }
            }
           
        }

        public bool IsCameraNamed(string guest)
        {
            return this.guestRegistry.Contains(guest);
        }

        /// <summary>
        /// Unlike StartCapture this runs without captureLocker. The encoding switch is recomputed
        /// from the remaining viewers, and the stream is closed once the last viewer, owner
        /// included, has left.
        /// </summary>
        public void StopCapture(string guest)
        {
            this.guestRegistry.Unregister(guest);

            this.capturer.EnableEncoding(this.guestRegistry.GetRemoteGuestCount() > 0 || !SOLTADEX.Passive.AdvancedOptions.Instance().UseOriginImage4Myself);

            if (guest != this.ownerID)
            {
                this.messenger.GetDeviceCenter().NotifyGuestRemoved(this.hardwareID, guest);
            }

            if (this.guestRegistry.GetTotalCount() == 0)
            {
                //关闭旧的Stream
                this.capturer.CloseStream();
            }

            this.hasRemoteGuests = this.guestRegistry.GetRemoteGuestCount() > 0;
        }

        public void HandleCommand(string guest, int cmd, byte[] cmdPara)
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
                        this.ChangeVideoSize(capSizeWithRatio);

                        break;
                    }
                case SOLTADEX.Passive.Cmd.Ratio:
                    {
                        // The Ratio command's Int32 payload is applied directly as the capture
                        // frame rate.
                        int ratio_percent = BitConverter.ToInt32(cmdPara, 0);
                        this.SetCaptureFrameRate(ratio_percent);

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
                        this.OutputVideo = output;
                        break;
                    }
                default:
                    break;
            }
        }
        public byte[] GetCameraInfo(string guest, int cmd, byte[] cmdPara)
        {
            byte[] backData = null;

            // Only ConnectCmd yields data. Every other command returns null.
            if ((SOLTADEX.Passive.Cmd)cmd == SOLTADEX.Passive.Cmd.ConnectCmd)
            {
                backData = PropertySerializer.GetDefaultInstance().Serialize<SOLTADEX.Passive.Video.CameraInfoContract>(new SOLTADEX.Passive.Video.CameraInfoContract(this.capturer.VideoSizeRevised, this.outputVideo));

            }

            return backData;
        }
        /// <summary>
        /// All viewers, the owner included, are dropped at once. No removal notices are sent for
        /// them.
        /// </summary>
        public void ResetSession()
        {
            this.guestRegistry.Clear();
            this.capturer.CloseStream();
        }
        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            this.capturer.Stop();
            this.capturer.Dispose();
        }

        #endregion

        #region IVideoMaker Members

        public void ReapplyFrameRate()
        {
            this.SetCaptureFrameRate(this.requestedFrameRate);
        }

        public ConnectResponseContract CreateConnectResponse()
        {
            return new ConnectResponseContract() { Result = SOLTADEX.Passive.ConnectResult.Succeed, VideoSize = this.capturer.VideoSizeRevised, Output = this.outputVideo, MachineType = SOLTADEX.Passive.Video.MachineType.DotNET };
        }

        #endregion
   

        public event ESBasic.CbGeneric<int, int> FrameSizeChanged = null;
        void RaiseFrameSizeChanged(int mostRecentFPS, int captureFPS)
        {
            if (this.FrameSizeChanged != null)
            {
                this.FrameSizeChanged(mostRecentFPS, captureFPS);
            }
        }

        public void SendFrameRate(int frameRate)
        {
            this.messenger.SendNotify(this.hardwareID, this.MultimediaDeviceType, FrameRateNotify, BitConverter.GetBytes(frameRate), this.guestRegistry.ContainsOwner());
        }

        /// <summary>
        /// 上报设备状态
        /// </summary>
        public void SendCameraInfo()
        {
            SOLTADEX.Passive.Video.CameraInfoContract info = new SOLTADEX.Passive.Video.CameraInfoContract(this.capturer.VideoSizeRevised, this.outputVideo); ;
            //发送
            this.messenger.SendNotify(this.hardwareID, MultimediaDeviceType, CameraInfoNotify, PropertySerializer.GetDefaultInstance().Serialize<SOLTADEX.Passive.Video.CameraInfoContract>(info), this.guestRegistry.ContainsOwner());

        }

        public event ESBasic.CbGeneric<Size> VideoSizeChanged = null;
        void OnVideoSizeChanged(VideoCapturing.VideoCapturer comingImg, Size videoSizeRevised)
        {
            if (this.VideoSizeChanged != null)
            {
                this.VideoSizeChanged(videoSizeRevised);
            }

            var info = new SOLTADEX.Passive.Video.CameraInfoContract(videoSizeRevised, this.outputVideo);

            //发送
            this.messenger.SendNotify(this.hardwareID, MultimediaDeviceType, CameraInfoNotify, PropertySerializer.GetDefaultInstance().Serialize<SOLTADEX.Passive.Video.CameraInfoContract>(info), this.guestRegistry.ContainsOwner());
        }

        /// <summary>
        /// Raw images go only to the owner, and only when raw images are enabled for the owner.
        /// Package index and frame rate are sent as 0 here.
        /// </summary>
        void OnOriginImageCaptured(VideoCapturing.VideoCapturer comingImg, byte[] processedImg)
        {
            if (this.guestRegistry.ContainsOwner() && SOLTADEX.Passive.AdvancedOptions.Instance().UseOriginImage4Myself)
            {
                //内存直通
                byte[] data = processedImg;
                this.messenger.SendImageToGuest(this.MultimediaDeviceType, this.ownerID, 0, 0, data);
            }
        }
        public event ESBasic.CbGeneric<string, bool> OutputStateChanged = null;

        void OnCaptureError(VideoCapturing.VideoCapturer comingImg, Exception error)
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
        void OnImageEncoded(VideoCapturing.VideoCapturer comingImg, byte[] processedImg, bool isKeyFrame)
        {
            if (processedImg == null || this.guestRegistry.GetTotalCount() == 0)
            {
                return;
            }

            if (this.guestRegistry.GetRemoteGuestCount() == 0 && SOLTADEX.Passive.AdvancedOptions.Instance().UseOriginImage4Myself)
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
            if (this.guestRegistry.ContainsOwner() && !SOLTADEX.Passive.AdvancedOptions.Instance().UseOriginImage4Myself)
            {
                //内存直通
                this.messenger.SendImageToGuest(this.MultimediaDeviceType, this.ownerID, this.packageIndex, (byte)this.capturer.GetFrameRate(), data);
            }

            if (this.guestRegistry.GetRemoteGuestCount() == 0)
            {
                return;
            }

            // A single remote viewer is sent the frame directly, and several remote viewers get a
            // broadcast. The direct send also waits for hasRemoteGuests, which is refreshed only
            // in ActivateCapture and StopCapture. So a viewer just registered gets no frames until
            // the delayed activation has run.
            if (this.guestRegistry.GetRemoteGuestCount() == 1)
            {
                if (this.hasRemoteGuests)
                {
                    string guest = this.guestRegistry.GetFirstRemoteGuest();
                    this.messenger.SendImageToGuest(this.MultimediaDeviceType, guest, this.packageIndex, (byte)this.capturer.GetFrameRate(), data);
                }
                return;
            }

            //发送
            this.messenger.BroadcastImage(this.MultimediaDeviceType, this.hardwareID, this.packageIndex, (byte)this.capturer.GetFrameRate(), data);
        }

        /// <summary>
        /// 判断是否摄像头被使用了, True 表示使用了， False 表示没有
        /// </summary>
        /// <returns></returns>
        public bool IsCameraAvailable()
        {
            // Any own viewer, running capture, an earlier state check or a custom capturer factory
            // rules out the check, and false is returned.
            if (this.guestRegistry.GetTotalCount() != 0 ||
                this.capturer.IsCapturing ||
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
                if (this.guestRegistry.GetTotalCount() != 0)
                {
                    return false;
                }

                SOLTADEX.Passive.DeviceState state = SOLTADEX.Linux.Camera.GetCameraState(this.cameraIndex);

                // Unless every call must check, a camera found not in use is remembered. From then
                // on the method returns false without querying the device again.
                if (!SOLTADEX.Passive.AdvancedOptions.Instance().CheckCameraStateEveryTime &&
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

        public void ChangeVideoSize(Size capSizeWithRatio)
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
            this.capturer.GetCaptureDevice().ChangeVideoSize(capSizeWithRatio);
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
        /// notify or guest notice, since those all carry it.
        /// </summary>
        public void RefreshHardwareID()
        {
            this.hardwareID = DeviceIdentity.HardwareIdProvider.GetHardwareID(this.ownerID, MultimediaDeviceType);
            this.messenger.GetDeviceCenter().RegisterDevice(this.hardwareID);
            this.messenger.GetDeviceCenter().PublishDevice(this.hardwareID);
        }
    }
}
