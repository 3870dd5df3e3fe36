/*
 * Keeps a client-side cache of dynamic groups and exchanges group requests and notifications with
 * a server. Requests are built by rpcClient as messages that carry the session ID, most of them
 * addressed with the encoded group ID. Join, quit, pull in, remove, invite and set tag messages go
 * out through channel.Send, while lookups use channel.Query and parse the reply body. Server
 * pushes arrive through the internal Raise methods, which first patch the cached GroupInformation
 * in localGroupDict and then call the handlers registered through the Add/Remove methods. The Set
 * methods must supply messageTypeRoom, connection, channel and rpcClient before Initialize, which
 * stores the session ID and hooks connection loss so that the cache is emptied.
 */
using System.Collections.Generic;
using ESBasic;
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application.DynamicGroup;

namespace DynamicGroups
{
    internal class GroupClient : GroupServiceBase
    {
        #region field
        /// <summary>
        /// GetGroupInfomation fills this cache, and so do JoinGroup and uncached lookups through
        /// it, as do the group-created and group-updated pushes. Entries leave on QuitGroup, group
        /// deletion, ClearGroups and connection interruption.
        /// </summary>
        private SafeDictionary<string, GroupInformation> localGroupDict;//GID->GroupInformation
        /// <summary>
        /// Keyed by the ID passed to RaiseUserAdded or RaiseUserOnline: false after userAdded was
        /// raised, true after userOnline was raised; a missing entry lets either event through.
        /// </summary>
        private ObjectManager<string, bool> GCheckFlagDict;//checkFlag
        private DynamicGroupMessageTypeRoom messageTypeRoom;
        private Connection connection;
        private Channel channel;
        private ChannelBase rpcClient;
        /// <summary>
        /// The only public event; the other notifications are private delegates reached through the
        /// Add/Remove methods below.
        /// </summary>
        public event CbGeneric<string, string, int, byte[], string> BroadcastReceived;
        private CbGeneric<string> userAdded;
        private CbGeneric<string> userOnline;
        private CbGeneric<string, string> memberJoined;
        private CbGeneric<string, string> memberLeft;
        private CbGeneric<string, List<string>, string> membersAdded;
        private CbGeneric<string, List<string>, string> membersRemoved;
        private CbGeneric<GroupInformation, string> groupCreated;
        private CbGeneric<string, string> groupDeleted;
        private CbGeneric<GroupInformation, string> groupUpdated;
        private CbGeneric<string, string, string> tagChanged;

        /// <summary>
        /// Set only by Initialize and read by IsReady; no method here sets it back to false.
        /// </summary>
        private bool isUserCenterLogined = false;

        /// <summary>
        /// Passed to every rpcClient.CreateMessage call; it is null until Initialize runs.
        /// </summary>
        private string mainSessionID;
        #endregion

        #region setter
        public void SetMessageTypes(DynamicGroupMessageTypeRoom messageTypeRoom)
        {
            this.messageTypeRoom = messageTypeRoom;
        }

        public void SetConnection(Connection connection)
        {
            this.connection = connection;
        }

        public void SetChannel(Channel channel)
        {
            this.channel = channel;
        }

        public void SetRpcClient(ChannelBase rpcClient)
        {
            this.rpcClient = rpcClient;
        }
        #endregion

        #region handler
        public void AddUserAddedHandler(CbGeneric<string> handler)
        {
            userAdded += handler;
        }

        public void RemoveUserAddedHandler(CbGeneric<string> handler)
        {
            userAdded -= handler;
        }

        public void AddUserOnlineHandler(CbGeneric<string> handler)
        {
            userOnline += handler;
        }

        public void RemoveUserOnlineHandler(CbGeneric<string> handler)
        {
            userOnline -= handler;
        }

        public void AddMemberJoinedHandler(CbGeneric<string, string> handler)
        {
            memberJoined += handler;
        }

        public void RemoveMemberJoinedHandler(CbGeneric<string, string> handler)
        {
            memberJoined -= handler;
        }

        public void AddMemberLeftHandler(CbGeneric<string, string> handler)
        {
            memberLeft += handler;
        }

        public void RemoveMemberLeftHandler(CbGeneric<string, string> handler)
        {
            memberLeft -= handler;
        }

        public void AddMembersAddedHandler(CbGeneric<string, List<string>, string> handler)
        {
            membersAdded += handler;
        }

        public void RemoveMembersAddedHandler(CbGeneric<string, List<string>, string> handler)
        {
            membersAdded -= handler;
        }

        public void AddMembersRemovedHandler(CbGeneric<string, List<string>, string> handler)
        {
            membersRemoved += handler;
        }

