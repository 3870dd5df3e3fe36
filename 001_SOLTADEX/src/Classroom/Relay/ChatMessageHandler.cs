/*
 * Routes messages that clients send to the server: it records contacts, keeps chat group
 * membership, passes courseware-loaded notices on, and forwards audio, camera and desktop frames
 * to one user or to every member of a group. Initialize must run first, because it stores the
 * shared connection, info-type table and indexes and hooks the session manager's join and leave
 * callbacks. HandleInformation and HandleQuery compare the incoming info type against the table in
 * order, and CanHandle decides which types reach them. An optional guest filter can drop
 * point-to-point frames or shrink broadcast recipient lists. Subscribers to three callback fields
 * hear about group joins, group exits and frame sends that return false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ESBasic;
using SOLTADEX;
using SOLTADEX.Contracts;
using SOLTADEX.Server;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application;
using ChatService;
using ChatService.Storage;
using CoursewareSync;
using Indexing;
using DeviceAccess;
using Infrastructure;
using Resources;
using Handling;
using InformationHandling;

namespace Classroom.Relay
{ 
    /// <summary>
    /// Server-side handler for one connection's info types. It adds group membership, per-device
    /// frame forwarding and subscribable callbacks to the ClientBase members.
    /// </summary>
    class ChatMessageHandler : ClientBase, IInformationHandler
    {
        /// <summary>
        /// Connection whose sender and session management every outgoing message and online check
        /// uses. It stays null until Initialize runs.
        /// </summary>
        private ChatConnection server;
        /// <summary>
        /// A fresh default configuration that Initialize replaces with the one it is given.
        /// GetConfiguration queries copy whichever instance is current.
        /// </summary>
        private SOLTADEXConfiguration managedSOLTADEXConfig = new SOLTADEXConfiguration();
        private SOLTADEXInfoTypes soltadexInfoTypes;
        private ContactIndex contactIndex;
        /// <summary>
        /// Created with the handler, so it exists before Initialize. Initialize binds it to the
        /// connection and registers this handler's join and leave callbacks, and from then on it is
        /// the source of truth for chat group subscribers.
        /// </summary>
        private ChatSessionManager chatSessionManager = new ChatSessionManager();
        private PaintWorkManager paintWorkManager;
        private CoursewareIndex coursewareIndex;
        /// <summary>
        /// Optional. While it is null no frame is dropped and broadcast lists are used unchanged.
        /// </summary>
        private IGuestFilter guestFilter;

        /// <summary>
        /// Raised from SendFrame when the sender reports false, with the device type, source user
        /// and destination user.
        /// </summary>
        private ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, string, string> frameSent;
        private ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> chatGroupJoined;
        private ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> chatGroupExited;

        public IGuestFilter GetGuestFilter()
        {
            return this.guestFilter;
        }

        /// <summary>
        /// Can be swapped at any time. Every frame branch reads the field again for each message,
        /// so a new filter applies from the next frame.
        /// </summary>
        public void SetGuestFilter(IGuestFilter value)
        {
            this.guestFilter = value;
        }

        /// <summary>
        /// Adds a subscriber without a lock: it builds the combined delegate from a snapshot and
        /// publishes it only if the field still holds that snapshot. If another thread changed the
        /// field in between, the loop repeats with the new value, so no concurrent add or remove is
        /// lost.
        /// </summary>
        public void AddFrameSent(ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, string, string> value)
        {
            ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, string, string> comparand, value2;
            do
            {
                comparand = this.frameSent;
                value2 = (ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, string, string>)Delegate.Combine(comparand, value);
            }
            while (System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, string, string>>(ref this.frameSent, value2, comparand) != comparand);
        }

        /// <summary>
        /// Uses the same compare-and-swap loop as the add method. If the delegate is not in the
        /// list, Delegate.Remove returns the list unchanged and the swap still succeeds, so
        /// removing an unknown handler is harmless.
        /// </summary>
        public void RemoveFrameSent(ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, string, string> value)
        {
            ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, string, string> comparand, value2;
            do
            {
                comparand = this.frameSent;
                value2 = (ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, string, string>)Delegate.Remove(comparand, value);
            }
            while (System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<SOLTADEX.MultimediaDeviceType, string, string>>(ref this.frameSent, value2, comparand) != comparand);
        }

        /// <summary>
        /// Compare-and-swap add for the join callback. It follows the same retry rule as
        /// AddFrameSent.
        /// </summary>
        public void AddChatGroupJoined(ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> value)
        {
            ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> comparand, value2;
            do
            {
                comparand = this.chatGroupJoined;
                value2 = (ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string>)Delegate.Combine(comparand, value);
            }
            while (System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string>>(ref this.chatGroupJoined, value2, comparand) != comparand);
        }

        /// <summary>
        /// Compare-and-swap removal for the join callback. A handler that is not subscribed leaves
        /// the list as it was.
        /// </summary>
        public void RemoveChatGroupJoined(ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> value)
        {
            ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> comparand, value2;
            do
            {
                comparand = this.chatGroupJoined;
                value2 = (ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string>)Delegate.Remove(comparand, value);
            }
            while (System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string>>(ref this.chatGroupJoined, value2, comparand) != comparand);
        }

        /// <summary>
        /// Compare-and-swap add for the exit callback. A delegate added twice is called twice.
        /// </summary>
        public void AddChatGroupExited(ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> value)
        {
            ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> comparand, value2;
            do
            {
                comparand = this.chatGroupExited;
                value2 = (ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string>)Delegate.Combine(comparand, value);
            }
            while (System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string>>(ref this.chatGroupExited, value2, comparand) != comparand);
        }

        /// <summary>
        /// Compare-and-swap removal for the exit callback. When the last handler goes, the field
        /// becomes null and no exit callback is raised.
        /// </summary>
        public void RemoveChatGroupExited(ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> value)
        {
            ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> comparand, value2;
            do
            {
                comparand = this.chatGroupExited;
                value2 = (ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string>)Delegate.Remove(comparand, value);
            }
            while (System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string>>(ref this.chatGroupExited, value2, comparand) != comparand);
        }

        /// <summary>
        /// Must be called once before any message or query is handled, because every branch below
        /// reads the fields stored here. It also wires the session manager, so calling it again
        /// would register the two membership callbacks a second time.
        /// </summary>
        public void Initialize(ChatConnection server, SOLTADEXInfoTypes soltadexInfoTypes, SOLTADEXConfiguration managedSOLTADEXConfig, ContactIndex contactIndex, PaintWorkManager paintWorkManager, CoursewareIndex coursewareIndex)
        {
            this.server = server;
            this.soltadexInfoTypes = soltadexInfoTypes;
            this.managedSOLTADEXConfig = managedSOLTADEXConfig;
            this.contactIndex = contactIndex;
            this.paintWorkManager = paintWorkManager;
            this.coursewareIndex = coursewareIndex;

            // Binding comes before the handlers are added, so the manager already has the
            // connection when a callback fires.
            this.chatSessionManager.BindConnection(this.server);
            // Leave notices are broadcast on the thread that raised them. Join notices go through
            // OnUserJoinedChatGroup, which moves the work to the thread pool.
            this.chatSessionManager.AddUserLeftHandler(new ESBasic.CbGeneric<string, string, List<string>, SOLTADEX.Contracts.ChatType>(this.NotifyGroupUserLeaveBroadcast));
            this.chatSessionManager.AddUserJoinedHandler(new ESBasic.CbGeneric<string, string, List<string>, SOLTADEX.Contracts.ChatType>(this.OnUserJoinedChatGroup));
        }

        /// <summary>
        /// Reads from the same manager that RequestJoinChatGroup and ExitChatGroup change, so it
        /// reflects the latest subscribe or unsubscribe.
        /// </summary>
        public List<string> FindChatGroupMembers(SOLTADEX.Contracts.ChatType chatType, string groupID)
        {
            return this.chatSessionManager.GetSubscribers(chatType, groupID);
        }

        private void OnUserJoinedChatGroup(string senderUserID, string groupID, List<string> groupMemberList, SOLTADEX.Contracts.ChatType chatType)
        {
            // Runs the broadcast on the thread pool, so the caller of the manager's join callback
            // does not wait for the sends. The member list is still the same object when the task
            // runs.
            Task.Run(() => this.NotifyGroupUserJoinBroadcast(senderUserID, groupID, groupMemberList, chatType));
        }

        /// <summary>
        /// Raises chatGroupJoined first and then sends one JoinChatGroupNotify to each listed
        /// member. The contract is serialized once and the same bytes go to every recipient.
        /// </summary>
        private void NotifyGroupUserJoinBroadcast(string senderUserID, string groupID, List<string> groupMemberList, SOLTADEX.Contracts.ChatType chatType)
        {
            if (this.chatGroupJoined != null)
            {
                this.chatGroupJoined(chatType, groupID, senderUserID);
            }

            ChatGroupNotifyContract notifyContract = new ChatGroupNotifyContract(groupID, senderUserID, chatType);
            byte[] bytes2Send = ObjectSerializer.DefaultSerializer().Serialize<ChatGroupNotifyContract>(notifyContract);

            foreach (string member in groupMemberList)
            {
                if (member == groupID)
                {
                    continue;
                }

                // The true argument and the Continue busy action are passed the same way in the
                // leave broadcast.
                this.server.GetServerSender().Send(member, this.soltadexInfoTypes.JoinChatGroupNotify, bytes2Send, true, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        /// <summary>
        /// Mirror of the join broadcast with ExitChatGroupNotify. It runs synchronously because the
        /// manager's leave callback calls it directly.
        /// </summary>
        private void NotifyGroupUserLeaveBroadcast(string senderUserID, string groupID, List<string> groupMemberList, SOLTADEX.Contracts.ChatType chatType)
        {
            if (this.chatGroupExited != null)
            {
                this.chatGroupExited(chatType, groupID, senderUserID);
            }
            ChatGroupNotifyContract notifyContract = new ChatGroupNotifyContract(groupID, senderUserID, chatType);
            byte[] bytes2Send = ObjectSerializer.DefaultSerializer().Serialize<ChatGroupNotifyContract>(notifyContract);

            foreach (string member in groupMemberList)
            {
                bool isSender = member == groupID;
                if(isSender)
                {
                    continue;
                }
                this.server.GetServerSender().Send(member, this.soltadexInfoTypes.ExitChatGroupNotify, bytes2Send, true, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        /// <summary>
        /// Checks the info type against each known type in turn and handles only the first match.
        /// Types that match none of them are ignored without an error, and most branches start by
        /// deserializing objDataBytes into the contract that type expects.
        /// </summary>
        public void HandleInformation(string fromUserID, int infoType, byte[] objDataBytes)
        {
            bool isSessionBuilt = infoType == this.soltadexInfoTypes.SessionBuilt;
            if (isSessionBuilt)
            {
                SessionBuiltContract sessionInfo = ObjectSerializer.DefaultSerializer().Deserialize<SessionBuiltContract>(objDataBytes, 0);
                // The sender always gains the destination as a contact. The reverse link is added
                // only when the destination is online, so a session built toward an offline user
                // is one-sided.
                this.contactIndex.AddContact(fromUserID, sessionInfo.DestUserID);

                bool isLeaveUserOnLine = this.server.GetSessionManagement().IsUserOnLine(sessionInfo.DestUserID);
                if (!isLeaveUserOnLine)
                {
                    return;
                }
                this.contactIndex.AddContact(sessionInfo.DestUserID, fromUserID);

                return;
            }

            bool isExitChatGroup = infoType == this.soltadexInfoTypes.ExitChatGroup;
            if (isExitChatGroup)
            {
                ChatGroupContract chatGroupInfo = ObjectSerializer.DefaultSerializer().Deserialize<ChatGroupContract>(objDataBytes, 0);            

                // Leaving goes through the session manager. If the manager raises its leave
                // callback, exit notices are broadcast from NotifyGroupUserLeaveBroadcast.
                this.chatSessionManager.UnsubscribeUser(fromUserID, chatGroupInfo.GroupID, chatGroupInfo.ChatType);
                return;
            }

            bool isLoadCourseware = infoType == this.soltadexInfoTypes.CoursewareLoaded;
            if(isLoadCourseware)
            {
                CoursewareLoadedContract coursewareLoaded = ObjectSerializer.DefaultSerializer().Deserialize<CoursewareLoadedContract>(objDataBytes, 0);
                // The group ID and file name come from the payload, while the loader is the
                // authenticated sender.
                this.paintWorkManager.NotifyCoursewareLoaded(coursewareLoaded.GroupID, fromUserID, coursewareLoaded.CoursewareFileName);
                return;
            }

            bool isAudioFrame2 = infoType == this.soltadexInfoTypes.AudioFrameData2;
            if (isAudioFrame2)
            {
                // For the point-to-point frame types, Tag holds the destination user ID and
                // Message holds the frame bytes.
                BlobAndTagContract blobTagContract = ObjectSerializer.DefaultSerializer().Deserialize<BlobAndTagContract>(objDataBytes, 0);
                string destUserID = blobTagContract.Tag;
                // The frame is dropped only when a filter is set and returns false. With no
                // filter, everything passes.
                bool isFilter = this.guestFilter != null && !this.guestFilter.Filter(SOLTADEX.MultimediaDeviceType.Microphone, fromUserID, destUserID);
                if (isFilter)
                {
                    return;
                }
                // Audio goes straight through SendInformation as AudioFrameData with the audio
                // discard count from ServerAdvancedOptions. Unlike video, audio does not go
                // through SendFrame, so a false result here does not raise frameSent.
                this.server.GetServerSender().SendInformation(destUserID, this.soltadexInfoTypes.AudioFrameData, blobTagContract.Message, ResourceDecoder.ReadEmbeddedString(1172), fromUserID, ServerAdvancedOptions.GetInstance().UnCompletedCount4DiscardAudioFrame, false);
                return;
            }

            bool isVideoFrame2 = infoType == this.soltadexInfoTypes.VideoFrameData2;
            if (isVideoFrame2)
            {
                BlobAndTagContract blobTagContract = ObjectSerializer.DefaultSerializer().Deserialize<BlobAndTagContract>(objDataBytes, 0);
                string destUserID = blobTagContract.Tag;
                bool isFilter = this.guestFilter != null && !this.guestFilter.Filter(SOLTADEX.MultimediaDeviceType.Camera, fromUserID, destUserID);
                if (isFilter)
                {
                    return;
                }
                // Null for isKeyFrame makes SendFrame deserialize Message as a VideoFrameContract
                // to find the frame index. The relayed payload must therefore already be in that
                // format.
                this.SendFrame(SOLTADEX.MultimediaDeviceType.Camera, fromUserID, destUserID, null, blobTagContract.Message);
                return;
            }

            bool isVideoFrame3 = infoType == this.soltadexInfoTypes.VideoFrameData3;
            if (isVideoFrame3)
            {
                BlobAndTagContract blobTagContract = ObjectSerializer.DefaultSerializer().Deserialize<BlobAndTagContract>(objDataBytes, 0);
                string destUserID = blobTagContract.Tag;
                bool isFilter = this.guestFilter != null && !this.guestFilter.Filter(SOLTADEX.MultimediaDeviceType.Desktop, fromUserID, destUserID);
                if (isFilter)
                {
                    return;
                }
                // Same path as camera frames, but SendFrame selects the desktop tag and discard
                // count.
                this.SendFrame(SOLTADEX.MultimediaDeviceType.Desktop, fromUserID, destUserID, null, blobTagContract.Message);
                return;
            }

            bool isAudioFrame2Broadcast = infoType == this.soltadexInfoTypes.AudioFrameData2Broadcast;
            if (isAudioFrame2Broadcast)
            {
                BlobAndTagContract blobTagContract = ObjectSerializer.DefaultSerializer().Deserialize<BlobAndTagContract>(objDataBytes, 0);
                // In the broadcast form, Tag holds the group ID rather than a user. Recipients
                // come from the courseware index, not from the chat session manager.
                string groupID = blobTagContract.Tag;
                List<string> groupMemberList = this.coursewareIndex.GetMembersInChatGroup(groupID);
                if (this.guestFilter != null)
                {
                    // The filter returns a new recipient list for the broadcast instead of a yes
                    // or no per user.
                    groupMemberList = this.guestFilter.Filter4Broadcast(SOLTADEX.MultimediaDeviceType.Microphone, fromUserID, groupMemberList);
                }

                foreach (string member in groupMemberList)
                {
                    // The sender is skipped, so a speaker does not receive their own audio.
                    bool isOwn = member == fromUserID;
                    if (isOwn)
                    {
                        continue;
                    }
                    this.server.GetServerSender().SendInformation(member, this.soltadexInfoTypes.AudioFrameData, blobTagContract.Message, ResourceDecoder.ReadEmbeddedString(1172), fromUserID, ServerAdvancedOptions.GetInstance().UnCompletedCount4DiscardAudioFrame, false);
                }
                return;
            }

            bool isVideoFrame2Broadcast = infoType == this.soltadexInfoTypes.VideoFrameData2Broadcast;
            if (isVideoFrame2Broadcast)
            {
                // Broadcast frames arrive as a BroadcastVideoFrameContract carrying the group ID.
                // They are rebuilt as a camera VideoFrameContract and serialized once, and the
                // same bytes are sent to every member.
                BroadcastVideoFrameContract broadcastFrame = ObjectSerializer.DefaultSerializer().Deserialize<BroadcastVideoFrameContract>(objDataBytes, 0);
                VideoFrameContract frame = new VideoFrameContract(SOLTADEX.MultimediaDeviceType.Camera, broadcastFrame.FrameIndex, broadcastFrame.VideoQuality, broadcastFrame.FrameData);
                byte[] frameBytes = ObjectSerializer.DefaultSerializer().Serialize<VideoFrameContract>(frame);
                List<string> groupMemberList = this.coursewareIndex.GetMembersInChatGroup(broadcastFrame.GroupID);
                if (this.guestFilter != null)
                {
                    groupMemberList = this.guestFilter.Filter4Broadcast(SOLTADEX.MultimediaDeviceType.Camera, fromUserID, groupMemberList);
                }

                foreach (string member in groupMemberList)
                {
                    bool isOwn = member == fromUserID;
                    if (isOwn)
                    {
                        continue;
                    }
                    // The key-frame flag is worked out once from the frame index and passed in, so
                    // SendFrame does not deserialize the bytes for each recipient. For example, a
                    // frame with index 0 is sent to all members as a key frame, and index 5 is
                    // not.
                    this.SendFrame(SOLTADEX.MultimediaDeviceType.Camera, fromUserID, member, frame.FrameIndex == 0, frameBytes);
                }
                return;
            }

            bool isVideoFrame3Broadcast = infoType == this.soltadexInfoTypes.VideoFrameData3Broadcast;
            if (isVideoFrame3Broadcast)
            {
                BroadcastVideoFrameContract broadcastFrame = ObjectSerializer.DefaultSerializer().Deserialize<BroadcastVideoFrameContract>(objDataBytes, 0);
                // Desktop variant of the broadcast above. Only the device type in the rebuilt
                // contract, the filter call and SendFrame's choice of tag and discard count
                // differ.
                VideoFrameContract frame = new VideoFrameContract(SOLTADEX.MultimediaDeviceType.Desktop, broadcastFrame.FrameIndex, broadcastFrame.VideoQuality, broadcastFrame.FrameData);
                byte[] frameBytes = ObjectSerializer.DefaultSerializer().Serialize<VideoFrameContract>(frame);
                List<string> groupMemberList = this.coursewareIndex.GetMembersInChatGroup(broadcastFrame.GroupID);
                if (this.guestFilter != null)
                {
                    groupMemberList = this.guestFilter.Filter4Broadcast(SOLTADEX.MultimediaDeviceType.Desktop, fromUserID, groupMemberList);
                }

                foreach (string member in groupMemberList)
                {
                    bool isOwn = member == fromUserID;
                    if (isOwn)
                    {
                        continue;
                    }
                    this.SendFrame(SOLTADEX.MultimediaDeviceType.Desktop, fromUserID, member, frame.FrameIndex == 0, frameBytes);
                }
                return;
            }
        }

        /// <summary>
        /// Shared video send path. The device type picks the tag and discard count: Camera uses the
        /// video count, and any other type uses the desktop count. isKeyFrame may be given by the
        /// caller or left null to be read from the frame bytes.
        /// </summary>
        private void SendFrame(SOLTADEX.MultimediaDeviceType deviceType, string fromUserID, string destUserID, bool? isKeyFrame, byte[] frameBytes)
        {
            string tag = deviceType == SOLTADEX.MultimediaDeviceType.Camera ? ResourceDecoder.ReadEmbeddedString(1240) : ResourceDecoder.ReadEmbeddedString(1204);
            int unCompletedCount = deviceType == SOLTADEX.MultimediaDeviceType.Camera ? ServerAdvancedOptions.GetInstance().UnCompletedCount4DiscardVideoFrame : ServerAdvancedOptions.GetInstance().UnCompletedCount4DiscardDesktopFrame;
            if (!isKeyFrame.HasValue)
            {
                VideoFrameContract frame = ObjectSerializer.DefaultSerializer().Deserialize<VideoFrameContract>(frameBytes, 0);
                // A frame counts as a key frame only when its index is 0.
                isKeyFrame = frame.FrameIndex == 0;
            }

            // The final argument is true for non-key frames and false for key frames. That is the
            // only per-frame difference in the call.
            bool sent = this.server.GetServerSender().SendInformation(destUserID, this.soltadexInfoTypes.VideoFrameData, frameBytes, tag, fromUserID, unCompletedCount, !isKeyFrame.Value);
            // Subscribers hear only about sends that return false. Successful sends raise nothing.
            if (!sent)
            {
                if (this.frameSent != null)
                {
                    this.frameSent(deviceType, fromUserID, destUserID);
                }
            }
        }

        /// <summary>
        /// Answers request-response queries in the same first-match style and returns serialized
        /// bytes. An info type that matches none of the four branches returns null.
        /// </summary>
        public byte[] HandleQuery(string fromUserID, int infoType, byte[] objDataBytes)
        {
            bool isGetChatGroupMembers = infoType == this.soltadexInfoTypes.GetChatGroupMembers;
            if (isGetChatGroupMembers)
            {
                ChatGroupContract chatInfo = ObjectSerializer.DefaultSerializer().Deserialize<ChatGroupContract>(objDataBytes, 0);

                // Returns the manager's current subscriber list for the requested chat type and
                // group.
                List<string> members = this.chatSessionManager.GetSubscribers(chatInfo.ChatType, chatInfo.GroupID);
                return ObjectSerializer.DefaultSerializer().Serialize<List<string>>(members);
            }

            bool requestToTalk = infoType == this.soltadexInfoTypes.RequestJoinChatGroup;
            if (requestToTalk)
            {
                ChatGroupContract chatGroup = ObjectSerializer.DefaultSerializer().Deserialize<ChatGroupContract>(objDataBytes, 0);

                // Subscribing returns the member list, which goes back to the requester. The
                // manager's join callback then drives the asynchronous join broadcast to the other
                // members.
                List<string> memberList = this.chatSessionManager.SubscribeUser(fromUserID, chatGroup.GroupID, chatGroup.ChatType);

                return ObjectSerializer.DefaultSerializer().Serialize<List<string>>(memberList);
            }
            
            bool isGetConfiguration = infoType == this.soltadexInfoTypes.GetConfiguration;
            if(isGetConfiguration)
            {
                // A new contract is built from the current configuration on every query, and its
                // Code is set to the MD5 string of the requesting user's ID, so each user gets a
                // different code.
                SOLTADEXConfigurationContract config = new SOLTADEXConfigurationContract(this.managedSOLTADEXConfig);
                config.Code = ESBasic.Security.SecurityHelper.MD5String(fromUserID);
                return ObjectSerializer.DefaultSerializer().Serialize<SOLTADEXConfigurationContract>(config);
            }

            bool isGetAuthorization = infoType == this.soltadexInfoTypes.GetAuthorization;
            if(isGetAuthorization)//获取授权信息
            {
                // Authorization data is read from the machine on every query. Nothing is cached in
                // this handler.
                AuthorizationContract auth = new AuthorizationContract(PermissionGate.ReadFromMachine());
                return ObjectSerializer.DefaultSerializer().Serialize<AuthorizationContract>(auth);
            }
            return null;
        }

        /// <summary>
        /// Accepts any type in the info-type table except GetWhiteboardWork. That type is rejected
        /// even though the table contains it, so it never reaches HandleInformation or HandleQuery
        /// through this check.
        /// </summary>
        public bool CanHandle(int infoType)
        {
            bool contain = this.soltadexInfoTypes.Contains(infoType);
            bool isWork = infoType == this.soltadexInfoTypes.GetWhiteboardWork;
            return contain && (!isWork);
        }
    }
}
