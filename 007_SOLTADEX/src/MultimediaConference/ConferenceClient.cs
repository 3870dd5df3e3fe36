/*
 * Acts as the network endpoint of a multimedia conference session. It sends video frames, audio
 * frames, device commands, queries, notifications and chat-group requests through the
 * FileTransceiverClient's core engine, and routes incoming messages by their numeric type to
 * private events or to an IUserHandler. Most outgoing calls addressed to the local user id go
 * straight to the local handler or event and skip the network. One-way messages arrive through
 * HandleInformation and request/response messages through HandleQuery; CanHandle accepts a type
 * only when the SOLTADEXInfoTypes list contains it. A per-device table of publishing users and
 * connection events raised through an EventSafeTrigger complete the shared state.
 */
using System;
using System.Collections.Generic;

using ESBasic;
using ESBasic.Loggers;
using ESBasic.Helpers;

using SOLTADEX;
using SOLTADEX.Contracts;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application.Basic;

using Handling;
using Contracts3;
using App.Localization;
using CompactSerialization;
using CoursewareTransferListeners;
using GroupChat;

namespace MultimediaConference
{
    /// <summary>
    /// 音视频交换服务的网络功能对象。
    /// </summary>
    internal class ConferenceClient : BroadcastHandlerBase, IInformationHandler
    {
        #region 字段
        /// <summary>
        /// Gates the diagnostic lines written by the channel open/close, registration and
        /// disconnect handlers; when false those handlers log nothing.
        /// </summary>
        private bool traceEnabled;
        private IAgileLogger logger;
        /// <summary>
        /// Also the source of every code compared in HandleInformation, HandleQuery and
        /// HandleChannelData, so a code in this list passes CanHandle but has no effect unless one
        /// of those branches compares against it.
        /// </summary>
        private SOLTADEXInfoTypes infoTypes; //处理的Information类型列表
        /// <summary>
        /// Raises the connection, friend-offline and DisconnectNotified events, each with a
        /// resource-string label, instead of the delegate being invoked directly.
        /// </summary>
        private EventSafeTrigger eventSafeTrigger;
        /// <summary>
        /// The single connection that every send, synchronous query and connection-status member of
        /// this class goes through.
        /// </summary>
        private FileTransceiverClient client;
        private SOLTADEXConfiguration configuration;
        /// <summary>
        /// Receives the calls this class does not handle itself: connect, disconnect, command,
        /// query, custom message, chat-group changes and forced I-frame requests, whether they come
        /// from a peer or from a call addressed to the local user.
        /// </summary>
        private IUserHandler userHandler;
        private System.Threading.Timer readyTimer;
        private CoursewareTransferListener channelContext;
        private Authorization authorization;
        /// <summary>
        /// Local user id; outgoing destinations are compared with it to choose local delivery, and
        /// CountDeviceUsers leaves it out of the count.
        /// </summary>
        private string userid;
        private SOLTADEX.Paint.WBBroadcastTypes wBDupplexType;
        private StatusInfo statusInfo;
        /// <summary>
        /// When this is anything other than Common, Connect tries to build a P2P channel before it
        /// asks a non-whiteboard peer to connect.
        /// </summary>
        private SOLTADEX.Passive.ChannelMode channelMode;
        /// <summary>
        /// Written only through SetLoggedOn; no other code in the class changes it.
        /// </summary>
        private bool loggedOn;
        /// <summary>
        /// Carries the BroadcastNotify messages sent by SendNotify.
        /// </summary>
        private DynamicGroupClient broadcaster;

        #endregion

        #region 事件

        /// <summary>
        /// Arguments are source user, device type, frame index, video quality and frame bytes. It
        /// is raised for incoming VideoFrameData and for frames SendVideoFrame addresses to the
        /// local user; subscribers attach only through AddVideoFrameCallback.
        /// </summary>
        private event CbGeneric<string, SOLTADEX.MultimediaDeviceType, short, byte, byte[]> VideoFrameArrived;
        /// <summary>
        /// Raised with the raw frame bytes, both for incoming AudioFrameData and for frames
        /// SendAudioFrame addresses to the local user.
        /// </summary>
        private event CbGeneric<string, byte[]> AudioFrameArrived;
        /// <summary>
        /// Raised for an incoming DisconnectNotify and also when NotifyDisconnect is called for the
        /// local user, so subscribers see both cases the same way.
        /// </summary>
        public event CbGeneric<string, SOLTADEX.MultimediaDeviceType> DisconnectNotified;         //其他人表示中断时触发的事件。
        /// <summary>
        /// Receives the device type, notify type and content of a NotifyContract; raised by
        /// HandleChannelData for BroadcastNotify and by SendNotify when toMyself is set.
        /// </summary>
        private event CbGeneric<string, SOLTADEX.MultimediaDeviceType, int, byte[]> RtpInfotmationArrived;
        private event CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> AudioMessageArrived; //收到音频通知时触发的事件。

        /// <summary>
        /// 当好友中断时触发。
        /// </summary>
        public event CbGeneric<ConferenceClient, string> FriendOffline;
        /// <summary>
        /// Raised by OnDisconnected when the connection drops.
        /// </summary>
        public event CbGeneric<ConferenceClient> ConnectionInterrupted;
        /// <summary>
        /// Raised by OnRegistered on each successful registration, so it fires again whenever the
        /// connection is rebuilt.
        /// </summary>
        public event CbGeneric<ConferenceClient> ConnectionRebuildSucceed;
        /// <summary>
        /// Raised by TriggerReady; subscribers attach only through AddReadyCallback.
        /// </summary>
        private event CbGeneric Ready;

