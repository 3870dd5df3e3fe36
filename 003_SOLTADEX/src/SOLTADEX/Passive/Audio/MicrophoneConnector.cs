/*
 * Receives one remote user's microphone frames and plays them locally through input 0 of a
 * playback mixer. OnConnectSucceed subscribes to the media client's remote-data events. Each frame
 * is then filtered by OwnerID, handed to the AudioDataReceived and AudioDataReceived2 listeners,
 * queued in the mixer and counted, and OnDisconnect undoes those subscriptions. Row 0 of the mixer
 * matrix controls mute and column 0 controls whether the owner's audio is output, while the send
 * flag, shared by connect, disconnect and the Mute setter, records whether the matrix may be
 * changed. The received-frame count feeds GetChannelQuality, and the mixer's free-space figure
 * feeds GetPercentOfFrameLatestSecond.
 */
using System;
using ESBasic;
using ESBasic.Helpers;
using SOLTADEX.Contracts;
using System.ComponentModel;
using ESBasic.Audio;

namespace SOLTADEX.Passive.Audio
{
    /// <summary>
    /// 代表某种用于语音的多媒体数据源。
    /// </summary>
    public class MicrophoneConnector : BaseConnectorComponent, IMultimediaConnector, IDisposable
    {
        private CbGeneric<byte[]> audioDataReceived;
        private CbGeneric<byte[]> audioDataEncodedReceived;
        private CbGeneric<string, byte[]> audioDataReceived2;
        private bool owner_Output_before = false;
        private bool remote_Mute = false;
        /// <summary>
        /// Set true on successful connect and false on disconnect; the Mute setter only touches the
        /// mixer matrix while this is true.
        /// </summary>
        private bool send = false;
        private ulong allSendByteCount = 0;
        /// <summary>
        /// Running totals over the connector's lifetime, updated for every frame that gets past the
        /// owner and mute checks; the frame count is the numerator of GetChannelQuality.
        /// </summary>
        private ulong allReceivedByteCount = 0;
        private ulong allReceivedFrameCount = 0;
        private AudioParameters rtAudioParameters;
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose(true).
        /// </summary>
        private IContainer components = null;

        #region Construct

        public MicrophoneConnector()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the container lets the container dispose this connector together with
        /// its other components.
        /// </summary>
        public MicrophoneConnector(IContainer container)
            : this()
        {
            container.Add(this);
        }

        #endregion

        #region Events

