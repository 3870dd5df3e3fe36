using System;
using System.Text;
using System.Runtime;
using System.ComponentModel;


using ESBasic;
using ESBasic.ObjectManagement.Managers;
using AudioEngineHost;
using Infrastructure;

namespace SOLTADEX.Passive.Audio
{
    /// <summary>
    /// 麦克风连接器。
    /// </summary>
    public class MicrophoneConnector : BaseConnectorComponent, IMultimediaConnector
    {
        /// <summary>
        /// 当接收到目标用户的麦克风的数据时，触发该事件。（解码后的数据PCM，20ms）
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当接收到目标用户的麦克风的数据时，触发该事件。（解码后的数据PCM，20ms）")]
        public event CbGeneric<byte[]> AudioDataReceived;
        /// <summary>
        /// 当接收到目标用户的麦克风的数据时，触发该事件。（尚未解码的数据，20ms）
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当接收到目标用户的麦克风的数据时，触发该事件。（尚未解码的数据，20ms）")]
        public event CbGeneric<byte[]> AudioDataEncodedReceived;
        
        /// <summary>
        /// 目标多媒体设备的类型。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("目标多媒体设备的类型。")]
        public override MultimediaDeviceType MultimediaDeviceType
        {
            get { return MultimediaDeviceType.Microphone; }
        }

        bool springReceivedEventWhenMute = false;
        /// <summary>
        /// 当Mute属性设置为true时，不会播放接收到的数据，但是，此时需要触发AudioDataReceived事件吗？默认值为false。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当Mute属性设置为true时，不会播放接收到的数据，但是，此时需要触发AudioDataReceived事件吗？默认值为false。")]
        public bool SpringReceivedEventWhenMute
        {
            get { return springReceivedEventWhenMute; }
            set
            {
                springReceivedEventWhenMute = value;
                // Changing this flag only matters while muted, but the jitter buffer mode is
                // refreshed anyway; before connecting, the value is stored and applied later in
                // OnConnectionEstablished.
                this.ChangeMuteStatus(true);
            }
        }

        bool mute = false;
        /// <summary>
        /// 是否静音。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("是否静音。")]
        public bool Mute
        {
            get { return mute; }
            set 
            {
                mute = value;
                // Play status is changed only when muting and an owner is known; unmuting leaves
                // playback to the Normal jitter buffer mode set below.
                if (this.mute && this.ownerUserId != null)
                {
                    AudioEngine.Instance().GetPipeline().GetMixer().ReleaseStream(this.ownerUserId);
                }
                this.ChangeMuteStatus(true);
            }
        }

        /// <summary>
        /// Maps the two flags to one jitter buffer mode: unmuted gives Normal, muted with events
        /// gives MuteButSpringReceivedEvent, otherwise MuteFully.
        /// </summary>
        private void ChangeMuteStatus(bool onlyWhenConnected) 
        {
            if (onlyWhenConnected && !this.Connected)
            {
                return;
            }

            if (!this.mute)
            {
                AudioEngine.Instance().GetPipeline().GetMixer().SetJitterBufferMode(this.ownerUserId, Engine.Audio.JitterBufferMode.Normal);
            }
            else
            {
                if (this.springReceivedEventWhenMute)
                {
                    AudioEngine.Instance().GetPipeline().GetMixer().SetJitterBufferMode(this.ownerUserId, Engine.Audio.JitterBufferMode.MuteButSpringReceivedEvent);
                }
                else 
                {
                    AudioEngine.Instance().GetPipeline().GetMixer().SetJitterBufferMode(this.ownerUserId, Engine.Audio.JitterBufferMode.MuteFully);
                }
            }             
        }


        bool ownerOutput = false;
        /// <summary>
        /// Owner是否输出了音频。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("Owner是否输出了音频。")]
        public bool OwnerOutput
        {
            get { return ownerOutput; }            
        }