        /// <summary>
        /// The frame, notify, audio-message and ready events are private, so these Add/Remove pairs
        /// are the only way outside code can subscribe to or unsubscribe from them.
        /// </summary>
        public void AddVideoFrameCallback(CbGeneric<string, SOLTADEX.MultimediaDeviceType, short, byte, byte[]> callback)
        {
            this.VideoFrameArrived += callback;
        }

        public void RemoveVideoFrameCallback(CbGeneric<string, SOLTADEX.MultimediaDeviceType, short, byte, byte[]> callback)
        {
            this.VideoFrameArrived -= callback;
        }

        public void AddAudioFrameCallback(CbGeneric<string, byte[]> callback)
        {
            this.AudioFrameArrived += callback;
        }

        public void RemoveAudioFrameCallback(CbGeneric<string, byte[]> callback)
        {
            this.AudioFrameArrived -= callback;
        }

        public void AddNotifyCallback(CbGeneric<string, SOLTADEX.MultimediaDeviceType, int, byte[]> callback)
        {
            this.RtpInfotmationArrived += callback;
        }

        public void RemoveNotifyCallback(CbGeneric<string, SOLTADEX.MultimediaDeviceType, int, byte[]> callback)
        {
            this.RtpInfotmationArrived -= callback;
        }

        public void AddAudioMessageCallback(CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> callback)
        {
            this.AudioMessageArrived += callback;
        }

        public void RemoveAudioMessageCallback(CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> callback)
        {
            this.AudioMessageArrived -= callback;
        }

        public void AddReadyCallback(CbGeneric callback)
        {
            this.Ready += callback;
        }

        public void RemoveReadyCallback(CbGeneric callback)
        {
            this.Ready -= callback;
        }

        /// <summary>
        /// Writes a trace line only when tracing is enabled; a channel type of 0 selects one
        /// resource label and any other value selects the other.
        /// </summary>
        private void OnChannelOpened(ChannelEventArgs args)
        {
            if (this.traceEnabled)
            {
                string s = string.Format(ResourceStringLoader.LoadResourceString(15814), args.DestUserID, args.GetChannelId(), args.GetChannelType() == 0 ? ResourceStringLoader.LoadResourceString(15984) : ResourceStringLoader.LoadResourceString(15974));
                this.logger.LogWithTime(s);
            }
        }

        /// <summary>
        /// Same format and channel-type label choice as OnChannelOpened, but uses the closing
        /// message text.
        /// </summary>
        private void OnChannelClosed(ChannelEventArgs args)
        {
            if (this.traceEnabled)
            {
                string s = string.Format(ResourceStringLoader.LoadResourceString(15994), args.DestUserID, args.GetChannelId(), args.GetChannelType() == 0 ? ResourceStringLoader.LoadResourceString(15984) : ResourceStringLoader.LoadResourceString(15974));
                this.logger.LogWithTime(s);
            }
        }

        /// <summary>
        /// The tag argument is ignored; the bytes are forwarded unchanged, and nothing happens when
        /// there is no subscriber.
        /// </summary>
        private void HandleAudioFrame(string sourceUserID, string tag, byte[] frameData)
        {
            if (this.AudioFrameArrived != null)
            {
                this.AudioFrameArrived(sourceUserID, frameData);
            }
        }

        /// <summary>
        /// Handles two types. A BroadcastNotify payload is unpacked from the NotifyContract that
        /// SendNotify builds; a VideoFrameData payload is unpacked from a VideoFrameContract. Any
        /// other type is ignored.
        /// </summary>
        private void HandleChannelData(string sourceUserID, string tag, int infoType, byte[] data)
        {
            // The subscriber check is part of the condition, so with no subscriber a
            // BroadcastNotify is not deserialized and falls through to the video check below,
            // which it does not match unless the two codes are equal.
            if (infoType == this.infoTypes.BroadcastNotify && this.RtpInfotmationArrived != null)
            {
                SOLTADEX.Contracts.NotifyContract nc = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.NotifyContract>(data, 0);
                this.RtpInfotmationArrived(sourceUserID, nc.MultimediaDeviceType, nc.NotifyType, nc.Content);
                return;
            }

            if (infoType == this.infoTypes.VideoFrameData)
            {
                // Deserialization is skipped entirely when no one listens, so frames are dropped
                // at no decoding cost.
                if (this.VideoFrameArrived != null)
                {
                    SOLTADEX.Contracts.VideoFrameContract dsCtr = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.VideoFrameContract>(data, 0);
                    this.VideoFrameArrived(sourceUserID, dsCtr.MultimediaDeviceType, dsCtr.FrameIndex, dsCtr.VideoQuality, dsCtr.FrameData);
                }
            }
        }

        /// <summary>
        /// 当组件注册到通信引擎成功时触发。
        /// </summary>
        /// <param name="resp"></param>
        private void OnRegistered(LogonResponse resp)
        {
            // Raises the rebuild event before logging, so subscribers run even when tracing is
            // off.
            this.eventSafeTrigger.Action(ResourceStringLoader.LoadResourceString(16154), this.ConnectionRebuildSucceed, this);
            if (this.traceEnabled)
            {
                string s = string.Format(ResourceStringLoader.LoadResourceString(16206), this.GetCommunicationEndpoint().ToString(), this.GetLocalUserId());
                this.logger.LogWithTime(s);
            }
        }

