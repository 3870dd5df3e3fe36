/*
 * Keeps a client-side cache of group information keyed by group ID, sends group requests to the
 * server, and applies incoming server notifications to that cache before calling registered
 * callbacks. The four Set methods and then Initialize must run before use, since every request
 * method uses the stored dispatcher, sender and message type room without null checks. Initialize
 * hooks connection interruption, which empties the cache, so later cache-first reads go back to
 * the server. Outgoing group requests carry the group ID passed through PrefixHelper.AddPrefix as
 * their communication object ID. RequestGroup, ListMyGroups and ListOnlineMembers use
 * channelSender.Query and parse the returned message's body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESBasic;
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Communication.Plus.Application.DynamicGroup;
using SOLTADEX.Communication.Basic;
using Configuration;
using Channels2;
using ChannelRequests;
using Transport5;
using Payloads2;
using PrefixUtilities;

namespace DynamicGroupClient
{
    /// <summary>
    /// 组群客户端
    /// </summary>
    internal class GroupManager : ClientBase
    {
        #region 内部实现

        #region 保存的本地信息

        /// <summary>
        /// Filled by JoinGroup, RequestGroup, RegisterGroup and NotifyGroupCreated, and emptied by
        /// ClearGroupCache and connection interruption; the member lists inside cached entries are
        /// changed in place by notifications and by RecruitMembers and RemoveMembers.
        /// </summary>
        private SafeDictionary<string, GroupInformation> groups = new SafeDictionary<string, GroupInformation>(); //以GroupId为key        
        /// <summary>
        /// Last join/quit state delivered per user: true after a join callback, false after a quit
        /// callback; HandleGroupJoin and HandleGroupQuit read it to drop a repeat of the same
        /// state.
        /// </summary>
        private ObjectManager<string, bool> testConnectionClients = new ObjectManager<string, bool>();
        #endregion //保存的本地信息

        /// <summary>
        /// These four references stay null until their setters run; the request methods dereference
        /// them directly.
        /// </summary>
        private DynamicGroupMessageTypeRoom messageTypeRoom;
        /// <summary>
        /// Used only by Initialize to subscribe to ConnectionInterrupted, so SetClient must be
        /// called before Initialize.
        /// </summary>
        private ChannelSettings client;
        private ChannelSender channelSender;
        private ContractDispatcher contractDispatcher;

        /// <summary>
        /// Each handler field is a combined delegate: the Add methods append with += and the Remove
        /// methods detach with -=, and each Notify or Handle method checks for null before
        /// invoking, so no registration is required.
        /// </summary>
        private CbGeneric<string> groupQuitHandler;
        private CbGeneric<string> groupJoinHandler;
        private CbGeneric<string, string> memberJoinedHandler;
        private CbGeneric<string, string> memberLeftHandler;
        private CbGeneric<string, List<string>, string> membersAddedHandler;
        private CbGeneric<string, List<string>, string> membersRemovedHandler;
        private CbGeneric<GroupInformation, string> groupCreatedHandler;
        private CbGeneric<string, string> groupRemovedHandler;
        private CbGeneric<GroupInformation, string> groupRegisteredHandler;
        private CbGeneric<string, string, string> groupMessageHandler;

        /// <summary>
        /// Set only by Initialize and reported by IsReady; it does not show whether the setters
        /// have run.
        /// </summary>
        private bool initiated = false;
        private string currentUserId;

        public void SetMessageTypeRoom(DynamicGroupMessageTypeRoom msgTypeRoom)
        {
            this.messageTypeRoom = msgTypeRoom;
        }

        public void SetClient(ChannelSettings client)
        {
            this.client = client;
        }

        public void SetChannelSender(ChannelSender sender)
        {
            this.channelSender = sender;
        }

        public void SetContractDispatcher(ContractDispatcher dispatcher)
        {
            this.contractDispatcher = dispatcher;
        }

        #region 回调注册

        /// <summary>
        /// Raised by NotifyBroadcast with its five arguments passed through unchanged.
        /// </summary>
        public event CbGeneric<string, string, int, byte[], string> BroadcastReceived;

        public void AddGroupQuitHandler(CbGeneric<string> handler)
        {
            this.groupQuitHandler += handler;
        }

        public void RemoveGroupQuitHandler(CbGeneric<string> handler)
        {
            this.groupQuitHandler -= handler;
        }

        public void AddGroupJoinHandler(CbGeneric<string> handler)
        {
            this.groupJoinHandler += handler;
        }

        public void RemoveGroupJoinHandler(CbGeneric<string> handler)
        {
            this.groupJoinHandler -= handler;
        }

        public void AddMemberJoinedHandler(CbGeneric<string, string> handler)
        {
            this.memberJoinedHandler += handler;
        }

        public void RemoveMemberJoinedHandler(CbGeneric<string, string> handler)
        {
            this.memberJoinedHandler -= handler;
        }

        public void AddMemberLeftHandler(CbGeneric<string, string> handler)
        {
            this.memberLeftHandler += handler;
        }

        public void RemoveMemberLeftHandler(CbGeneric<string, string> handler)
        {
            this.memberLeftHandler -= handler;
        }

        public void AddMembersAddedHandler(CbGeneric<string, List<string>, string> handler)
        {
            this.membersAddedHandler += handler;
        }

        public void RemoveMembersAddedHandler(CbGeneric<string, List<string>, string> handler)
        {
            this.membersAddedHandler -= handler;
        }

        public void AddMembersRemovedHandler(CbGeneric<string, List<string>, string> handler)
        {
            this.membersRemovedHandler += handler;
        }

        public void RemoveMembersRemovedHandler(CbGeneric<string, List<string>, string> handler)
        {
            this.membersRemovedHandler -= handler;
        }

        public void AddGroupCreatedHandler(CbGeneric<GroupInformation, string> handler)
        {
            this.groupCreatedHandler += handler;
        }

        public void RemoveGroupCreatedHandler(CbGeneric<GroupInformation, string> handler)
        {
            this.groupCreatedHandler -= handler;
        }

        public void AddGroupRemovedHandler(CbGeneric<string, string> handler)
        {
            this.groupRemovedHandler += handler;
        }

        public void RemoveGroupRemovedHandler(CbGeneric<string, string> handler)
        {
            this.groupRemovedHandler -= handler;
        }

        public void AddGroupRegisteredHandler(CbGeneric<GroupInformation, string> handler)
        {
            this.groupRegisteredHandler += handler;
        }

        public void RemoveGroupRegisteredHandler(CbGeneric<GroupInformation, string> handler)
        {
            this.groupRegisteredHandler -= handler;
        }

        public void AddGroupMessageHandler(CbGeneric<string, string, string> handler)
        {
            this.groupMessageHandler += handler;
        }

        public void RemoveGroupMessageHandler(CbGeneric<string, string, string> handler)
        {
            this.groupMessageHandler -= handler;
        }

        #endregion //回调注册

        #region 处理回调消息

        internal void NotifyBroadcast(string groupId, string senderId, int objType, byte[] objBytes, string communicationObjId)
        {
            if (null != BroadcastReceived)
            {
                BroadcastReceived(groupId, senderId, objType, objBytes, communicationObjId);
            }
        }

        /// <summary>
        /// 收到新的群Tag
        /// </summary>
        internal void NotifyGroupMessage(string groupId, string tag, string packedCommObjId)
        {
            // The tag is stored only if the group is already cached; the handler below still fires
            // for a group that is not cached.
            GroupInformation group = groups.Get(groupId);
            if (null != group)
            {
                group.Tag = tag;
            }
            if (null != groupMessageHandler)
            {
                groupMessageHandler(groupId, tag, packedCommObjId);
            }
        }

        /// <summary>
        /// 自己入群
        /// </summary>
        /// <param name="groupInfo"></param>
        /// <param name="userId"></param>
        internal void RegisterGroup(GroupInformation groupInfo, string userId)
        {
            // The group arriving here is cached before the registered handler sees it, so the
            // handler can already read it through GetGroup with cache-first set.
            groups.Add(groupInfo.ID, groupInfo);
            if (null != groupRegisteredHandler)
            {
                groupRegisteredHandler(groupInfo, userId);
            }
        }

        /// <summary>
        /// 有群成員加入
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="senderId"></param>
        internal void NotifyMemberJoined(string groupId, string senderId)
        {
            // An uncached group gets no update, but the handler is still called.
            GroupInformation group = groups.Get(groupId);
            if (null != group)
            {
                // Unlike NotifyMembersAdded, no Contains check is made here before adding the ID.
                group.Members.Add(senderId);
            }
            if (null != memberJoinedHandler)
            { //先更新本地信息，再回调事件
                memberJoinedHandler(groupId, senderId);
            }
        }

        /// <summary>
        /// 有成員退出
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="senderId"></param>
        internal void NotifyMemberLeft(string groupId, string senderId)
        {
            // As with joins, an uncached group skips the update while the handler still fires.
            GroupInformation group = groups.Get(groupId);
            if (null != group)
            {
                group.Members.Remove(senderId);
            }
            if (null != memberLeftHandler)
            { //先更新本地信息，再回调事件
                memberLeftHandler(groupId, senderId);
            }
        }

        /// <summary>
        /// 增加新群员（人工增加，不是自己加入）
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="userIds"></param>
        /// <param name="packedCommObjId"></param>
        internal void NotifyMembersAdded(string groupId, List<string> userIds, string packedCommObjId)
        {
            GroupInformation group = groups.Get(groupId);
            if (null != group)
            {
                // Only IDs not yet cached are appended, so one that RecruitMembers already added
                // is kept once. The handler receives the server's list itself, not a copy.
                foreach (string userId in userIds)
                {
                    if (!group.Members.Contains(userId))
                    {
                        group.Members.Add(userId);
                    }
                }
            }
            if (null != membersAddedHandler)
            {
                membersAddedHandler(groupId, userIds, packedCommObjId);
            }
        }

        /// <summary>
        /// 有群员被人为退出（人工移除, 不是主动退出）
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="userIds"></param>
        /// <param name="packedCommObjId"></param>
        internal void NotifyMembersRemoved(string groupId, List<string> userIds, string packedCommObjId)
        {
            GroupInformation group = groups.Get(groupId);
            if (null != group)
            {
                // Each listed ID is removed from the cached member list; the handler then receives
                // the same list object.
                foreach (string id in userIds)
                {
                    group.Members.Remove(id);
                }
            }
            if (null != membersRemovedHandler)
            {
                membersRemovedHandler(groupId, userIds, packedCommObjId);
            }
        }

        /// <summary>
        /// 收到新的群信息
        /// </summary>
        /// <param name="groupInfo"></param>
        /// <param name="packedCommObjId"></param>
        internal void NotifyGroupCreated(GroupInformation groupInfo, string packedCommObjId)
        {
            // The server's object itself goes into the cache under its own ID before the handler
            // runs.
            groups.Add(groupInfo.ID, groupInfo);
            if (null != groupCreatedHandler)
            {
                groupCreatedHandler(groupInfo, packedCommObjId);
            }
        }

        internal void RemoveGroupLocal(string groupId, string packedCommObjId)
        {
            // Removing first means the handler already sees the group gone from the cache.
            groups.Remove(groupId);
            if (null != groupRemovedHandler)
            {
                groupRemovedHandler(groupId, packedCommObjId);
            }
        }

        internal void HandleGroupQuit(string userId)
        {
            // Returns early when the stored state is already false; for example, a second quit for
            // a user whose last delivered state was a quit calls no handler. A user with no entry,
            // or whose last state was a join, reaches the handler.
            if (testConnectionClients.Contains(userId))
            {
                if (!testConnectionClients.Get(userId))
                {
                    return;
                }
            }
            testConnectionClients.Add(userId, false);
            if (null != groupQuitHandler)
            {
                groupQuitHandler(userId);
            }
        }

        internal void HandleGroupJoin(string userId)
        {
            // Mirror of HandleGroupQuit: a join is dropped only when the stored state for that
            // user is already true.
            if (testConnectionClients.Contains(userId))
            {
                if (testConnectionClients.Get(userId))
                {
                    return;
                }
            }
            testConnectionClients.Add(userId, true);
            if (null != groupJoinHandler)
            {
                groupJoinHandler(userId);
            }
        }

        #endregion //处理回调消息

        #endregion //内部实现

        public bool IsReady()
        {
            return this.initiated;
        }

        /// <summary>
        /// Each call subscribes client_ConnectionInterrupted again, so calling it twice makes one
        /// interruption clear the cache twice.
        /// </summary>
        public void Initialize(string userId)
        {
            this.currentUserId = userId;
            this.client.ConnectionInterrupted += new CbGeneric(client_ConnectionInterrupted);
            this.initiated = true;
        }

        private void client_ConnectionInterrupted()
        {
            // After this, GetGroup with cache-first falls back to a server query and JoinGroup
            // fetches the group again.
            this.groups.Clear();
        }

        /// <summary>
        /// 进群
        /// </summary>
        /// <param name="groupId">Group ID</param>
        public void JoinGroup(string groupId)
        {
            // The join request goes out first; only then is the group fetched if it is not already
            // cached.
            string packedCommObjId = PrefixHelper.AddPrefix(groupId);
            Message callContact = contractDispatcher.CreateMessage<GroupContract>(this.currentUserId, messageTypeRoom.JoinGroup, new GroupContract(groupId), packedCommObjId);
            channelSender.Send(callContact, true, ActionTypeOnChannelIsBusy.Continue);

            if (!this.groups.Contains(groupId))
            {
                // RequestGroup performs a synchronous query and also caches the result under the
                // ID from the reply.
                GroupInformation groupInfo = this.RequestGroup(groupId);
                this.groups.Add(groupId, groupInfo);
            }
        }

        /// <summary>
        /// 退群：永远有效。
        /// </summary>
        public void QuitGroup(string groupId)
        {
            // The cached group is dropped before sending, so locally the quit takes effect
            // whatever Send does.
            this.groups.Remove(groupId);

            string packedCommObjId = PrefixHelper.AddPrefix(groupId);
            Message callContact = contractDispatcher.CreateMessage<GroupContract>(this.currentUserId, messageTypeRoom.QuitGroup, new GroupContract(groupId), packedCommObjId);
            channelSender.Send(callContact, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// 拉入群
        /// </summary>
        public void RecruitMembers(string groupId, List<string> userIds)
        {
            string packedCommObjId = PrefixHelper.AddPrefix(groupId);
            // The current user is passed both as the message sender and inside the contract as the
            // operator.
            Message callContact = contractDispatcher.CreateMessage<RecruitOrFireContract>(this.currentUserId, messageTypeRoom.PullIntoGroup, new RecruitOrFireContract(groupId, userIds, this.currentUserId), packedCommObjId);
            channelSender.Send(callContact, true, ActionTypeOnChannelIsBusy.Continue);

            GroupInformation groupInfo = groups.Get(groupId);
            if (null != groupInfo)
            {
                // IDs are appended with no duplicate check; when the server's NotifyMembersAdded
                // arrives later, the IDs already present here are skipped.
                groupInfo.Members.AddRange(userIds);
            }
        }

        /// <summary>
        /// 移出群
        /// </summary>
        public void RemoveMembers(string groupId, List<string> userIds)
        {
            string packedCommObjId = PrefixHelper.AddPrefix(groupId);
            Message callContact = contractDispatcher.CreateMessage<RecruitOrFireContract>(this.currentUserId, messageTypeRoom.RemoveFromGroup, new RecruitOrFireContract(groupId, userIds, this.currentUserId), packedCommObjId);
            channelSender.Send(callContact, true, ActionTypeOnChannelIsBusy.Continue);

            // Fired members are removed from the cache right away; a later NotifyMembersRemoved
            // for the same IDs calls Remove on them again.
            GroupInformation groupInfo = groups.Get(groupId);
            if (null != groupInfo)
            {
                foreach (string uid in userIds)
                {
                    groupInfo.Members.Remove(uid);
                }
            }
        }

        /// <summary>
        /// 邀请进群
        /// </summary>
        public void InviteMembers(string groupId, List<string> userIds)
        {
            string packedCommObjId = PrefixHelper.AddPrefix(groupId);
            // Unlike RecruitMembers and RemoveMembers, inviting leaves the cache untouched; any
            // membership change arrives only through later notifications.
            Message callContact = contractDispatcher.CreateMessage<RecruitOrFireContract>(this.currentUserId, messageTypeRoom.InviteJoinGroup, new RecruitOrFireContract(groupId, userIds, this.currentUserId), packedCommObjId);
            channelSender.Send(callContact, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// 获取群信息
        /// </summary>
        public GroupInformation GetGroup(string groupId, bool getFromCacheFirst)
        {
            GroupInformation groupInfo = null;
            // The cache is used only when the caller asks for it and the group is present;
            // otherwise the server is queried, which also refreshes the cache. For example,
            // getFromCacheFirst false always queries even for a cached group.
            if (getFromCacheFirst && groups.Contains(groupId))
            {
                groupInfo = groups.Get(groupId);
            }
            else
            {
                groupInfo = this.RequestGroup(groupId);
            }

            return groupInfo;
        }

        private GroupInformation RequestGroup(string groupId)
        {
            string packedCommObjId = PrefixHelper.AddPrefix(groupId);
            Message getInfoContact = contractDispatcher.CreateMessage<GroupContract>(this.currentUserId, messageTypeRoom.GetGroupInfomation, new GroupContract(groupId), packedCommObjId);
            // The request's own message type is also passed as the second argument of Query.
            Message temp = channelSender.Query(getInfoContact, messageTypeRoom.GetGroupInfomation);

            // The parsed object is returned and cached as is, so callers share the instance that
            // later notifications mutate.
            GroupInformation groupInfo = contractDispatcher.ParseBody<GroupInformation>(temp);

            // The key is the ID in the reply, not the groupId argument.
            this.groups.Add(groupInfo.ID, groupInfo);
            return groupInfo;
        }

        public List<string> ListMyGroups()
        {
            // No communication object ID and a null body are sent; the reply body is parsed as the
            // list of group IDs.
            Message callContact = contractDispatcher.CreateMessage<EmptyBody>(this.currentUserId, messageTypeRoom.GetMyGroups, null);

            Message result = channelSender.Query(callContact, this.messageTypeRoom.GetMyGroups);
            return contractDispatcher.ParseBody<List<string>>(result);
        }

        public List<string> ListOnlineMembers()
        {
            // Takes no group argument; the server's reply body is parsed into the returned list of
            // user IDs.
            Message callContact = contractDispatcher.CreateMessage<EmptyBody>(this.currentUserId, messageTypeRoom.GetOnlineGroupmates, null);

            Message result = channelSender.Query(callContact, this.messageTypeRoom.GetOnlineGroupmates);
            List<string> userIds = this.contractDispatcher.ParseBody<List<string>>(result);

            return userIds;
        }

        public void SetGroupTag(string groupId, string groupTag)
        {
            string packedCommObjId = PrefixHelper.AddPrefix(groupId);
            // The cache's Tag is not set here; it changes only when NotifyGroupMessage arrives.
            Message settingContact = contractDispatcher.CreateMessage<SetGroupTagContract>(this.currentUserId, messageTypeRoom.SetGroupTag, new SetGroupTagContract(groupId, groupTag), packedCommObjId);

            channelSender.Send(settingContact, true, ActionTypeOnChannelIsBusy.Continue);
        }

        public void ClearGroupCache()
        {
            // Same effect as a connection interruption: later cache-first reads and JoinGroup go
            // to the server.
            this.groups.Clear();
        }

        public void Broadcast(string groupId, int objType, byte[] objBytes, string communicationObjId)
        {
            // The caller's communicationObjId travels inside the payload, while the message itself
            // carries the prefixed group ID.
            BroadcastContract2 args = new BroadcastContract2(groupId, objType, objBytes, communicationObjId);
            string packedCommObjId = PrefixHelper.AddPrefix(groupId);
            Message broadcastInvokeContract = contractDispatcher.CreateMessage<BroadcastContract2>(this.currentUserId, messageTypeRoom.Broadcast, args, packedCommObjId);

            // Broadcasts use SendOrdered, while every other request here uses Send.
            channelSender.SendOrdered(broadcastInvokeContract, true, ActionTypeOnChannelIsBusy.Continue);
        }
    }
}