        /// <summary>
        /// 当Owner音频输出控制改变时，触发此事件。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当Owner音频输出控制改变时，触发此事件。")]
        public event CbGeneric OwnerOutputChanged;
        public event CbGeneric<MicrophoneConnector> OwnerOutputChanged2;

       
        internal override void OnConnectionEstablished()
        {
            // Passes false because the connection is being established here, so the Connected
            // guard that the property setters rely on is bypassed and the jitter buffer mode is
            // applied immediately.
            this.ChangeMuteStatus(false);

            // The 1 and null are passed as given; the returned bytes must deserialize as a
            // MicResponseContract at offset 0, or the next line fails.
            byte[] responseData = this.friendManager.QueryDevice(this.ownerUserId, this.MultimediaDeviceType, 1, null);
            MicResponseContract response = ObjectSerializer.DefaultSerializer().Deserialize<MicResponseContract>(responseData, 0);
            this.ownerOutput = response.OutputAudio;

            // The audio processor is told the owner's output state before handlers are registered,
            // so no frame is handled under a stale state.
            AudioEngine.Instance().GetPipeline().GetMixer().SetStreamEnabled(this.ownerUserId, this.ownerOutput);
            AudioEngine.Instance().ChangePlayCount(true);

            this.friendManager.AddDeviceCommandHandler(this.OnDeviceNotified);
            this.friendManager.AddCustomMessageHandler(this.OnEncodedAudioDataReceived);
            AudioEngine.Instance().GetPipeline().GetMixer().AddFrameHandler(this.OnAudioDataDecoded);
        }

        private void OnAudioDataDecoded(string tmpOwnerID, byte[] receivedData)
        {
            // The decoded-audio callback is shared by all owners, so frames from other users are
            // dropped here.
            if (tmpOwnerID != this.OwnerID)
            {
                return;
            }            
            if (this.AudioDataReceived != null)
            {
                this.AudioDataReceived(receivedData);
            }
        }


        private void OnDeviceNotified(string owner, MultimediaDeviceType type, int packetType, byte[] packetData)
        {
            if (owner != this.ownerUserId)
            {
                return;
            }
            if (type != this.MultimediaDeviceType)
            {
                return;
            }
            // Only packet type 0 carries the owner's output flag; other types for this device are
            // ignored.
            if (packetType != 0)
            {
                return;
            }

            // Reads the first byte of packetData as the flag; an empty array throws.
            this.ownerOutput = BitConverter.ToBoolean(packetData, 0);
            AudioEngine.Instance().GetPipeline().GetMixer().SetStreamEnabled(this.ownerUserId, this.ownerOutput);

            if (this.OwnerOutputChanged != null)
            {
                this.OwnerOutputChanged();
            }
            if (this.OwnerOutputChanged2 != null)
            {
                this.OwnerOutputChanged2(this);
            }
        }

        internal override void OnDisconnecting()
        {
            // Reset so OwnerOutput reads false while disconnected; the next connection fetches it
            // again.
            this.ownerOutput = false;
            this.friendManager.RemoveDeviceCommandHandler(this.OnDeviceNotified);
            this.friendManager.RemoveCustomMessageHandler(this.OnEncodedAudioDataReceived);

            // The host may already be gone during shutdown, in which case the player cleanup and
            // unregistration are skipped.
            if (AudioEngine.Instance() != null)
            {
                AudioEngine.Instance().GetPipeline().GetMixer().RemoveStream(this.ownerUserId);
                AudioEngine.Instance().ChangePlayCount(false);
                AudioEngine.Instance().GetPipeline().GetMixer().RemoveFrameHandler(this.OnAudioDataDecoded);
            }
        }

        private void OnEncodedAudioDataReceived(string owner, byte[] data)
        {
            // Frames are dropped while disconnected or when P2P hole punching has halted.
            if (!this.Connected || this.friendManager.IsDisposed())
            {
                return;
            }
            if (owner != this.ownerUserId)
            {
                return;
            }
            // Fully muted drops the frame before both the encoded event and decoding; muted with
            // events still lets both through, since the mode set in ChangeMuteStatus controls
            // playback.
            if (this.mute && !this.springReceivedEventWhenMute)
            {
                return;
            }

            if (this.AudioDataEncodedReceived != null)
            {
                this.AudioDataEncodedReceived(data);
            }
            AudioEngine.Instance().GetPipeline().GetMixer().PushFrame(owner, data);
        }

        /// <summary>
        /// 改变OWNER的麦克风的发声状态。
        /// </summary>
        /// <param name="output"></param>
        public void ChangeOwnerOutput(bool output)
        {
            // Sends type 2 with the flag as bytes; the local OwnerOutput changes only when the
            // owner answers with a type 0 notification.
            this.friendManager.SendCommand(OwnerID, MultimediaDeviceType, 2, BitConverter.GetBytes(output));
        }

        /// <summary>
        /// 获取连续的帧在最近一秒所占的比例。够1000.
        /// </summary>
        /// <returns></returns>
        public int GetPercentOfFrameLatestSecond()
        {
            return AudioEngine.Instance().GetPipeline().GetMixer().GetFrameCount(this.ownerUserId);
        }        
    }
}