        /// <summary>
        /// 连接断开时触发。
        /// </summary>
        private void OnDisconnected()
        {
            // Subscribers are told of the interruption first; the trace line that follows reads
            // the endpoint and user id after they have run.
            this.eventSafeTrigger.Action(ResourceStringLoader.LoadResourceString(16366), this.ConnectionInterrupted, this);
            if (this.traceEnabled)
            {
                string s = string.Format(ResourceStringLoader.LoadResourceString(16412), this.GetCommunicationEndpoint().ToString(), this.GetLocalUserId());
                this.logger.LogWithTime(s);
            }
        }

        private void OnFriendOffline(string friendID)
        {
            // Passes this client and the friend id to FriendOffline through the safe trigger.
            this.eventSafeTrigger.Action(ResourceStringLoader.LoadResourceString(16564), this.FriendOffline, this, friendID);
        }
        #endregion

        #region 属性和访问方法

        public CoursewareTransferListener GetChannelContext()
        {
            return this.channelContext;
        }

        /// <summary>
        /// Read live from the connection on each access rather than cached.
        /// </summary>
        public bool Connected
        {
            get
            {
                return this.client.Connected;
            }
        }


        public Authorization GetAuthorization()
        {
            return this.authorization;
        }

        public string GetLocalUserId()
        {
            return this.userid;
        }


        public FileTransceiverClient GetConnection()
        {
            return this.client;
        }

        public SOLTADEX.Paint.WBBroadcastTypes GetWhiteBoardBroadcastType()
        {
            return this.wBDupplexType;
        }

        public SOLTADEXInfoTypes GetMessageTypes()
        {
            return this.infoTypes;
        }

        public StatusInfo GetStatusInfo()
        {
            return this.statusInfo;
        }

        /// <summary>
        /// Asks the connection for its endpoint on each call, so the value follows any reconnect.
        /// </summary>
        public SOLTADEX.Communication.Basic.AgileIPE GetCommunicationEndpoint()
        {
            return this.client.GetMyIpe();
        }

        public SOLTADEX.Passive.ChannelMode ChannelMode
        {
            get { return this.channelMode; }
        }

        public bool IsLoggedOn()
        {
            return this.loggedOn;
        }


        /// <summary>
        /// The only writer of loggedOn in this class.
        /// </summary>
        public void SetLoggedOn(bool value)
        {
            this.loggedOn = value;
        }

        internal BroadcastChannel GetBroadcaster()
        {
            return this.broadcaster;
        }

        #endregion

        #region 获取配置
        /// <summary>
        /// 获取对合法性的验证。
        /// </summary>
        /// <returns></returns>
        private Authorization GetAuthorization2()
        {
            // Synchronous request to the server with no payload; it blocks until the reply arrives
            // and reads the AuthorizationContract from offset 0.
            byte[] resp = this.client.GetCoreEngine().SendAndGetReturnEx(this.infoTypes.GetAuthorization, null);
            AuthorizationContract c = CompactObjectSerializer.Instance().Deserialize<AuthorizationContract>(resp, 0);
            return c.Authorization;
        }

        /// <summary>
        /// 获取配置。
        /// </summary>
        /// <returns></returns>
        private SOLTADEXConfiguration GetConfiguration()
        {
            // Same request pattern as GetAuthorization2, with a null payload and a blocking wait
            // for the reply.
            byte[] resp = this.client.GetCoreEngine().SendAndGetReturnEx(this.infoTypes.GetConfiguration, null);
            // The reply is deserialized as SOLTADEXConfigurationContract and returned as an
            // SOLTADEXConfiguration.
            return CompactObjectSerializer.Instance().Deserialize<SOLTADEXConfigurationContract>(resp, 0);
        }


        #endregion

        #region 会议室接口的实现

        public void SetSuspended(bool suspended)
        {
            this.client.SetSuspended(suspended);
        }

        public void Close()
        {
            this.client.Close();
        }

        public bool CheckConnection()
        {
            return this.client.CheckConnection();
        }

        /// <summary>
        /// Asks the server on every call; it does not consult the local device table.
        /// </summary>
        public bool IsUserOnline2(string targetUserID)
        {
            return this.client.GetBasicService().IsUserOnline(targetUserID);
        }


        //存放多媒体设备发布情况的列表。
        private ESBasic.Collections.SortedArray<SOLTADEX.MultimediaDeviceType, ESBasic.Collections.SortedArray<string>> deviceOnlines
                    = new ESBasic.Collections.SortedArray<SOLTADEX.MultimediaDeviceType, ESBasic.Collections.SortedArray<string>>();
        /// <summary>
        /// For an unknown device type it returns a new empty list without adding a table entry;
        /// otherwise it returns what the inner sorted array's GetAll gives.
        /// </summary>
        public List<string> GetDeviceUsers(SOLTADEX.MultimediaDeviceType deviceType)
        {
            if (!this.deviceOnlines.ContainsKey(deviceType))
            {
                return new List<string>();
            }

            List<string> onlineUsers = this.deviceOnlines[deviceType].GetAll();

            return onlineUsers;
        }