        public void RemoveMembersRemovedHandler(CbGeneric<string, List<string>, string> handler)
        {
            membersRemoved -= handler;
        }

        public void AddGroupCreatedHandler(CbGeneric<GroupInformation, string> handler)
        {
            groupCreated += handler;
        }

        public void RemoveGroupCreatedHandler(CbGeneric<GroupInformation, string> handler)
        {
            groupCreated -= handler;
        }

        public void AddGroupDeletedHandler(CbGeneric<string, string> handler)
        {
            groupDeleted += handler;
        }

        public void RemoveGroupDeletedHandler(CbGeneric<string, string> handler)
        {
            groupDeleted -= handler;
        }

        public void AddGroupUpdatedHandler(CbGeneric<GroupInformation, string> handler)
        {
            groupUpdated += handler;
        }

        public void RemoveGroupUpdatedHandler(CbGeneric<GroupInformation, string> handler)
        {
            groupUpdated -= handler;
        }

        public void AddTagChangedHandler(CbGeneric<string, string, string> handler)
        {
            tagChanged += handler;
        }

        public void RemoveTagChangedHandler(CbGeneric<string, string, string> handler)
        {
            tagChanged -= handler;
        }
        #endregion

        #region 客户端 push 服务器的响应
        /// <summary>
        /// Hands the broadcast straight to subscribers without touching the group cache.
        /// </summary>
        internal void RaiseBroadcastReceived(string cid, string sender, int type, byte[] data, string attachment)
        {
            if (this.BroadcastReceived != null)
                this.BroadcastReceived(cid, sender, type, data, attachment);
        }

        /// <summary>
        /// The cache is patched before handlers run, so a handler that reads the group with
        /// useLocalCache true sees the new tag. An uncached group is not fetched, but handlers
        /// still fire.
        /// </summary>
        internal void RaiseTagChanged(string cid, string tag, string operatorID)
        {
            GroupInformation groupInfo = localGroupDict.Get(cid);
            if (groupInfo != null)
            {
                groupInfo.Tag = tag;
            }

            if (tagChanged != null)
            {
                tagChanged(cid, tag, operatorID);
            }
        }

        /// <summary>
        /// Stores the pushed object in the cache under its own ID before handlers are told.
        /// </summary>
        internal void RaiseGroupUpdated(GroupInformation groupInformation, string operatorID)
        {
            localGroupDict.Add(groupInformation.ID, groupInformation);
            if (groupUpdated != null)
            {
                groupUpdated(groupInformation, operatorID);
            }
        }

        /// <summary>
        /// Unlike RaiseMembersAdded, this appends the name without checking for an existing entry.
        /// </summary>
        internal void RaiseMemberJoined(string cid, string member)
        {
            GroupInformation groupInfo = localGroupDict.Get(cid);
            if (groupInfo != null)
            {
                groupInfo.Members.Add(member);
            }

            if (memberJoined != null)
            {
                memberJoined(cid, member);
            }
        }

        /// <summary>
        /// List.Remove drops only the first matching name and does nothing for a name that is not
        /// present.
        /// </summary>
        internal void RaiseMemberLeft(string cid, string member)
        {
            GroupInformation groupInfo = localGroupDict.Get(cid);

            if (groupInfo != null)
            {
                groupInfo.Members.Remove(member);
            }

            if (memberLeft != null)
            {
                memberLeft(cid, member);
            }
        }

        internal void RaiseMembersAdded(string cid, List<string> members, string inviter)
        {
            GroupInformation groupInfo = localGroupDict.Get(cid);

            if(groupInfo!=null)
            {
                // Only names not already in the cached list are appended, so a name added locally
                // before the report is kept once.
                foreach (var user in members)
                {
                    if (!groupInfo.Members.Contains(user))
                    {
                        groupInfo.Members.Add(user);
                    }
                }
            }

            if(membersAdded!=null)
            {
                membersAdded(cid, members, inviter);
            }
        }
        /// <summary>
        /// Each name is removed once from the cached list; with an empty list only the handlers
        /// run.
        /// </summary>
        internal void RaiseMembersRemoved(string cid, List<string> members, string remover)
        {
            GroupInformation groupInfo = localGroupDict.Get(cid);

            if (groupInfo != null)
            {
                foreach (var user in members)
                {
                    groupInfo.Members.Remove(user);
                }
            }
            if (membersRemoved != null)
            {
                membersRemoved(cid, members, remover);
            }
        }

        /// <summary>
        /// Cached under the group's own ID first, so handlers can already find it locally.
        /// </summary>
        internal void RaiseGroupCreated(GroupInformation groupInformation, string creator)
        {
            localGroupDict.Add(groupInformation.ID, groupInformation);
            if (groupCreated != null)
            {
                groupCreated(groupInformation, creator);
            }
        }

