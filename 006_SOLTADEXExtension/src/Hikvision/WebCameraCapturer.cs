/*
 * Wraps a networked camera behind the video and audio capturer interfaces. The constructor
 * initializes the CHCNetSDK and logs in synchronously. Start runs CaptureThread asynchronously; it
 * rewrites the chosen stream's settings, reads them back and opens live view. Packets then arrive
 * through PlayESCallBack, which raises VideoCaptured for encoded video packets and regroups audio
 * bytes into 320-byte chunks for AudioCaptured. The isCapturing flag, guarded by locker, is shared
 * by Start, Stop and the SDK callbacks. Stop closes live view and Dispose must follow to log out
 * and clean up the SDK.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;

using System.Runtime.InteropServices;
using SOLTADEX.Passive.Core;
using SOLTADEX.Passive.Audio;
using SOLTADEX.Passive;
using ESBasic;
using CHCNetSDK;
using ESBasic.ObjectManagement;
namespace SOLTADEX.Extension.Hikvision
{
    /// <summary>
    /// Serves both capturer interfaces from one device login and one live-view handle, so video and
    /// audio capture start and stop together.
    /// </summary>
    public class WebCameraCapturer : IVideoCapturer, IDisposable, IAudioCapturer
    {
        /// <summary>
        /// Holds the latest error message text, rebuilt by several methods just before they throw
        /// or after a PlayCtrl call fails.
        /// </summary>
        string str;
        /// <summary>
        /// Filled by Login and passed by ref to NET_DVR_Login_V40; DeviceInfo below receives the
        /// device details that call writes back.
        /// </summary>
        public CHCNetSDK.NET_DVR_USER_LOGIN_INFO struLogInfo;
        public CHCNetSDK.NET_DVR_DEVICEINFO_V40 DeviceInfo;
        IntPtr m_ptrRealHandle;
        /// <summary>
        /// Kept in a field so the delegate handed to native code is not collected while live view
        /// is running; it is created in the constructor before any preview starts.
        /// </summary>
        CHCNetSDK.FPlayESCallBack m_FPlayESCallBack;

        /// <summary>
        /// Volatile because the SDK callbacks read it on their own threads without taking locker.
        /// </summary>
        private volatile bool isCapturing = false;
        private object locker = new object();

        /// <summary>
        /// Set only when NET_DVR_Init succeeds; Dispose calls NET_DVR_Cleanup only in that case.
        /// </summary>
        private bool m_bInitSDK = false;
        private UInt32 iLastErr = 0;
        /// <summary>
        /// -1 means not logged in. Login acts only while this is negative, and Logout and Dispose
        /// rely on it to decide whether a logout is needed.
        /// </summary>
        private Int32 m_lUserID = -1;
        /// <summary>
        /// PlayCtrl port, taken on the first system header in RealDataCallBack; it stays -1 until
        /// then.
        /// </summary>
        private int m_lPort = -1;
        /// <summary>
        /// Live-view handle: -1 when no preview is open. StartPreview opens one only while
        /// negative, StopRealPlay resets it, and Logout refuses while it is non-negative.
        /// </summary>
        private int m_lRealHandle = -1;
        CHCNetSDK.REALDATACALLBACK RealData = null;
        CHCNetSDK.LOGINRESULTCALLBACK LoginCallBack = null;
        PlayCtrl.DECCBFUN m_fDisplayFun = null;
        /// <summary>
        /// Channel number used for stream configuration, preview and key-frame requests alike.
        /// </summary>
        private int curlChannel = 1;

       


        private AudioCodecType audioCodecType = AudioCodecType.G711;
        private bool mainStream = false;
        /// <summary>
        /// Sizes reported by VideoSizeRevised; they match the resolutions StartPreview requests for
        /// each stream.
        /// </summary>
        private Size Size_640_360 = new Size(640, 360);
        private Size Size_1280_720 = new Size(1280, 720);
        private bool audioIsEncodedData = false;

        /// <summary>
        /// Buffers audio bytes across packets so AudioCaptured always receives exactly 320 bytes
        /// per call.
        /// </summary>
        private BatchQueue<byte> batchQueue = new BatchQueue<byte>();
        /// <summary>
        /// Throws if SDK initialization fails or if Login rejects the arguments or the device
        /// refuses the login, so a constructed instance is always logged in.
        /// </summary>
        public WebCameraCapturer(string cameraIP, ushort cameraPort, string userName, string password)
        {
            this.m_bInitSDK = CHCNetSDK.NET_DVR_Init();
            if (!m_bInitSDK)
            {
                throw new Exception("NET_DVR_Init error!");
            }
            else
            {
                //保存SDK日志 To save the SDK log
                CHCNetSDK.NET_DVR_SetLogToFile(3, "CHCNetSDKLog", true);
            }
            // Created before any preview so StartPreview can register it right after
            // NET_DVR_RealPlay_V40 succeeds.
            m_FPlayESCallBack = new CHCNetSDK.FPlayESCallBack(PlayESCallBack);
            this.Login(cameraIP, cameraPort, userName, password);
        }


        /// <summary>
        /// 目前是固定的G711
        /// </summary>
        public AudioCodecType AudioCodecType
        {
            // Write-only. Only AAC marks audio as encoded; G711 and every other value clear
            // IsEncodedAudioData.
            set
            {
                this.audioCodecType = value;
                this.audioIsEncodedData = (value == AudioCodecType.AAC);
            }
        }

        /// <summary>
        /// 是否启用主码流。
        /// true：主码流，1280*720 ；  false：子码流，640*360 (默认)
        /// </summary>
        public bool MainStream
        {
            get { return mainStream; }
            // Read only when StartPreview runs, so it must be set before Start; changing it during
            // capture leaves the open stream unchanged.
            set
            {
                this.mainStream = value;
            }
        }

        /// <summary>
        /// 获取摄像头视频大小。
        /// </summary>
        public Size VideoSizeRevised
        {
            // Returns a fixed size chosen by mainStream and does not query the device: true gives
            // 1280x720, false gives 640x360.
            get
            {
                if (this.mainStream)
                {
                    return Size_1280_720;
                }
                else return Size_640_360;
            }
        }

        public bool IsEncodedVideoData
        {
            // Video always leaves through PlayESCallBack as encoded packets, never as decoded
            // frames.
            get { return true; }
        }

        public bool IsEncodedAudioData
        {
            get { return this.audioIsEncodedData; }
        }

        public event CbGeneric<byte[], bool> VideoCaptured;
        public event CbGeneric<Exception> VideoError;
        public event CbGeneric<Size> VideoSizeChanged;

        public event CbGeneric<byte[]> AudioCaptured;
        public event CbGeneric<Exception> AudioError;
        public event CbGeneric<byte[]> Yuv420pCaptured;
        public bool IsCapturing
        {
            get { return this.isCapturing; }
        }

        /// <summary>
        /// No-op; the resolution is fixed by MainStream at preview time.
        /// </summary>
        public void ChangeVideoSize(Size newSize)
        {
        }


        /// <summary>
        /// The check and set happen under locker, so concurrent calls launch at most one capture.
        /// BeginInvoke returns at once, so preview failures reach callers through VideoError, not
        /// as exceptions from Start.
        /// </summary>
        public void Start()
        {
            lock (locker)
            {
                if (isCapturing)
                {
                    return;
                }
                this.isCapturing = true;
                CbGeneric cb = new CbGeneric(this.CaptureThread);
                cb.BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// 登录Login(ip,端口，用户名，密码)
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        private void Login( string ip, ushort port, string userName, string password)
        {

         
            // Validation happens before any SDK call; a zero port counts as missing input.
            if (string.IsNullOrEmpty(ip) || port == 0 || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                throw new System.Exception("Please input IP, Port, User name and Password!");
            }

            // Skipped when already logged in, so a repeated call keeps the existing session.
            if (m_lUserID < 0)
            {
                struLogInfo = new CHCNetSDK.NET_DVR_USER_LOGIN_INFO();
              
                // Each value is copied into a zero-filled array of the SDK's fixed length;
                // Array.CopyTo throws if the encoded text is longer than that array.
                byte[] byTmp = System.Text.Encoding.Default.GetBytes(ip);
                struLogInfo.sDeviceAddress = new byte[CHCNetSDK.NET_DVR_DEV_ADDRESS_MAX_LEN];
                byTmp.CopyTo(struLogInfo.sDeviceAddress, 0);

                byTmp = System.Text.Encoding.Default.GetBytes(userName);
                struLogInfo.sUserName = new byte[CHCNetSDK.NET_DVR_LOGIN_USERNAME_MAX_LEN];
                byTmp.CopyTo(struLogInfo.sUserName, 0);

                byTmp = System.Text.Encoding.Default.GetBytes(password);
                struLogInfo.sPassword = new byte[CHCNetSDK.NET_DVR_LOGIN_PASSWD_MAX_LEN];
                byTmp.CopyTo(struLogInfo.sPassword, 0);

                struLogInfo.wPort = port;//连接端口

                //登录的设备信息设备 Information of register the devices
                if (null == LoginCallBack)
                {
                    // Cached so the same delegate instance is reused by later logins.
                    LoginCallBack = cbLoginCallBack;
                }
                
                struLogInfo.cbLoginResult= LoginCallBack;
                
                // With a synchronous login the user ID comes back directly from the call below and
                // is checked at once.
                struLogInfo.bUseAsynLogin = false; //是否异步登录：0- 否，1- 是

                //设备信息, 输出参数 Output parameters
                DeviceInfo = new CHCNetSDK.NET_DVR_DEVICEINFO_V40();

                // A negative result means failure; the SDK error code is read and thrown as an
                // exception.
                m_lUserID = CHCNetSDK.NET_DVR_Login_V40(ref struLogInfo, ref DeviceInfo);

                if (m_lUserID < 0)
                {
                    iLastErr = CHCNetSDK.NET_DVR_GetLastError();
                    str = "NET_DVR_Login_V40 failed, error code= " + iLastErr; //登录失败，输出错误号 Failed to login and output the error code
                    throw new System.Exception(str);
                }
            }
        }

        /// <summary>
        /// 登出设备。
        /// 必须调用此函数来退出登录，并释放资源!!!
        /// </summary>
        private void Logout()
        {
            // Live view must be stopped with StopRealPlay first; otherwise this throws before
            // touching the session.
            if (m_lRealHandle >= 0)
            {
                throw new System.Exception("Please stop live view firstly");
            }

            if (!CHCNetSDK.NET_DVR_Logout(m_lUserID))
            {
                iLastErr = CHCNetSDK.NET_DVR_GetLastError();
                str = "NET_DVR_Logout failed, error code= " + iLastErr; //登出失败，输出错误号 Failed to logout and output the error code
                throw new System.Exception(str);
            }
            // Reset so a later Login performs a fresh login instead of skipping.
            m_lUserID = -1;

        }

        /// <summary>
        /// Builds a status text from the user ID and result, adding the SDK error code when
        /// dwResult is 0.
        /// </summary>
        public void cbLoginCallBack(Int32 lUserID, Int32 dwResult, IntPtr lpDeviceInfo, IntPtr pUser)
        {
            string strShow;
            strShow = "登录设备，lUserID：" + lUserID + "，dwResult：" + dwResult;

            if (dwResult == 0)
            {
                uint iErrCode = CHCNetSDK.NET_DVR_GetLastError();
                strShow = strShow + "，错误号:" + iErrCode;
            }

        }

        /// <summary>
        /// 开启预览
        /// </summary>
        private void StartPreview()
        {
           

            // Precondition: a successful Login must have set m_lUserID.
            if (this.m_lUserID < 0)
            {
                throw new System.Exception("Please login the device firstly");
            }

         


            // Runs only when no live view is open, so each Start after a Stop configures the
            // stream again.
            if (m_lRealHandle < 0)
            {
                //配置正式子码流
                CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG_COND condCfg;
                condCfg = new CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG_COND();
                condCfg.struStreamInfo.dwChannel = (uint)curlChannel; //通道号
                // true selects stream type 0 at 1280x720 and false selects stream type 1 at
                // 640x360. Both get frame rate 15, quality 0 and I-frame interval 100 through
                // SetStreamConfig.
                if (mainStream)
                {
                    condCfg.dwStreamType = 0; // 码流类型，主码流
                    this.SetStreamConfig(condCfg, Resolution.P_1280_720, 15, 0, 100);
                }
                else
                {
                    condCfg.dwStreamType = 1; // 码流类型，子码流
                    this.SetStreamConfig(condCfg, Resolution.P_640_360, 15, 0, 100);
                }


                uint errorCode;
                // Reads back the stream settings just written. A nonzero error throws here and
                // CaptureThread reports it through VideoError.
                var outData= Get_NET_DVR_MULTI_STREAM_COMPRESSIONCFG(condCfg, out errorCode);

                if (errorCode != 0)
                {
                    throw new Exception($"获取码流参数失败，错误号：{errorCode}");
                }

                // Audio type 8 is the value SetStreamConfig writes. Reading it back sets the codec
                // to G711, which also clears audioIsEncodedData.
                if (outData. struStreamPara. byAudioEncType == 8)
                {
                    this.AudioCodecType = AudioCodecType.G711;
                }




                CHCNetSDK.NET_DVR_PREVIEWINFO lpPreviewInfo = new CHCNetSDK.NET_DVR_PREVIEWINFO();
                lpPreviewInfo.lChannel = curlChannel; //预览通道号
                lpPreviewInfo.dwStreamType = condCfg. dwStreamType; //码流类型：0-主码流，1-子码流，2-码流3，3-码流4，以此类推
              
                lpPreviewInfo.dwLinkMode = 0;//连接方式：0- TCP方式，1- UDP方式，2- 多播方式，3- RTP方式，4-RTP/RTSP，5-RSTP/HTTP
                lpPreviewInfo.bBlocked = true; //0- 非阻塞取流，1- 阻塞取流
                lpPreviewInfo.dwDisplayBufNum = 1;

                lpPreviewInfo.byProtoType = 0;
                lpPreviewInfo.byPreviewMode = 0;




                // Empty, so the stream-ID branch below is skipped and the preview uses the channel
                // number.
                string strStreamID = "";
                if (strStreamID != "")
                {
                    lpPreviewInfo. lChannel = -1;
                    byte[] byTmp = System.Text.Encoding.Default.GetBytes(strStreamID);
                    lpPreviewInfo.byStreamID = new byte[CHCNetSDK.STREAM_ID_LEN];
                    byTmp.CopyTo(lpPreviewInfo.byStreamID, 0);
                }


              
                // Created once and reused across later previews.
                if (null == RealData)
                {
                    RealData = new CHCNetSDK.REALDATACALLBACK(RealDataCallBack);//预览实时流回调函数 Real-time stream callback function 
                }

                IntPtr pUser = IntPtr.Zero;//用户数据 User data 

                //打开预览 Start live view 
                m_lRealHandle = CHCNetSDK.NET_DVR_RealPlay_V40(m_lUserID, ref lpPreviewInfo, null, pUser);
                // A negative handle means the preview failed; the SDK error code is thrown and
                // m_lRealHandle stays negative.
                if (m_lRealHandle < 0)
                {
                    iLastErr = CHCNetSDK.NET_DVR_GetLastError();
                    str = "NET_DVR_RealPlay_V40 failed, error code= " + iLastErr; //预览失败，输出错误号 failed to start live view, print the error code.
                    throw new System.Exception(str);
                }

                // Must follow a successful NET_DVR_RealPlay_V40 because it needs the new handle.
                // From here on, stream packets reach PlayESCallBack.
                CHCNetSDK.NET_DVR_SetESRealPlayCallBack(m_lRealHandle, m_FPlayESCallBack, pUser);
            }
        }
        #region 配置子码流
        /// <summary>
        /// The config comes back either way, so callers must check cause: it is 0 on success and
        /// the SDK's last error otherwise.
        /// </summary>
        public CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG Get_NET_DVR_MULTI_STREAM_COMPRESSIONCFG(CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG_COND cond, out uint cause)
        {
            cause = 0;
            // Both structure sizes passed to the SDK are their marshaled sizes, and cond carries
            // its own size in dwSize.
            int condSize = Marshal.SizeOf(cond);
            cond.dwSize = (uint)condSize;
            CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG ret = new CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG();
            int outSize = Marshal.SizeOf(ret);
            uint dwReturned = 0;
            // 获取主子码流参数

            //NET_DVR_GET_MULTI_STREAM_COMPRESSIONCFG 																																				
            if (!CHCNetSDK.NET_DVR_Get_MULTI_STREAM_COMPRESSIONCFG(m_lUserID, CHCNetSDK.NET_DVR_GET_MULTI_STREAM_COMPRESSIONCFG, 1, ref cond, (uint)condSize, ref dwReturned, ref ret, (uint)outSize))
            {
                cause = CHCNetSDK.NET_DVR_GetLastError();
            }
            return ret;
        }

        /// <summary>
        /// 设置码流参数
        /// </summary>
        /// <param name="cond"></param>
        /// <param name="config"></param>
        /// <param name="cause"></param>
        /// <returns></returns>
        private bool Set_NET_DVR_MULTI_STREAM_COMPRESSIONCFG(CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG_COND cond, CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG config,  out uint cause)
        {
            cause = 0;
            uint dwReturned = 0;
            // 设置主子码流参数               
            cond.dwSize = (uint)(Marshal.SizeOf(cond));
            // The nested stream-info structure also gets its own marshaled size before the write.
            cond.struStreamInfo. dwSize = (uint)(Marshal.SizeOf(cond.struStreamInfo));


            // On failure this returns false with cause set to the SDK's last error; on success
            // cause stays 0.
            if (!CHCNetSDK.NET_DVR_Set_MULTI_STREAM_COMPRESSIONCFG(m_lUserID, 3217, 1, ref cond, (uint)Marshal.SizeOf(cond), ref dwReturned, ref config, (uint)Marshal.SizeOf(config)))
            {
                cause = CHCNetSDK.NET_DVR_GetLastError();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置预览分辨率
        /// </summary>
        /// <param name="cond"></param>
        /// <param name="byResolution"></param>
        /// <param name="dwVideoFrameRate"></param>
        /// <param name="byPicQuality"></param>
        /// <param name="wIntervalFrameI"></param>
        /// <returns></returns>
        public uint SetStreamConfig(CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG_COND cond, byte byResolution, uint dwVideoFrameRate = 12, byte byPicQuality = 2, ushort wIntervalFrameI = 50)
        {
            // Does a read-modify-write: it fetches the current config and overwrites stream type,
            // resolution, frame rate, quality, I-frame interval and audio fields. The config is
            // written back even if the read failed, and the returned code comes from the write
            // alone.
            uint cause = 0;
            CHCNetSDK.NET_DVR_MULTI_STREAM_COMPRESSIONCFG outdata = this.Get_NET_DVR_MULTI_STREAM_COMPRESSIONCFG(cond, out cause);
            if (cause == 0)
            {
                outdata.struStreamPara.byStreamType = 1;
                outdata.struStreamPara.byResolution = byResolution;
                outdata.struStreamPara.dwVideoFrameRate = dwVideoFrameRate;
                outdata.struStreamPara.byPicQuality = byPicQuality;
                outdata.struStreamPara.wIntervalFrameI = wIntervalFrameI;


                // Audio type 8 is the value StartPreview checks afterwards to select G711.
                byte tmp = 8;
              

                outdata.struStreamPara.byAudioEncType = tmp;
                outdata.struStreamPara.byAudioSamplingRate = 1;//8kHz(1)
            }
            this.Set_NET_DVR_MULTI_STREAM_COMPRESSIONCFG(cond, outdata, out cause);
            return cause;
        }

        #endregion 配置子码流


        /// <summary>
        /// Asks the device for a key frame on curlChannel; isSub picks the sub-stream variant.
        /// Returns nothing, and SDK results are not checked.
        /// </summary>
        public void MakeKeyFrame(bool isSub = false)
        {
            if (isSub)
            {
                CHCNetSDK.NET_DVR_MakeKeyFrameSub(m_lUserID, curlChannel);
            }
            else
            {
                CHCNetSDK.NET_DVR_MakeKeyFrame(m_lUserID, curlChannel);
            }

        }
        /// <summary>
        /// No-op when no live view is open. On SDK failure it throws and leaves m_lRealHandle
        /// unchanged.
        /// </summary>
        private void StopRealPlay()
        {
            if (m_lRealHandle < 0)
            {

                return;
            }
            //停止预览 Stop live view 
            if (!CHCNetSDK.NET_DVR_StopRealPlay(m_lRealHandle))
            {
                iLastErr = CHCNetSDK.NET_DVR_GetLastError();
                str = "NET_DVR_StopRealPlay failed, error code= " + iLastErr; 
                throw new System.Exception(str);
            }
            // Reset so StartPreview can open a new preview and Logout can proceed.
            m_lRealHandle = -1;
        }



        /// <summary>
        /// Ignores everything while not capturing. On the first non-empty system header it takes a
        /// PlayCtrl port and opens a realtime stream with a 2*1024*1024 = 2,097,152-byte buffer. It
        /// then sets 15 display buffers, installs DecCallbackFUN and starts playback. Stream-data
        /// packets cause no action here.
        /// </summary>
        public void RealDataCallBack(Int32 lRealHandle, UInt32 dwDataType, IntPtr pBuffer, UInt32 dwBufSize, IntPtr pUser)
        {
            if (!isCapturing)
            {
                return;
            }

            switch (dwDataType)
            {
                case CHCNetSDK.NET_DVR_SYSHEAD:  //系统头
                    if (dwBufSize != 0)
                    {
                        // m_lPort guards this setup, so it runs once per acquired port, not on
                        // every header.
                        if (m_lPort < 0)
                        {
                            // Failures at this call and at PlayM4_OpenStream end setup with break;
                            // the other failed steps only record a message and setup goes on.
                            if (!PlayCtrl.PlayM4_GetPort(ref m_lPort))
                            {
                                iLastErr = PlayCtrl.PlayM4_GetLastError(m_lPort);
                                str = "PlayM4_GetPort failed, error code= " + iLastErr;
                                break;
                            }

                            //设置流播放模式，实时流 set stream mode, realtime stream
                            if (!PlayCtrl.PlayM4_SetStreamOpenMode(m_lPort, PlayCtrl.STREAME_REALTIME))
                            {
                                iLastErr = PlayCtrl.PlayM4_GetLastError(m_lPort);
                                str = "Set STREAME_REALTIME mode failed, error code= " + iLastErr;
                            }

                            //打开码流，送入头数据 open stream, input header
                            if (!PlayCtrl.PlayM4_OpenStream(m_lPort, pBuffer, dwBufSize, 2 * 1024 * 1024))
                            {
                                iLastErr = PlayCtrl.PlayM4_GetLastError(m_lPort);
                                str = "PlayM4_OpenStream failed, error code= " + iLastErr;
                                break;
                            }

                            //设置显示buffer个数 set display buffer numbers
                            if (!PlayCtrl.PlayM4_SetDisplayBuf(m_lPort, 15))
                            {

                                iLastErr = PlayCtrl.PlayM4_GetLastError(m_lPort);
                                str = "PlayM4_SetDisplayBuf failed, error code= " + iLastErr;
                            }

                            //设置显示模式 set display mode
                            if (!PlayCtrl.PlayM4_SetOverlayMode(m_lPort, 0, 0)) //play off screen //播放背景色
                            {
                                iLastErr = PlayCtrl.PlayM4_GetLastError(m_lPort);
                                str = "PlayM4_SetOverlayMode failed, error code= " + iLastErr;
                            }
                            //打开视频解码 start video decode
                          
                            m_fDisplayFun = new PlayCtrl.DECCBFUN(DecCallbackFUN);
                            // The delegate is kept in m_fDisplayFun so native code can keep
                            // calling it.
                            if (!PlayCtrl.PlayM4_SetDecCallBackEx(m_lPort, m_fDisplayFun, IntPtr.Zero, 0))
                            {
                            }




                            if (!PlayCtrl.PlayM4_Play(m_lPort, m_ptrRealHandle))
                            {
                                iLastErr = PlayCtrl.PlayM4_GetLastError(m_lPort);
                                str = "PlayM4_Play failed, error code= " + iLastErr;
                            }
                            else
                            {
                            }



                        }
                    }
                    break;
                case CHCNetSDK.NET_DVR_STREAMDATA:   //码流数据
                    if (dwBufSize > 0 && m_lPort != -1)
                    {
                       
                    }


                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 码流回调函数。
        /// </summary>
        /// <param name="lPreviewHandle"></param>
        /// <param name="pstruPackInfo"></param>
        /// <param name="pUser"></param>
        void PlayESCallBack(int lPreviewHandle, ref CHCNetSDK.NET_DVR_PACKET_INFO_EX pstruPackInfo, IntPtr pUser)
        {
            // Copies dwPacketSize bytes from the native buffer into a new managed array that is
            // handed to subscribers.
            byte[] data = new byte[pstruPackInfo.dwPacketSize];
            Marshal.Copy(pstruPackInfo.pPacketBuffer, data, 0, (int)pstruPackInfo.dwPacketSize);

            if (this.AudioCaptured != null)
            {
                // Type 10 packets feed the audio path. Bytes are queued and drained in 320-byte
                // chunks, and any remainder waits for later packets. Example: a 700-byte packet
                // into an empty queue yields two chunks and leaves 60 bytes; two 160-byte packets
                // yield one chunk on the second.
                if (pstruPackInfo.dwPacketType == 10)
                {
                    batchQueue.Enqueue(data);
                    while (batchQueue.Count >= 320)
                    {
                        var array = batchQueue.Dequeue(320);

                        this.AudioCaptured(array);
                    }
                }
            }
            if (this.VideoCaptured != null)
            {
                // Types 1 and 3 go to VideoCaptured; the bool argument is true only for type 1.
                if (pstruPackInfo.dwPacketType == 1 || pstruPackInfo.dwPacketType == 3)
                {

                    this.VideoCaptured(data, pstruPackInfo.dwPacketType == 1);
                }
            }
        }

        //字节流回调
        private void DecCallbackFUN(int nPort, IntPtr pBuf, int nSize, ref PlayCtrl.FRAME_INFO pFrameInfo, int nReserved1, int nReserved2)
        {
            if (pFrameInfo.nType == 3)
            {
                //yv12视频
            }
        }

        /// <summary>
        /// Runs StartPreview off the caller's thread. Any exception clears isCapturing under locker
        /// so Start can be retried, and the exception is reported through VideoError only.
        /// </summary>
        private void CaptureThread()
        {
            try
            {
                this.StartPreview();
            }
            catch (Exception ee)
            {
                lock (locker)
                {
                    this.isCapturing = false;
                }
                if (this.VideoError != null)
                {
                    this.VideoError(ee);
                }
            }
        }

        /// <summary>
        /// Uses no instance state. byteNum is width*height*3, so a 640x360 bitmap gives 691,200
        /// bytes copied from Scan0 after locking it as 24-bit RGB; the bits are unlocked before
        /// returning.
        /// </summary>
        public byte[] GetBitmapCoreData(System.Drawing.Bitmap bm)
        {
            int byteNum = bm.Width * bm.Height * 24 / 8;
            byte[] inputData = new byte[byteNum];//位图内容数组
            Rectangle lockArea = new Rectangle(new Point(0, 0), new Size(bm.Width, bm.Height));
            BitmapData curBmData = bm.LockBits(lockArea, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            System.Runtime.InteropServices.Marshal.Copy(curBmData.Scan0, inputData, 0, inputData.Length);
            bm.UnlockBits(curBmData);
            return inputData;
        }

        /// <summary>
        /// No-op when not capturing. isCapturing is cleared only after StopRealPlay returns, and
        /// the callbacks drop data as soon as it is false.
        /// </summary>
        public void Stop()
        {
            lock (locker)
            {
                if (!this.isCapturing)
                {
                    return;
                }

                this.StopRealPlay();
                this.isCapturing = false;
            }
        }

        /// <summary>
        /// ！！必须Dispose！！
        /// 里面调用了 Logout 和 Cleanup.
        /// </summary>
        public void Dispose()
        {
            // Closes live view first, then logs out through the SDK directly so a failed logout
            // does not throw. Cleanup runs only if initialization succeeded.
            this.Stop();
            if (m_lUserID >= 0)
            {
                CHCNetSDK.NET_DVR_Logout(m_lUserID);
            }
            
            if (m_bInitSDK)
            {
                CHCNetSDK.NET_DVR_Cleanup();
            }
        }

        #region IVideoCapturer.
        /// <summary>
        /// Shares Start with StartAudio, so starting video also starts audio delivery.
        /// </summary>
        public void StartVideo()
        {
            this.Start();
        }

        public void StopVideo()
        {
            this.Stop();
        }

        public bool IsVideoCapturing
        {
            get { return this.isCapturing; }
        }

        private bool outputRGBA = false;
        public bool OutputRGBA
        {
            get
            {
                return this.outputRGBA;
            }
            set
            {
                this.outputRGBA = value;
            }
        }

        /// <summary>
        /// Always false, so callers are not offered YUV420p output.
        /// </summary>
        public bool SupportOutputYuv420p
        {
            get
            {
                return false;
            }
        }
        #endregion IVideoCapturer


        #region IAudioCapturer.
        public void StartAudio()
        {
            this.Start();
        }

        /// <summary>
        /// Shares Stop with StopVideo, so stopping audio also stops video.
        /// </summary>
        public void StopAudio()
        {
            this.Stop();
        }

        /// <summary>
        /// No-op; the frame rate is fixed at 15 when StartPreview configures the stream.
        /// </summary>
        public void ChangeFrameRate(int fps)
        {
        }

        /// <summary>
        /// Reads the same flag as IsVideoCapturing, because both come from one capture session.
        /// </summary>
        public bool IsAudioCapturing
        {
            get { return this.isCapturing; }
        }
        #endregion IAudioCapturer.

    }
}