        /// <summary>
        /// The inner user set for a device type is created on first use, so callers need no setup
        /// before adding.
        /// </summary>
        public void AddDeviceUser(SOLTADEX.MultimediaDeviceType deviceType, string userID)
        {
            if (!this.deviceOnlines.ContainsKey(deviceType))
            {
                this.deviceOnlines.Add(deviceType, new ESBasic.Collections.SortedArray<string>());
            }
            this.deviceOnlines[deviceType].Add(userID);
        }

        /// <summary>
        /// Creates an empty entry for an unknown device type before removing, so afterwards the
        /// type is present with zero users instead of absent.
        /// </summary>
        public void RemoveDeviceUser(SOLTADEX.MultimediaDeviceType deviceType, string userID)
        {
            if (!this.deviceOnlines.ContainsKey(deviceType))
            {
                this.deviceOnlines.Add(deviceType, new ESBasic.Collections.SortedArray<string>());
            }

            this.deviceOnlines[deviceType].Remove(userID);
        }

        /// <summary>
        /// Creating an empty entry for an unknown type means a plain lookup also registers that
        /// device type in the table.
        /// </summary>
        public bool ContainsDeviceUser(SOLTADEX.MultimediaDeviceType deviceType, string userID)
        {
            if (!this.deviceOnlines.ContainsKey(deviceType))
            {
                this.deviceOnlines.Add(deviceType, new ESBasic.Collections.SortedArray<string>());
            }

            bool existThisUser = this.deviceOnlines[deviceType].Contains(userID);

            return existThisUser;
        }


        /// <summary>
        /// Unknown types return 0 without creating an entry. Example: users {a, b, local id} gives
        /// 3 - 1 = 2; a set holding only the local id gives 0.
        /// </summary>
        public int CountDeviceUsers(SOLTADEX.MultimediaDeviceType deviceType)
        {
            if (!this.deviceOnlines.ContainsKey(deviceType))
            {
                return 0;
            }

            ESBasic.Collections.SortedArray<string> users = this.deviceOnlines.Get(deviceType);
            int count = users.Count;

            //不计算自己。
            if (users.Contains(this.userid))
            {
                count--;
            }

            return count;
        }


        /// <summary>
        /// 某人是否正在使用设备。
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public bool IsUserBusy(string userid)
        {
            // Checks camera, desktop, microphone and whiteboard in that order and stops at the
            // first match; each unchecked-before type gains an empty table entry through
            // ContainsDeviceUser.
            return this.ContainsDeviceUser(SOLTADEX.MultimediaDeviceType.Camera, userid)
                || this.ContainsDeviceUser(SOLTADEX.MultimediaDeviceType.Desktop, userid)
                || this.ContainsDeviceUser(SOLTADEX.MultimediaDeviceType.Microphone, userid)
                || this.ContainsDeviceUser(SOLTADEX.MultimediaDeviceType.WhiteBoard, userid);
        }

        /// <summary>
        /// Returns the peer's ConnectResponseContract; being offline, a timeout and any other
        /// exception are turned into result codes rather than thrown to the caller.
        /// </summary>
        public SOLTADEX.Contracts.ConnectResponseContract Connect(string peerUserID, SOLTADEX.MultimediaDeviceType deviceType)
        {
            try
            {
                // A connection to oneself goes straight to the local handler, with no online
                // check, channel setup or SessionBuilt message.
                bool forMyself = peerUserID == this.userid;
                if (forMyself)
                {
                    //本身跳过后面步骤
                    return this.userHandler.OnConnect(this.userid, deviceType);
                }

                // The online check is made through the server's basic service before any request
                // is sent to the peer.
                bool isOnline = true;
                if (peerUserID != this.userid)
                {
                    isOnline = this.client.GetBasicService().IsUserOnline(peerUserID);
                }
                if (!isOnline)
                {
                    return new SOLTADEX.Contracts.ConnectResponseContract(SOLTADEX.Passive.ConnectResult.TargetUserOffline);
                }

                // Whiteboard connections never try a P2P channel. Example: a camera connection in
                // a non-Common mode tries P2P first, while the same call in Common mode relies on
                // the server path only.
                if (peerUserID != this.userid && this.channelMode != SOLTADEX.Passive.ChannelMode.Common && deviceType != SOLTADEX.MultimediaDeviceType.WhiteBoard)
                {
                    this.client.GetCoreEngineX().TryBuildP2PChannel(peerUserID);
                }

                // The request carries only the device type; the peer's HandleQuery passes it to
                // its OnConnect and sends the serialized result back.
                byte[] dI8 = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.DeviceTypeContract>(new SOLTADEX.Contracts.DeviceTypeContract(deviceType));
                byte[] resp2 = this.client.GetCoreEngine().SendAndGetReturnEx(peerUserID, this.infoTypes.Connect, dI8);
                SOLTADEX.Contracts.ConnectResponseContract c = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.ConnectResponseContract>(resp2, 0);
                // Only a Succeed result makes this side tell the server about the new session with
                // the peer's id; failures are returned without that message.
                bool goon = c.Result == SOLTADEX.Passive.ConnectResult.Succeed;
                if (goon)
                {
                    SessionBuiltContract c2 = new SessionBuiltContract(peerUserID);
                    this.client.GetCoreEngine().Send(this.infoTypes.SessionBuilt, CompactObjectSerializer.Instance().Serialize<SessionBuiltContract>(c2));
                }
                return c;
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, string.Format(ResourceStringLoader.LoadResourceString(16594), peerUserID, deviceType), ErrorLevel.Standard);
                // Every exception is logged with the peer and device; a TimeoutException maps to
                // Timeout and anything else maps to ExceptionOccured.
                if (ex is System.TimeoutException)
                {
                    return new SOLTADEX.Contracts.ConnectResponseContract(SOLTADEX.Passive.ConnectResult.Timeout);
                }
                else
                {
                    return new SOLTADEX.Contracts.ConnectResponseContract(SOLTADEX.Passive.ConnectResult.ExceptionOccured);
                }
            }
        }