        /// <summary>
        /// The entry is removed before handlers run, so a later GetGroupInformation call for this
        /// ID goes to the server.
        /// </summary>
        internal void RaiseGroupDeleted(string cid, string operatorID)
        {
            localGroupDict.Remove(cid);
            if (groupDeleted != null)
            {
                groupDeleted(cid, operatorID);
            }
        }

        /// <summary>
        /// Repeats of the same state are dropped. For one ID, the sequence Added, Added, Online,
        /// Online, Added raises userAdded, userOnline and userAdded: missing fires, false blocks,
        /// false lets Online fire, true blocks, true lets Added fire again.
        /// </summary>
        internal void RaiseUserAdded(string cid)
        {
            if (!this.GCheckFlagDict.Contains(cid) || this.GCheckFlagDict.Get(cid))
            {
                this.GCheckFlagDict.Add(cid, false);
                if (userAdded != null)
                    userAdded(cid);
            }
        }

        /// <summary>
        /// Mirror of RaiseUserAdded: fires when the flag is missing or false, then sets it to true
        /// so a second online report for the same ID stays silent.
        /// </summary>
        internal void RaiseUserOnline(string cid)
        {
            if (!this.GCheckFlagDict.Contains(cid) || !this.GCheckFlagDict.Get(cid))
            {
                this.GCheckFlagDict.Add(cid, true);
                if (userOnline != null)
                    userOnline(cid);
            }
        }
        #endregion

        #region public function

        public bool IsReady()
        {
            return isUserCenterLogined;
        }

        /// <summary>
        /// Must follow SetConnection, because it subscribes to connection.ConnectionInterrupted.
        /// Calling it twice subscribes the handler twice.
        /// </summary>
        public void Initialize(string mainSessionID)
        {
            this.mainSessionID = mainSessionID;
            connection.ConnectionInterrupted += Connection_ConnectionInterrupted;
            isUserCenterLogined = true;
        }

        /// <summary>
        /// Clears the group cache so data gathered before the drop is not served after it;
        /// GCheckFlagDict keeps its flags.
        /// </summary>
        private void Connection_ConnectionInterrupted()
        {
            localGroupDict.Clear();
        }

        /// <summary>
        /// The join is sent without waiting for a reply. If the group is not cached, a blocking
        /// query fetches it; GetGroupInfomation already stores it under the returned ID before it
        /// is stored again under cid.
        /// </summary>
        public void JoinGroup(string cid)
        {
            string routingHop = GroupNameEncoder.Encode(cid);
            Message contract = rpcClient.CreateMessage<GroupContract>(mainSessionID, messageTypeRoom.JoinGroup, new GroupContract(cid), routingHop);
            channel.Send(contract, true, ActionTypeOnChannelIsBusy.Continue);
            if (!localGroupDict.Contains(cid))
            {
                GroupInformation groupInfo = GetGroupInfomation(cid);
                localGroupDict.Add(cid, groupInfo);
            }
        }

        /// <summary>
        /// The cache entry is dropped before the quit message is sent, so later cached lookups go
        /// to the server.
        /// </summary>
        public void QuitGroup(string cid)
        {
            localGroupDict.Remove(cid);

            string routingHop = GroupNameEncoder.Encode(cid);
            Message contract = rpcClient.CreateMessage<GroupContract>(mainSessionID, messageTypeRoom.QuitGroup, new GroupContract(cid), routingHop);
            channel.Send(contract, true, ActionTypeOnChannelIsBusy.Continue);
        }

        public void PullIntoGroup(string cid, List<string> memberNameList)
        {
            string routingHop = GroupNameEncoder.Encode(cid);
            // mainSessionID goes into the contract as well as addressing the message.
            Message contract = rpcClient.CreateMessage<RecruitOrFireContract>(mainSessionID, messageTypeRoom.PullIntoGroup, new RecruitOrFireContract(cid, memberNameList, mainSessionID), routingHop);
            channel.Send(contract, true, ActionTypeOnChannelIsBusy.Continue);

            // The local member list is updated right after the send without waiting for the
            // server; the server's membersAdded report later skips names already in the cached
            // list.
            GroupInformation groupInfo = localGroupDict.Get(cid);
            if (groupInfo != null)
            {
                groupInfo.Members.AddRange(memberNameList);
            }
        }

