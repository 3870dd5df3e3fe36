/*
 * Receives one remote owner's microphone stream on the local client. On a successful connect it
 * registers handlers with the peer link and the multimedia manager. Those handlers drop anything
 * not from the owner, raise events, and pass the encoded audio on to the multimedia manager;
 * OnDisconnect removes the same handlers. The mute and SpringReceivedEventWhenMute flags are
 * folded by SyncMuteMode into one of three mute modes sent to the multimedia manager. Counts of
 * received frames are turned into per-interval AudioParameters whenever the peer link calls
 * RefreshAudioParameters, and GetChannelQuality scores from that snapshot.
 */
using ESBasic;
using SOLTADEX.Contracts;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;


namespace SOLTADEX.Passive.Audio
{
    public class MicrophoneConnector : BaseConnectorComponent, IMultimediaConnector, IDisposable
    {

        /// <summary>
        /// Raised from OnAudioDataReceived, only for audio whose user id matches OwnerID.
        /// </summary>
        [Category("SOLTADEX"),Description("当接收到目标用户的麦克风的数据时，触发该事件。（解码后的数据PCM，10ms）")]
        public event CbGeneric<string, byte[]> AudioDataReceived;
        /// <summary>
        /// Raised before the data reaches the multimedia manager, and skipped while muted unless
        /// SpringReceivedEventWhenMute is true.
        /// </summary>
        [Category("SOLTADEX"),Description("当接收到目标用户的麦克风的数据时，触发该事件。（尚未解码的数据，10ms）")]
        public event CbGeneric<string, byte[]> AudioDataEncodedReceived;
        [Category("SOLTADEX"),Description("目标多媒体设备的类型。")]
        public override MultimediaDeviceType MultimediaDeviceType {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return MultimediaDeviceType.Microphone;
            }
        }
        private bool springReceivedEventWhenMute;
        [Category("SOLTADEX"),Description("当Mute属性设置为true时，不会播放接收到的数据，但是，此时需要触发AudioDataReceived事件吗？默认值为false。")]
        public bool SpringReceivedEventWhenMute {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return springReceivedEventWhenMute;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                springReceivedEventWhenMute = value;
                // Pushes the new combination at once, but only when Connected; otherwise
                // OnConnectSucceed applies it.
                SyncMuteMode(true);
            }
        }
        private bool mute;
        [Category("SOLTADEX"),Description("是否静音。")]
        public bool Mute {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return mute;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                mute = value;
                // Muting also clears audio already buffered for the owner. This is skipped while
                // ownerId is null.
                if (mute && ownerId != null) {
                    ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                        .ClearAudioBuffer(ownerId);
                }
                SyncMuteMode(true);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncMuteMode(bool requireConnected) {
            if (requireConnected && !Connected) {
                return;
            }
            if (!mute) {
                ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                    .ChangeLocalAudioMuted(ownerId, ChannelCommand.MuteMode.None);
                return;
            }
            if (springReceivedEventWhenMute) {
                ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                    .ChangeLocalAudioMuted(ownerId, ChannelCommand.MuteMode.MutedWithEvent);
                return;
            }
            ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                .ChangeLocalAudioMuted(ownerId, ChannelCommand.MuteMode.Muted);
        }
        [Category("SOLTADEX"),Description("Owner是否输出了音频。")]
        public bool OwnerOutput {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return ownerOutput;
            }
        }
        /// <summary>
        /// Set from the connect response and from channel command 0, and reset to false on
        /// disconnect.
        /// </summary>
        private bool ownerOutput;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshAudioParameters() {
            if (!Connected) {
                audioParameters = null;
                return;
            }
            // Frames received since the previous refresh; for example, a total of 150 after a last
            // total of 100 gives 50.
            ulong frameCount = receivedFrameCount - lastReceivedFrameCount;
            lastReceivedFrameCount = receivedFrameCount;
            // Both counts are cast to int, and the lost count is reset below so each snapshot
            // covers only one interval.
            audioParameters = new AudioParameters((int)frameCount, (int)lostFrameCount);
            lostFrameCount = 0uL;
        }
        private ulong receivedFrameCount;
        private ulong lastReceivedFrameCount;
        private ulong lostFrameCount;
        private AudioParameters audioParameters;
        [Category("SOLTADEX"),Description("当Owner音频输出控制改变时，触发此事件。")]
        public event CbGeneric<string> OwnerOutputChanged;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnConnectSucceed(ConnectResponseContract contract) {
            SyncMuteMode(false);
            ownerOutput = contract.Output;
            ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                .UpdateOwnerOutput(ownerId, ownerOutput);
            // Audio decompression is switched on while connected and switched off again in
            // OnDisconnect.
            ClientRuntime.ConnectorProvider.GetCore().SetUnCompressAudio(true);
            peerLink.AddChannelCommandHandler(OnChannelCommandReceived);
            peerLink.AddEncodedAudioDataHandler(OnEncodedAudioDataReceived);
            // The peer link calls RefreshAudioParameters from here on, which keeps audioParameters
            // current.
            peerLink.AddAudioParametersConcern(RefreshAudioParameters);
            ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                .AttachAudioDataHandler(OnAudioDataReceived);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAudioDataReceived(string userId, byte[] data) {
            // Matches against the OwnerID property, while the other handlers compare with the
            // ownerId field.
            if (userId == OwnerID && AudioDataReceived != null) {
                AudioDataReceived(ownerId, data);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnChannelCommandReceived(string userId, MultimediaDeviceType deviceType, int command, byte[] data) {
            if (userId != ownerId) {
                return;
            }
            if (deviceType != MultimediaDeviceType) {
                return;
            }
            // Only command 0 changes owner output. The first payload byte is read as a boolean,
            // where any nonzero value gives true.
            if (command != 0) {
                return;
            }
            ownerOutput = BitConverter.ToBoolean(data, 0);
            ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                .UpdateOwnerOutput(ownerId, ownerOutput);
            if (OwnerOutputChanged != null) {
                OwnerOutputChanged(ownerId);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDisconnect() {
            // Handlers are removed in the order they were added, before any core-level cleanup.
            ownerOutput = false;
            peerLink.RemoveChannelCommandHandler(OnChannelCommandReceived);
            peerLink.RemoveEncodedAudioDataHandler(OnEncodedAudioDataReceived);
            peerLink.RemoveAudioParametersConcern(RefreshAudioParameters);
            // With no core available, unsubscribing and detaching the decoded-audio handler are
            // skipped; the peer-link handlers are already gone.
            if (ClientRuntime.ConnectorProvider.GetCore() == null) {
                return;
            }
            ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                .Unsubscribe(ownerId);
            ClientRuntime.ConnectorProvider.GetCore().SetUnCompressAudio(false);
            ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                .DetachAudioDataHandler(OnAudioDataReceived);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEncodedAudioDataReceived(string userId, byte[] data) {
            // Checks run in this order: connection and pause state, then sender, then mute. A
            // muted connector without the event flag neither raises events nor feeds the
            // multimedia manager.
            if (!Connected || peerLink.IsPaused()) {
                return;
            }
            if (userId != ownerId) {
                return;
            }
            if (mute && !springReceivedEventWhenMute) {
                return;
            }
            if (AudioDataEncodedReceived != null) {
                AudioDataEncodedReceived(ownerId, data);
            }
            ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                .ServerReceiveData(userId, data);
            // Advances by the configured frame count per package rather than by one per packet.
            receivedFrameCount += (ulong)AdvancedOptions.GetInstance().EncodedAudioFrameCountInPackage;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeOwnerOutput(bool output) {
            // Sends command 2 with the boolean's bytes to the owner. ownerOutput is not changed
            // here, only by an incoming command 0.
            peerLink.SendChannelCommand(OwnerID, MultimediaDeviceType, 2, BitConverter.GetBytes(output));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetPercentOfFrameLatestSecond() {
            return ClientRuntime.ConnectorProvider.GetCore().GetMeetingManager().GetMultimediaManager()
                .GetPercentOfFramesInTheLatestSecond(ownerId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioParameters GetRTAudioParameters() {
            return audioParameters;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetChannelQuality() {
            if (audioParameters == null) {
                return 0;
            }
            // Scales FPS to 0–10: FPS 50 gives 10, FPS 25 gives 5, and FPS 4 gives 0 through
            // integer division. Values above 50 are capped.
            return Math.Min(10, audioParameters.FPS * 20 / 100);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing) {
            // Releases the designer container only on an explicit dispose, then lets the base
            // class clean up.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent() {
        }
        private IContainer components = null;
    }
}