        /// <summary>
        /// 当接收到目标用户的麦克风的数据时，触发该事件。（解码后的数据PCM，20ms）
        /// </summary>
        [Description("当接收到目标用户的麦克风的数据时，触发该事件。（解码后的数据PCM，20ms）"), Category("SOLTADEX")]
        public event CbGeneric<byte[]> AudioDataReceived
        {
            add { this.audioDataReceived += value; }
            remove { this.audioDataReceived -= value; }
        }
        public event CbGeneric<string,byte[]> AudioDataReceived2
        {
            add { this.audioDataReceived2 += value; }
            remove { this.audioDataReceived2 -= value; }
        }
        /// <summary>
        /// 当接收到目标用户的麦克风的数据时，触发该事件。（尚未解码的数据，20ms）
        /// </summary>
        [Description("当接收到目标用户的麦克风的数据时，触发该事件。（尚未解码的数据，20ms）"), Category("SOLTADEX")]
        public event CbGeneric<byte[]> AudioDataEncodedReceived
        {
            add { this.audioDataEncodedReceived += value; }
            remove { this.audioDataEncodedReceived -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// 目标多媒体设备的类型。
        /// </summary>
        [Category("SOLTADEX"), Description("目标多媒体设备的类型。")]
        public override MultimediaDeviceType MultimediaDeviceType
        {
            get { return MultimediaDeviceType.Microphone; }
        }

        /// <summary>
        /// 当Mute属性设置为true时，不会播放接收到的数据，但是，此时需要触发AudioDataReceived事件吗？默认值为false。
        /// </summary>
        [Category("SOLTADEX"), Description("当Mute属性设置为true时，不会播放接收到的数据，但是，此时需要触发AudioDataReceived事件吗？默认值为false。")]
        public bool SpringReceivedEventWhenMute { get; set; }

        /// <summary>
        /// 是否静音。
        /// </summary>
        [Category("SOLTADEX"), Description("是否静音。")]
        public bool Mute
        {
            // Muted means row 0 of the play mixer matrix is disabled; the getter reads the matrix
            // directly rather than a stored flag.
            get { return !this.playMixer.Matrix.GetRow(0).IsEnable; }
            set
            {
                if (this.send)//没有建立传输管道的时候，下面Enable()里面的代码会出现异常。
                {
                    if (value)
                    {
                        this.playMixer.Matrix.GetRow(0).Disable();
                    }
                    else
                    {
                        this.playMixer.Matrix.GetRow(0).Enable();
                    }
                }
                // The mute/unmute event is raised whether or not the matrix was actually changed.
                this.RaiseMuteOrUnmuteEvent(value);
            }
        }

        /// <summary>
        /// Owner是否输出了音频。
        /// </summary>
        [Category("SOLTADEX"), Description("Owner是否输出了音频。")]
        public bool OwnerOutput
        {
            // Column 0 enabled means the owner's audio is being output.
            get { return this.playMixer.Matrix.GetColumn(0).IsEnable; }
        }

        private void RaiseOwnerOutputChanged()
        {
            // The parameterless event fires first, then the variant that carries OwnerID.
            if (this.OwnerOutputChanged != null)
            {
                this.OwnerOutputChanged();
            }

            if (this.OwnerOutputChanged2 != null)
            {
                this.OwnerOutputChanged2(this.OwnerID);
            }
        }

        /// <summary>
        /// 当Owner音频输出控制改变时，触发此事件。
        /// </summary>
        [Category("SOLTADEX"), Description("当Owner音频输出控制改变时，触发此事件。")]
        public event CbGeneric OwnerOutputChanged;

        public event CbGeneric<string> OwnerOutputChanged2;
        #endregion

        #region Override Methods


        protected override void OnConnectSucceed(ConnectResponseContract contract)
        {
            // Subscribing here rather than in the constructor means frames are only handled while
            // a connection exists.
            base.IMMediaClient.ReceivedRemoteData += new ESBasic.CbGeneric<string, byte[]>(IMMediaClient_ReceivedRemoteData);
            this.send = true;

            //远端麦克风收集到音频数据的时候，立刻调用本地的播放函数播放数据
            base.IMMediaClient.ReceivedRemoteData2 += new ESBasic.CbGeneric<string,MultimediaDeviceType,int,byte[]>(IMMediaClient_ReceivedRemoteData2); 
        }



        void IMMediaClient_ReceivedRemoteData(string ownerID, byte[] remoteData)
        {
            // The media client delivers frames for every owner, so anything not from this
            // connector's OwnerID is ignored.
            if (ownerID != this.OwnerID)
            {
                return;
            }

            //渐渐被废弃，使用IMMediaClient_ReceivedRemoteData2来获取音频数据
            byte[] decode = remoteData;
            
            // Listeners, buffering and statistics are skipped only when muted and
            // SpringReceivedEventWhenMute is false.
            if (this.Mute && !this.SpringReceivedEventWhenMute)
            {
                return;
            }
            if (this.audioDataReceived != null)
            {
                this.audioDataReceived(decode);
            }
            if (this.audioDataReceived2 != null)
            {
                this.audioDataReceived2(ownerID, decode);
            }

            // Input 0 is the same channel whose matrix row the Mute property toggles.
            this.playMixer.PutIntoBuffer(0, decode);
            // The byte count feeds the encode-rate timer, while the frame count grows by exactly
            // one per call whatever the frame size.
            this.readBufferToTestEncodeRateTimer.Increment((uint)decode.Length);
            this.allReceivedByteCount += (ulong)decode.Length;
            this.allReceivedFrameCount = this.allReceivedFrameCount + 1;
        }

        /// <summary>
        /// Follows the same path as the older handler; the device type and index arguments are not
        /// read, so any frame from the matching owner is treated as microphone audio.
        /// </summary>
        void IMMediaClient_ReceivedRemoteData2(string ownerID, MultimediaDeviceType deviceType, int index, byte[] remoteData)
        {
            if (ownerID != this.OwnerID)
            {
                return;
            }

            // As above, mute is considered before listeners are notified.
            if (this.Mute && !this.SpringReceivedEventWhenMute)
            {
                return;
            }
            if (this.audioDataReceived != null)
            {
                this.audioDataReceived(remoteData);
            }
            if (this.audioDataReceived2 != null)
            {
                this.audioDataReceived2(ownerID, remoteData);
            }

            this.playMixer.PutIntoBuffer(0, remoteData);
            this.readBufferToTestEncodeRateTimer.Increment((uint)remoteData.Length);
            this.allReceivedByteCount += (ulong)remoteData.Length;
            this.allReceivedFrameCount = this.allReceivedFrameCount + 1;
        }

        protected override void OnDisconnect()
        {
            // Removing with new delegate instances works because delegates compare equal by target
            // and method.
            base.IMMediaClient.ReceivedRemoteData -= new ESBasic.CbGeneric<string, byte[]>(IMMediaClient_ReceivedRemoteData);
            base.IMMediaClient.ReceivedRemoteData2 -= new ESBasic.CbGeneric<string, MultimediaDeviceType, int, byte[]>(IMMediaClient_ReceivedRemoteData2);
            this.send = false;
        }

        public void ChangeOwnerOutput(bool output)
        {
            // Reading the old value first lets the change event fire only on a real transition;
            // e.g. calling ChangeOwnerOutput(true) twice in a row raises it at most once.
            bool oldOwnerOutput = this.OwnerOutput;

            if (output)
            {
                this.playMixer.Matrix.GetColumn(0).Enable();
            }
            else
            {
                this.playMixer.Matrix.GetColumn(0).Disable();
            }

            if (oldOwnerOutput != this.OwnerOutput)
            {
                this.RaiseOwnerOutputChanged();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 以1秒为单位，每秒钟进行一次统计，返回收到的音频帧数据被播放时，声卡播放剩余空闲空间与缓冲区长度（Buffer的长度）的百分比的最小值。
        /// </summary>
        public int GetPercentOfFrameLatestSecond()
        {
            // With no live output at index 0 there is nothing to measure, so 0 is reported.
            if (!this.playMixer.LiveOuts.ContainsKey(0))
            {
                return 0;
            }
            // E.g. a lowest free count of 960 against an output array of 3840 bytes gives 100 ×
            // 960 / 3840 = 25.
            int result = (int)(100 * this.playMixer.LiveOuts[0].MinFreeCountOfPlaying / (double)this.playMixer.OutBytesArrayLength);
            // Resetting after reading makes each call measure only the interval since the previous
            // call.
            this.playMixer.LiveOuts[0].ResetMinFreeCountOfPlaying();
            return result;
        }

        /// <summary>
        /// 实时语音的相关参数。
        /// </summary>
        public AudioParameters GetRTAudioParameters()
        {
            return this.rtAudioParameters;
        }

        public override int GetChannelQuality()
        {
            // E.g. 45 frames received against 50 predicted gives 100 × 45 / 50 = 90, and the cast
            // to int drops any fraction.
            int result = (int)(100 * this.allReceivedFrameCount / this.predictAllReceivedFrameCount);
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs before the local resources are released.
            base.Dispose(disposing);

            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                this.multimediaManager.DriverManager.WaveInManager.DataReceived -= new CbGeneric<byte[]>(WaveInManager_DataReceived);
                // The release step is skipped entirely when the device manager singleton is gone.
                if (MultimediaDeviceManager.Instance != null)
                {
                    // An index of -1 is skipped; any other index is handed back to the device
                    // manager.
                    if (this.waveOutUniqueIndex != -1)
                    {
                        MultimediaDeviceManager.Instance.WaveOutManager.ReleaseInstance(this.waveOutUniqueIndex);
                    }
                    if (this.waveInUniqueIndex != -1)
                    {
                        MultimediaDeviceManager.Instance.WaveInManager.ReleaseInstance(this.waveInUniqueIndex);
                    }
                }
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