        /// <summary>
        /// As in PullIntoGroup, the cache is changed right after the send instead of waiting for
        /// the server's report.
        /// </summary>
        public void RemoveFromGroup(string cid, List<string> memberNameList)
        {
            string routingHop = GroupNameEncoder.Encode(cid);
            Message contract = rpcClient.CreateMessage<RecruitOrFireContract>(mainSessionID, messageTypeRoom.RemoveFromGroup, new RecruitOrFireContract(cid, memberNameList, mainSessionID), routingHop);
            channel.Send(contract, true, ActionTypeOnChannelIsBusy.Continue);

            GroupInformation groupInfo = localGroupDict.Get(cid);
            if (groupInfo != null)
            {
                foreach (var user in memberNameList)
                {
                    groupInfo.Members.Remove(user);
                }
            }
        }

        /// <summary>
        /// Unlike PullIntoGroup and RemoveFromGroup, this leaves the cache as it is; any membership
        /// change arrives later through the Raise methods.
        /// </summary>
        public void InviteJoinGroup(string cid, List<string> noMemberNameList)
        {
            string routingHop = GroupNameEncoder.Encode(cid);
            Message contract = rpcClient.CreateMessage<RecruitOrFireContract>(mainSessionID, messageTypeRoom.InviteJoinGroup, new RecruitOrFireContract(cid, noMemberNameList, mainSessionID), routingHop);
            channel.Send(contract, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// With useLocalCache false, or on a cache miss, the server is queried and the result
        /// cached; only a true flag with a cached entry avoids the round trip.
        /// </summary>
        public GroupInformation GetGroupInformation(string cid, bool useLocalCache)
        {
            if (useLocalCache && localGroupDict.Contains(cid))
            {
                return localGroupDict.Get(cid);
            }
            return GetGroupInfomation(cid);
        }
        /// <summary>
        /// The reply is cached under groupInfo.ID, the ID the server returned, not under the
        /// requested cid.
        /// </summary>
        private GroupInformation GetGroupInfomation(string cid)
        {
            string routingHop = GroupNameEncoder.Encode(cid);
            Message contract = rpcClient.CreateMessage<GroupContract>(mainSessionID, messageTypeRoom.GetGroupInfomation, new GroupContract(cid), routingHop);
            Message response = channel.Query(contract, messageTypeRoom.GetGroupInfomation);

            GroupInformation groupInfo = rpcClient.ParseBody<GroupInformation>(response);
            localGroupDict.Add(groupInfo.ID, groupInfo);
            return groupInfo;
        }

        /// <summary>
        /// Carries no routing value and a null body, since the request is not tied to one group.
        /// The reply body is parsed as a string list and is not cached.
        /// </summary>
        public List<string> GetMyGroups()
        {
            Message contract = rpcClient.CreateMessage<GroupListRequest>(mainSessionID, messageTypeRoom.GetMyGroups, null);
            Message response = channel.Query(contract, messageTypeRoom.GetMyGroups);
            return rpcClient.ParseBody<List<string>>(response);
        }

        /// <summary>
        /// Same pattern as GetMyGroups; the parsed list is returned as it is and not cached.
        /// </summary>
        public List<string> GetOnlineGroupmates()
        {
            Message contract = rpcClient.CreateMessage<GroupListRequest>(mainSessionID, messageTypeRoom.GetOnlineGroupmates, null);
            Message response = channel.Query(contract, messageTypeRoom.GetOnlineGroupmates);

            return rpcClient.ParseBody<List<string>>(response);
        }

        /// <summary>
        /// Leaves the cache unchanged; the new tag reaches localGroupDict only when RaiseTagChanged
        /// is called.
        /// </summary>
        public void SetGroupTag(string cid, string newTag)
        {
            string routingHop = GroupNameEncoder.Encode(cid);
            Message contract = rpcClient.CreateMessage<SetGroupTagContract>(mainSessionID, messageTypeRoom.SetGroupTag, new SetGroupTagContract(cid, newTag), routingHop);
            channel.Send(contract, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Empties only the group cache; GCheckFlagDict keeps its flags, and later lookups query
        /// the server again.
        /// </summary>
        public void ClearGroups()
        {
            localGroupDict.Clear();
        }

        /// <summary>
        /// Packs all four arguments into one BroadcastContract2 and addresses it by the encoded
        /// group ID like the other group requests.
        /// </summary>
        public void Broadcast(string groupID, int dataType, byte[] data, string attachedData)
        {
            BroadcastContract2 bCon = new BroadcastContract2(groupID, dataType, data, attachedData);
            string routingHop = GroupNameEncoder.Encode(groupID);
            Message contract = rpcClient.CreateMessage<BroadcastContract2>(mainSessionID, messageTypeRoom.Broadcast, bCon, routingHop);
            channel.hg50I9VXRtA(contract, true, ActionTypeOnChannelIsBusy.Continue);
        }

        #endregion
    }
}