        /// <summary>
        /// Disconnecting from oneself calls the local handler directly. Otherwise a one-way
        /// Disconnect carrying the device type is sent, and the peer's HandleInformation passes it
        /// to its OnDisconnect.
        /// </summary>
        public void Disconnect(string peerUserID, SOLTADEX.MultimediaDeviceType deviceType)
        {
            if (peerUserID == this.userid)
            {
                this.userHandler.OnDisconnect(this.userid, deviceType);
                return;
            }

            byte[] data = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.DeviceTypeContract>(new SOLTADEX.Contracts.DeviceTypeContract(deviceType));
            this.client.GetCoreEngine().Send(peerUserID, this.infoTypes.Disconnect, data, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Self-addressed commands go to the local handler; others are wrapped in a
        /// CommandOrQueryContract that the peer unwraps in HandleInformation's Command2Device
        /// branch.
        /// </summary>
        public void SendCommand(string peerUserID, SOLTADEX.MultimediaDeviceType deviceType, int commandType, byte[] command)
        {
            if (peerUserID == this.userid)
            {
                this.userHandler.OnCommand(this.userid, deviceType, commandType, command);
                return;
            }

            SOLTADEX.Contracts.CommandOrQueryContract dsCtr = new SOLTADEX.Contracts.CommandOrQueryContract(deviceType, commandType, command);
            byte[] data = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.CommandOrQueryContract>(dsCtr);

            this.client.GetCoreEngine().Send(peerUserID, this.infoTypes.Command2Device, data, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Returns the handler's result or the peer's raw reply bytes without deserializing them;
        /// the peer produces those bytes in HandleQuery's QueryDeviceInfo branch by calling its
        /// OnQuery.
        /// </summary>
        public byte[] QueryDevice(string peerUserID, SOLTADEX.MultimediaDeviceType deviceType, int commandType, byte[] command)
        {
            byte[] resp = null;
            if (peerUserID == this.userid)
            {
                resp = this.userHandler.OnQuery(this.userid, deviceType, commandType, command);
                return resp;
            }

            SOLTADEX.Contracts.CommandOrQueryContract dsCtr = new SOLTADEX.Contracts.CommandOrQueryContract(deviceType, commandType, command);
            byte[] data = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.CommandOrQueryContract>(dsCtr);
            resp = this.client.GetCoreEngine().SendAndGetReturnEx(peerUserID, this.infoTypes.QueryDeviceInfo, data);

            return resp;
        }

        /// <summary>
        /// The notify is always sent through the broadcaster, even when toMyself is set. The local
        /// raise passes the bare data, while receivers get it wrapped in a NotifyContract that
        /// HandleChannelData unwraps.
        /// </summary>
        public void SendNotify(string peerUserID, SOLTADEX.MultimediaDeviceType deviceType, int notifyType, byte[] data, bool toMyself)
        {
            SOLTADEX.Contracts.NotifyContract c = new SOLTADEX.Contracts.NotifyContract(deviceType, notifyType, data);
            byte[] controlData = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.NotifyContract>(c);
            this.broadcaster.Broadcast(peerUserID, this.infoTypes.BroadcastNotify, controlData, ActionTypeOnChannelIsBusy.Continue);

            if (toMyself && this.RtpInfotmationArrived != null)
            {
                this.RtpInfotmationArrived(this.userid, deviceType, notifyType, data);
            }
        }

        /// <summary>
        /// Chooses among local delivery, a direct P2P send and a server-relayed send, in that
        /// order.
        /// </summary>
        public void SendVideoFrame(SOLTADEX.MultimediaDeviceType deviceType, string destUserID, short frameIndex, byte videoQuality, byte[] frameData)
        {
            // When the destination is the local user but no one subscribes, the frame is not
            // dropped here and continues to the network paths below.
            if (destUserID == this.userid && this.VideoFrameArrived != null)
            {
                this.VideoFrameArrived(this.userid, deviceType, frameIndex, videoQuality, frameData);
                return;
            }

            SOLTADEX.Contracts.VideoFrameContract c = new SOLTADEX.Contracts.VideoFrameContract(deviceType, frameIndex, videoQuality, frameData);
            byte[] data = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.VideoFrameContract>(c);

            // With an existing P2P channel the frame goes directly as VideoFrameData, which the
            // receiver's HandleInformation decodes as a VideoFrameContract.
            if (this.client.GetCoreEngineX().IsP2PChannelExist(destUserID))
            {
                this.client.GetCoreEngine().Send(destUserID, this.infoTypes.VideoFrameData, data, true, ActionTypeOnChannelIsBusy.Continue);
                return;
            }

            // Without P2P the frame is sent with a null destination and the real destination
            // carried as the blob tag. Camera selects VideoFrameData2 and every other device
            // selects VideoFrameData3; a desktop frame, for example, uses VideoFrameData3.
            int infoType = deviceType == SOLTADEX.MultimediaDeviceType.Camera ? this.infoTypes.VideoFrameData2 : this.infoTypes.VideoFrameData3;
            SOLTADEX.Communication.Plus.Application.BlobAndTagContract blob = new SOLTADEX.Communication.Plus.Application.BlobAndTagContract(data, destUserID);
            byte[] blobData = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Communication.Plus.Application.BlobAndTagContract>(blob);
            this.client.GetCoreEngine().Send(null, infoType, blobData, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Same three-way choice as SendVideoFrame, except that the P2P path sends the raw frame
        /// bytes unwrapped, matching HandleInformation's AudioFrameData branch, which hands the
        /// bytes on as received.
        /// </summary>
        public void SendAudioFrame(string peerUserID, byte[] frameData)
        {
            if (peerUserID == this.userid && this.AudioFrameArrived != null)
            {
                this.AudioFrameArrived(this.userid, frameData);
                return;
            }

            if (this.client.GetCoreEngineX().IsP2PChannelExist(peerUserID))
            {
                this.client.GetCoreEngine().Send(peerUserID, this.infoTypes.AudioFrameData, frameData, true, ActionTypeOnChannelIsBusy.Continue);
                return;
            }

            // The relayed path tags the frame with the peer id and sends it with a null
            // destination, using AudioFrameData2.
            SOLTADEX.Communication.Plus.Application.BlobAndTagContract c = new SOLTADEX.Communication.Plus.Application.BlobAndTagContract(frameData, peerUserID);
            byte[] data = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Communication.Plus.Application.BlobAndTagContract>(c);
            this.client.GetCoreEngine().Send(null, this.infoTypes.AudioFrameData2, data, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// 广播视频帧。
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="peerUserID"></param>
        /// <param name="frameIndex"></param>
        /// <param name="videoQuality"></param>
        /// <param name="frameData"></param>
        public void BroadcastVideoFrame(SOLTADEX.MultimediaDeviceType deviceType, string peerUserID, short frameIndex, byte videoQuality, byte[] frameData)
        {
            // No self check and no P2P attempt: the frame is always sent with a null destination.
            // The peer id travels inside the contract, and Camera selects VideoFrameData2Broadcast
            // while any other device selects VideoFrameData3Broadcast.
            SOLTADEX.Contracts.BroadcastVideoFrameContract c = new SOLTADEX.Contracts.BroadcastVideoFrameContract(peerUserID, frameIndex, videoQuality, frameData);
            byte[] data = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.BroadcastVideoFrameContract>(c);
            int infoType = deviceType == SOLTADEX.MultimediaDeviceType.Camera ? this.infoTypes.VideoFrameData2Broadcast : this.infoTypes.VideoFrameData3Broadcast;
            this.client.GetCoreEngine().Send(null, infoType, data, true, ActionTypeOnChannelIsBusy.Continue);
        }

        public void BroadcastAudioFrame(string peerUserID, byte[] frameData)
        {
            // The audio counterpart of BroadcastVideoFrame: the peer id is the blob tag and the
            // destination is null.
            SOLTADEX.Communication.Plus.Application.BlobAndTagContract c = new SOLTADEX.Communication.Plus.Application.BlobAndTagContract(frameData, peerUserID);
            byte[] data = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Communication.Plus.Application.BlobAndTagContract>(c);
            this.client.GetCoreEngine().Send(null, this.infoTypes.AudioFrameData2Broadcast, data, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// The local path and the remote path end in the same DisconnectNotified event with the
        /// same label, raised here directly or in the receiver's HandleInformation.
        /// </summary>
        public void NotifyDisconnect(string peerUserID, SOLTADEX.MultimediaDeviceType deviceType)
        {
            if (peerUserID == this.userid)
            {
                this.eventSafeTrigger.Action(ResourceStringLoader.LoadResourceString(16752), this.DisconnectNotified, peerUserID, deviceType);
                return;
            }

            byte[] data = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.DeviceTypeContract>(new SOLTADEX.Contracts.DeviceTypeContract(deviceType));
            this.client.GetCoreEngine().Send(peerUserID, this.infoTypes.DisconnectNotify, data, true, ActionTypeOnChannelIsBusy.Continue);
        }

        public void SendAudioMessage(string toUserID, SOLTADEX.Passive.ShortMessages.AudioMessage message)
        {
            // Local delivery needs both a self address and a subscriber; a self-addressed message
            // with no subscriber is serialized and sent over the network like any other.
            bool handled = toUserID == this.userid && this.AudioMessageArrived != null;
            if (handled)
            {
                this.AudioMessageArrived(message);
                return;
            }

            byte[] data = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Passive.ShortMessages.AudioMessage>(message);
            this.client.GetCoreEngine().Send(toUserID, this.infoTypes.AudioMessage, data, true, ActionTypeOnChannelIsBusy.Continue);
        }
        #endregion

        #region 群聊
        /// <summary>
        /// 加入聊天组
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public List<string> JoinChatGroup(string groupID, SOLTADEX.Contracts.ChatType chatType)
        {
            // A blocking request to the server with a null destination; the reply is read as a
            // serialized List<string> from offset 0.
            SOLTADEX.Contracts.ChatGroupContract chatGroup = new SOLTADEX.Contracts.ChatGroupContract(groupID, chatType);

            byte[] controlData = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.ChatGroupContract>(chatGroup);
            byte[] resp = this.client.GetCoreEngine().SendAndGetReturnEx(null, this.infoTypes.RequestJoinChatGroup, controlData);
            List<string> list = CompactObjectSerializer.Instance().Deserialize<List<string>>(resp, 0);
            return list;
        }

        /// <summary>
        /// 退出聊天组
        /// </summary>
        /// <param name="groupID"></param>
        public void ExitChatGroup(string groupID, SOLTADEX.Contracts.ChatType chatType)
        {
            // One-way send with no reply, unlike JoinChatGroup and GetChatGroupMembers.
            SOLTADEX.Contracts.ChatGroupContract chatGroup = new SOLTADEX.Contracts.ChatGroupContract(groupID, chatType);
            byte[] controlData = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.ChatGroupContract>(chatGroup);
            this.client.GetCoreEngine().Send(this.infoTypes.ExitChatGroup, controlData);
        }

        /// <summary>
        /// 获取群聊组成员
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public List<string> GetChatGroupMembers(string groupID, SOLTADEX.Contracts.ChatType chatType)
        {
            SOLTADEX.Contracts.ChatGroupContract chatGroup = new SOLTADEX.Contracts.ChatGroupContract(groupID, chatType);
            byte[] controlData = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.ChatGroupContract>(chatGroup);
            // Same request and reply format as JoinChatGroup, but uses the GetChatGroupMembers
            // type.
            byte[] resp = this.client.GetCoreEngine().SendAndGetReturnEx(null, this.infoTypes.GetChatGroupMembers, controlData);
            List<string> list = CompactObjectSerializer.Instance().Deserialize<List<string>>(resp, 0);
            return list;
        }
        #endregion

        #region 自定义消息
        /// <summary>
        /// 发送自定义消息
        /// </summary>
        /// <param name="toUser">目标客户端ID</param>
        /// <param name="msgType">自定义类型</param>
        /// <param name="msg"></param>
        /// <param name="tag">投递反馈标记</param>
        public void SendCustomMessage(string toUser, int msgType, byte[] msg, string tag)
        {
            // Self-addressed messages pass toUser as the source. A remote receiver instead gets
            // the sender's id as scrUserID in HandleInformation's CumtomMessage branch.
            if (toUser == this.userid)
            {
                this.userHandler.OnCustomMessage(toUser, msgType, msg, tag);
                return;
            }

            SOLTADEX.Contracts.CumtomMessageContract c = new SOLTADEX.Contracts.CumtomMessageContract() { MsgType = msgType, Msg = msg, Tag = tag };
            byte[] controlData = CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.CumtomMessageContract>(c);
            this.client.GetCoreEngine().Send(toUser, this.infoTypes.CumtomMessage, controlData, true, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnCommandResult(string sourceUserID, string tag, int commandType, byte[] result)
        {

        }

        public void HandleCustomBroadcast(string sourceUserID, int msgType, byte[] msg)
        {

        }
        #endregion

        #region 业务逻辑处理

        /// <summary>
        /// Membership in the SOLTADEXInfoTypes list is the only test; a type can pass here yet
        /// reach no branch in HandleInformation or HandleQuery.
        /// </summary>
        public bool CanHandle(int infoType)
        {
            return this.infoTypes.Contains(infoType);
        }

        /// <summary>
        /// 接收并处理数据
        /// </summary>
        /// <param name="scrUserID">发送端ID</param>
        /// <param name="infoType">操作类型</param>
        /// <param name="requestData">参数</param>
        public void HandleInformation(string scrUserID, int infoType, byte[] requestData)
        {
            // Codes are compared in order and the first match returns; an unmatched type is
            // ignored silently.
            if (infoType == this.infoTypes.VideoFrameData)
            {
                if (this.VideoFrameArrived != null)
                {
                    SOLTADEX.Contracts.VideoFrameContract dsCtr = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.VideoFrameContract>(requestData, 0);
                    this.VideoFrameArrived(scrUserID, dsCtr.MultimediaDeviceType, dsCtr.FrameIndex, dsCtr.VideoQuality, dsCtr.FrameData);
                }
                return;
            }

            // Audio payloads are raw frame bytes, so no deserialization is done before the event
            // is raised.
            if (infoType == this.infoTypes.AudioFrameData)
            {
                if (this.AudioFrameArrived != null)
                {
                    this.AudioFrameArrived(scrUserID, requestData);
                }
                return;
            }

            // The receiving end of Disconnect: the sender's id and the device type go to the local
            // handler.
            if (infoType == this.infoTypes.Disconnect)
            {
                SOLTADEX.Contracts.DeviceTypeContract c = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.DeviceTypeContract>(requestData, 0);
                this.userHandler.OnDisconnect(scrUserID, c.MultimediaDeviceType);
                return;
            }

            if (infoType == this.infoTypes.Command2Device)
            {
                SOLTADEX.Contracts.CommandOrQueryContract dsCtr = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.CommandOrQueryContract>(requestData, 0);
                this.userHandler.OnCommand(scrUserID, dsCtr.MultimediaDeviceType, dsCtr.CommandType, dsCtr.Command);
                return;
            }

            // The receiving end of NotifyDisconnect for a remote sender.
            if (infoType == this.infoTypes.DisconnectNotify)
            {
                SOLTADEX.Contracts.DeviceTypeContract c = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.DeviceTypeContract>(requestData, 0);
                this.eventSafeTrigger.Action(ResourceStringLoader.LoadResourceString(16752), this.DisconnectNotified, scrUserID, c.MultimediaDeviceType);
                return;
            }

            if (infoType == this.infoTypes.AudioMessage)
            {
                // As with video, the message is decoded only when someone subscribes.
                if (this.AudioMessageArrived != null)
                {
                    SOLTADEX.Passive.ShortMessages.AudioMessage am = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Passive.ShortMessages.AudioMessage>(requestData, 0);
                    this.AudioMessageArrived(am);
                }
                return;
            }

            // The user id comes from the contract rather than from scrUserID, so the handler gets
            // the member named in the notice.
            if (infoType == this.infoTypes.JoinChatGroupNotify)
            {
                SOLTADEX.Contracts.ChatGroupNotifyContract chatGroupNotify = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.ChatGroupNotifyContract>(requestData, 0);
                this.userHandler.OnJoinChatGroup(chatGroupNotify.UserID, chatGroupNotify.GroupID, chatGroupNotify.ChatType);
                return;
            }

            if (infoType == this.infoTypes.ExitChatGroupNotify)
            {
                SOLTADEX.Contracts.ChatGroupNotifyContract chatGroupNotify = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.ChatGroupNotifyContract>(requestData, 0);
                this.userHandler.OnExitChatGroup(chatGroupNotify.UserID, chatGroupNotify.GroupID, chatGroupNotify.ChatType);
                return;
            }

            if (infoType == this.infoTypes.CumtomMessage)
            {//自定义消息
                SOLTADEX.Contracts.CumtomMessageContract dsCtr = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.CumtomMessageContract>(requestData, 0);
                this.userHandler.OnCustomMessage(scrUserID, dsCtr.MsgType, dsCtr.Msg, dsCtr.Tag);
                return;
            }

            if (infoType == this.infoTypes.ForceIFrameNotify)
            {
                // The payload is a bare 4-byte integer read in the machine's byte order and cast
                // to MultimediaDeviceType without a range check, so any value reaches the handler.
                int deviceType = BitConverter.ToInt32(requestData, 0);
                this.userHandler.OnForceIFrame((SOLTADEX.MultimediaDeviceType)deviceType);
            }
        }

        /// <summary>
        /// Answers the synchronous requests peers make: Connect, QueryDeviceInfo and
        /// QueryInitializeFinished. Any other type gets a null reply.
        /// </summary>
        public byte[] HandleQuery(string srcID, int infoType, byte[] requestData)
        {
            if (infoType == this.infoTypes.Connect)
            {
                SOLTADEX.Contracts.DeviceTypeContract c = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.DeviceTypeContract>(requestData, 0);
                // The peer side of Connect: the local handler decides the result, which is
                // serialized back to the caller's SendAndGetReturnEx.
                SOLTADEX.Contracts.ConnectResponseContract res = this.userHandler.OnConnect(srcID, c.MultimediaDeviceType);

                return CompactObjectSerializer.Instance().Serialize<SOLTADEX.Contracts.ConnectResponseContract>(res);
            }

            if (infoType == this.infoTypes.QueryDeviceInfo)
            {
                SOLTADEX.Contracts.CommandOrQueryContract dsCtr = CompactObjectSerializer.Instance().Deserialize<SOLTADEX.Contracts.CommandOrQueryContract>(requestData, 0);
                // Returns the handler's bytes unchanged, which the querying side receives as the
                // result of QueryDevice.
                return this.userHandler.OnQuery(srcID, dsCtr.MultimediaDeviceType, dsCtr.CommandType, dsCtr.Command);
            }

            if (infoType == this.infoTypes.QueryInitializeFinished)
            {
                // Always answers true, as the single byte BitConverter produces for a bool.
                return BitConverter.GetBytes(true);
            }

            return null;
        }

        public byte[] HandleUnsupportedQuery(int infoType, byte[] requestData)
        {
            // Returns null for every type, so requests that reach this method get an empty reply.
            return null;
        }
        #endregion

        #region internal method
        /// <summary>
        /// 是否与配置中的系统标识一致。
        /// </summary>
        /// <param name="systemToken"></param>
        /// <returns></returns>
        public bool MatchesSystemToken(string systemToken)
        {
            // Ordinal string equality against the token in the loaded configuration, which must be
            // set before this is called.
            bool exit = this.configuration.SystemToken == systemToken;

            return exit;
        }

        /// <summary>
        /// 触发就绪事件。
        /// </summary>
        /// <param name="state"></param>
        private void TriggerReady(object state)
        {
            // Subscriber exceptions are caught and logged, not rethrown; the object parameter
            // matches the System.Threading.TimerCallback signature.
            try
            {
                if (this.Ready != null)
                {
                    this.Ready();
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ResourceStringLoader.LoadResourceString(15730), ErrorLevel.Standard);
            }

        }

        #endregion
    }

}
