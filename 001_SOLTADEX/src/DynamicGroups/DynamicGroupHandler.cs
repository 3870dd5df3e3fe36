/*
 * Keeps a server-side registry of dynamic groups and turns client requests and connection events
 * into membership changes, notifications and callbacks. Inbound messages reach ProcessMessage,
 * which matches the message type against the configured type room, parses the contract through the
 * contract dispatcher, updates the group data store and then sends one notification per recipient
 * through the message channel. Connect and disconnect events from the connection manager produce
 * online and offline notices, and also remove the user from groups flagged for that. Subscribers
 * register through Add/Remove handler pairs that swap delegate fields atomically, and host code
 * can also pull, remove, retag or broadcast directly. The Set methods must run before
 * SubscribeConnectionEvents or ProcessMessage, because the handlers use the injected collaborators
 * without null checks, apart from the user group provider.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ESBasic;

using ChannelRequests;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application.DynamicGroup;

namespace DynamicGroups
{
    /// <summary>
    /// 动态群组服务器端。
    /// </summary>
    internal class DynamicGroupHandler : Handlers2.IMessageHandler, RqWW3SftfGk98Hq0DnA.IMessageProcessor
    {
        #region 数据
		/// <summary>
		/// Membership, tags and per-group settings live here. Every query and change in this class
		/// reads or writes through it, and the handler keeps no member lists of its own.
		/// </summary>
		private fqYsB0fqQTjoUBAaeXA.GroupDataStore _groupDataStore;
		
		/// <summary>
		/// Hidden from the debugger's variable views. Backing store for BroadcastReceived, and null
		/// until the first subscriber is added.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private ESBasic.CbGeneric<string,string,int,byte[],string> _broadcastReceived;
		/// <summary>
		/// Supplies the numeric type codes that ProcessMessage compares against and that outgoing
		/// notifications are stamped with. It is set by SetMessageTypes.
		/// </summary>
		private SOLTADEX.Communication.Plus.Application.DynamicGroup.DynamicGroupMessageTypeRoom __messageTypeDefinition;
        /// <summary>
        /// Parses incoming contracts, creates outgoing messages and builds response contexts. Every
        /// notification and reply path goes through it.
        /// </summary>
        private Transport5.ContractDispatcher __serialization;
        private aogHnG5e2uncqqrU3Mm.AuditSink __groupEventHub;
		/// <summary>
		/// Source of the UserConnected and UserDisconnected events, and of SelectOnlineUsers, which
		/// narrows groupmates down to those online.
		/// </summary>
		private Nsee5Y5kE1t8EsKOlFK.ConnectionManager __serverContainer;
        /// <summary>
        /// Channel through which all outgoing messages go. GetMessageSender reads it back.
        /// </summary>
        private Ex7Caj5aAMb1cbJroRV.MessageChannel _messageSender;
        /// <summary>
        /// Optional. When set, GetMyGroups appends the groups it reports to those from the data
        /// store.
        /// </summary>
        private SXSiZOfFG5SB8r7uQiV.UserGroupProvider _userGroupProvider;
        /// <summary>
        /// Written only by SetLogger, which substitutes an empty logger for null.
        /// </summary>
        private ESBasic.Loggers.IAgileLogger _logger;

        /// <summary>
        /// Raised with a group ID after AddMember or AddMembers returns true.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string> _groupChanged;

        /// <summary>
        /// Raised with a group ID after RemoveMember or RemoveMembers returns true, and always
        /// after the quit or removal callback of the same call.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string> _groupDisbanded;

        /// <summary>
        /// Raised with group ID and user ID for every QuitGroup request handled, since the call
        /// does not depend on RemoveMember's result.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string, string> _quitGroupRequest;

        /// <summary>
        /// Raised with group ID and user ID after a JoinGroup request has been stored and
        /// announced.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string, string> _joinGroupRequest;

        /// <summary>
        /// Raised with group ID, the pulled-in user IDs and the operator ID, which is null for
        /// host-initiated pulls.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string, System.Collections.Generic.List<string>, string> _pullIntoGroupRequest;

        /// <summary>
        /// Raised with group ID, the removed user IDs and the operator ID (null for host-initiated
        /// removals), before any disbanded callback.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string, System.Collections.Generic.List<string>, string> _removeFromGroupRequest;

        /// <summary>
        /// Raised with group ID, new tag and operator ID (null for system changes) after the
        /// members have been notified.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string, string, string> _groupTagChangedRequest;
        #endregion

        #region 事件与设置
		/// <summary>
		/// Subscribers receive the sender's user ID, group ID, information type, content bytes and
		/// tag for each Broadcast request, before the broadcast is relayed to members.
		/// </summary>
		public event ESBasic.CbGeneric<string,string,int,byte[],string> BroadcastReceived
		{
			// Lock-free add: combine a snapshot with the new handler and publish it only if the
			// field still holds that snapshot. If another thread swapped the field in between,
			// CompareExchange returns the newer value and the loop retries on it, so no
			// subscription is lost. Example: thread A reads null while thread B publishes handler
			// X. A's exchange returns X rather than null, so A recombines X with its own handler
			// and publishes both.
			add
			{
				ESBasic.CbGeneric<string,string,int,byte[],string> oldBroadcastReceived;
				ESBasic.CbGeneric<string,string,int,byte[],string> location2;
				ESBasic.CbGeneric<string,string,int,byte[],string> newBroadcastReceived;
				oldBroadcastReceived = this._broadcastReceived;
				do
				{
					location2 = oldBroadcastReceived;
					// Delegate.Combine with a null snapshot returns the new handler itself, so the
					// first subscriber needs no special case.
					newBroadcastReceived = (ESBasic.CbGeneric<string,string,int,byte[],string>)Delegate.Combine(location2,value);
					oldBroadcastReceived = System.Threading.Interlocked.CompareExchange(ref this._broadcastReceived,newBroadcastReceived,location2);
				}while(oldBroadcastReceived != location2);
			}
			
			// Uses the same compare-and-swap retry as add, but with Delegate.Remove.
			remove
			{
				ESBasic.CbGeneric<string,string,int,byte[],string> oldBroadcastReceived;
				ESBasic.CbGeneric<string,string,int,byte[],string> location2;
				ESBasic.CbGeneric<string,string,int,byte[],string> newBroadcastReceived;
				oldBroadcastReceived = this._broadcastReceived;
				do
				{
					location2 = oldBroadcastReceived;
					// Removing a handler that was never added leaves the list as it was. Removing
					// the last one yields null, which the null checks before each invocation rely
					// on.
					newBroadcastReceived =
						(ESBasic.CbGeneric<string,string,int,byte[],string>)Delegate.Remove(location2,value);
					oldBroadcastReceived = System.Threading.Interlocked.CompareExchange(ref this._broadcastReceived,newBroadcastReceived,location2);
				}while(oldBroadcastReceived != location2);
			}
		}
		
        /// <summary>
        /// Must be called before CanProcess or ProcessMessage, which both read the stored type room
        /// without a null check.
        /// </summary>
        public void SetMessageTypes(SOLTADEX.Communication.Plus.Application.DynamicGroup.DynamicGroupMessageTypeRoom messageTypeDefinition)
        {
            this.__messageTypeDefinition = messageTypeDefinition;
        }

        /// <summary>
        /// The dispatcher is used for every parse and every outgoing message, so it must be set
        /// before any message or connection event arrives.
        /// </summary>
        public void SetContractDispatcher(Transport5.ContractDispatcher serialization)
        {
            this.__serialization = serialization;
        }

        public void SetGroupEventHub(aogHnG5e2uncqqrU3Mm.AuditSink groupEventHub)
        {
            this.__groupEventHub = groupEventHub;
        }

		/// <summary>
		/// Must come before SubscribeConnectionEvents, which attaches to this manager's events.
		/// GetOnlineGroupmates requests also call its SelectOnlineUsers.
		/// </summary>
		public void SetConnectionManager(Nsee5Y5kE1t8EsKOlFK.ConnectionManager serverContainer)
		{
			this.__serverContainer = serverContainer;
		}

        /// <summary>
        /// Returns whatever SetMessageSender stored, or null if it was never called.
        /// </summary>
        public Ex7Caj5aAMb1cbJroRV.MessageChannel GetMessageSender()
        {
            return this._messageSender;
        }

        /// <summary>
        /// Every send in this class goes through this channel, so replacing it redirects later
        /// notifications.
        /// </summary>
        public void SetMessageSender(Ex7Caj5aAMb1cbJroRV.MessageChannel messageSender)
        {
            this._messageSender = messageSender;
        }

        /// <summary>
        /// Passing null turns off the extra-group lookup in GetMyGroups.
        /// </summary>
        public void SetUserGroupProvider(SXSiZOfFG5SB8r7uQiV.UserGroupProvider userGroupProvider)
        {
            this._userGroupProvider = userGroupProvider;
        }

        /// <summary>
        /// Uses the same compare-and-swap retry loop as the BroadcastReceived accessors, so
        /// concurrent registration from several threads never drops a callback. Adding the same
        /// callback twice makes it run twice per event.
        /// </summary>
        public void AddGroupChangedHandler(ESBasic.CbGeneric<string> callback)
        {
            ESBasic.CbGeneric<string> groupChangedProxyDelegate;
            ESBasic.CbGeneric<string> location8;
            groupChangedProxyDelegate = this._groupChanged;
            do
            {
                location8 = groupChangedProxyDelegate;
                ESBasic.CbGeneric<string> value4;
                value4 = (ESBasic.CbGeneric<string>)Delegate.Combine
                        (location8,callback);
                groupChangedProxyDelegate = System.Threading.Interlocked.CompareExchange
                                (
                                 ref this._groupChanged,
                                 value4,
                                 location8
                                );
            }while(groupChangedProxyDelegate != location8);
        }

        /// <summary>
        /// Removes one occurrence of the callback with the same retry loop. When the list becomes
        /// empty the field goes back to null, and the group-changed invocation is skipped.
        /// </summary>
        public void RemoveGroupChangedHandler(ESBasic.CbGeneric<string> callback)
        {
            ESBasic.CbGeneric<string> groupChangedProxyDelegate;
            ESBasic.CbGeneric<string> location8;
            groupChangedProxyDelegate = this._groupChanged;
            do
            {
                location8 = groupChangedProxyDelegate;
                ESBasic.CbGeneric<string> value4;
                value4 = (ESBasic.CbGeneric<string>)Delegate.Remove
                        (location8,callback);
                groupChangedProxyDelegate
                    = System.Threading.Interlocked.CompareExchange
                      (
                       ref this._groupChanged,
                       value4,
                       location8
                      );
            }while(groupChangedProxyDelegate != location8);
        }

        /// <summary>
        /// Registers a disbanded callback using the same atomic combine-and-retry loop as the other
        /// handler pairs.
        /// </summary>
        public void AddGroupDisbandedHandler(ESBasic.CbGeneric<string> callback)
        {
            ESBasic.CbGeneric<string> groupDisbandedProxyDelegate;
            ESBasic.CbGeneric<string> location8;
            groupDisbandedProxyDelegate = this._groupDisbanded;
            do
            {
                location8 = groupDisbandedProxyDelegate;
                ESBasic.CbGeneric<string> value4;
                value4 = (ESBasic.CbGeneric<string>)Delegate.Combine
                        (location8,callback);
                groupDisbandedProxyDelegate = System.Threading.Interlocked.CompareExchange
                                (
                                 ref this._groupDisbanded,
                                 value4,
                                 location8
                                );
            }while(groupDisbandedProxyDelegate != location8);
        }

        /// <summary>
        /// Atomic removal counterpart of AddGroupDisbandedHandler. An unknown callback leaves the
        /// list unchanged.
        /// </summary>
        public void RemoveGroupDisbandedHandler(ESBasic.CbGeneric<string> callback)
        {
            ESBasic.CbGeneric<string> groupDisbandedProxyDelegate;
            ESBasic.CbGeneric<string> location8;
            groupDisbandedProxyDelegate = this._groupDisbanded;
            do
            {
                location8 = groupDisbandedProxyDelegate;
                ESBasic.CbGeneric<string> value4;
                value4 = (ESBasic.CbGeneric<string>)Delegate.Remove
                        (location8,callback);
                groupDisbandedProxyDelegate
                    = System.Threading.Interlocked.CompareExchange
                      (
                       ref this._groupDisbanded,
                       value4,
                       location8
                      );
            }while(groupDisbandedProxyDelegate != location8);
        }

        /// <summary>
        /// Registers for QuitGroup requests. The callback gets the group ID first, then the user
        /// ID, in the order ProcessMessage passes them.
        /// </summary>
        public void AddUserLeftHandler(ESBasic.CbGeneric<string,string> callback)
        {
            ESBasic.CbGeneric<string,string> quitGroupRequestProxyDelegate;
            ESBasic.CbGeneric<string,string> location4;
            quitGroupRequestProxyDelegate = this._quitGroupRequest;
            do
            {
                location4 = quitGroupRequestProxyDelegate;
                ESBasic.CbGeneric<string,string> value4;
                value4 = (ESBasic.CbGeneric<string,string>)Delegate.Combine
                        (location4,callback);
                quitGroupRequestProxyDelegate = System.Threading.Interlocked.CompareExchange
                              (
                               ref this._quitGroupRequest,
                               value4,
                               location4
                              );
            }while(quitGroupRequestProxyDelegate != location4);
        }

        /// <summary>
        /// Removes a quit callback with the same retry loop.
        /// </summary>
        public void RemoveUserLeftHandler(ESBasic.CbGeneric<string,string> callback)
        {
            ESBasic.CbGeneric<string,string> quitGroupRequestProxyDelegate;
            ESBasic.CbGeneric<string,string> location4;
            quitGroupRequestProxyDelegate = this._quitGroupRequest;
            do
            {
                location4 = quitGroupRequestProxyDelegate;
                ESBasic.CbGeneric<string,string> value4;
                value4 = (ESBasic.CbGeneric<string,string>)Delegate.Remove
                        (location4,callback);
                quitGroupRequestProxyDelegate
                    = System.Threading.Interlocked.CompareExchange
                      (
                       ref this._quitGroupRequest,
                       value4,
                       location4
                      );
            }while(quitGroupRequestProxyDelegate != location4);
        }

        /// <summary>
        /// Registers for JoinGroup requests. The callback is invoked with the group ID, then the
        /// joining user's ID.
        /// </summary>
        public void AddUserJoinedHandler(ESBasic.CbGeneric<string,string> callback)
        {
            ESBasic.CbGeneric<string,string> joinGroupRequestProxyDelegate;
            ESBasic.CbGeneric<string,string> location4;
            joinGroupRequestProxyDelegate = this._joinGroupRequest;
            do
            {
                location4 = joinGroupRequestProxyDelegate;
                ESBasic.CbGeneric<string,string> value4;
                value4 = (ESBasic.CbGeneric<string,string>)Delegate.Combine
                        (location4,callback);
                joinGroupRequestProxyDelegate = System.Threading.Interlocked.CompareExchange
                              (
                               ref this._joinGroupRequest,
                               value4,
                               location4
                              );
            }while(joinGroupRequestProxyDelegate != location4);
        }

        /// <summary>
        /// Removes a join callback with the same atomic retry loop.
        /// </summary>
        public void RemoveUserJoinedHandler(ESBasic.CbGeneric<string,string> callback)
        {
            ESBasic.CbGeneric<string,string> joinGroupRequestProxyDelegate;
            ESBasic.CbGeneric<string,string> location4;
            joinGroupRequestProxyDelegate = this._joinGroupRequest;
            do
            {
                location4 = joinGroupRequestProxyDelegate;
                ESBasic.CbGeneric<string,string> value4;
                value4 = (ESBasic.CbGeneric<string,string>)Delegate.Remove
                        (location4,callback);
                joinGroupRequestProxyDelegate
                    = System.Threading.Interlocked.CompareExchange
                      (
                       ref this._joinGroupRequest,
                       value4,
                       location4
                      );
            }while(joinGroupRequestProxyDelegate != location4);
        }

        /// <summary>
        /// Callbacks receive the same list instance that was passed to PullUsersIntoGroup, after
        /// all notices for that pull have been sent.
        /// </summary>
        public void AddUsersPulledIntoHandler(ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> callback)
        {
            ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> pullIntoGroupRequestProxyDelegate;
            ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> location4;
            pullIntoGroupRequestProxyDelegate = this._pullIntoGroupRequest;
            do
            {
                location4 = pullIntoGroupRequestProxyDelegate;
                ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> value4;
                value4 = (ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string>)Delegate.Combine(location4,callback);
                pullIntoGroupRequestProxyDelegate = System.Threading.Interlocked.CompareExchange
                                  (
                                   ref this._pullIntoGroupRequest,
                                   value4,
                                   location4
                                  );
            }while(pullIntoGroupRequestProxyDelegate != location4);
        }

        /// <summary>
        /// Removes a pull callback with the same atomic retry loop.
        /// </summary>
        public void RemoveUsersPulledIntoHandler
        (ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> callback)
        {
            ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> pullIntoGroupRequestProxyDelegate;
            ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> location4;
            pullIntoGroupRequestProxyDelegate = this._pullIntoGroupRequest;
            do
            {
                location4 = pullIntoGroupRequestProxyDelegate;
                ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> value4;
                value4 = (ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string>)Delegate.Remove(location4,callback);
                pullIntoGroupRequestProxyDelegate
                    = System.Threading.Interlocked.CompareExchange
                      (
                       ref this._pullIntoGroupRequest,
                       value4,
                       location4
                      );
            }while(pullIntoGroupRequestProxyDelegate != location4);
        }

        /// <summary>
        /// Callbacks receive the list that was passed to RemoveUsersFromGroup, before the disbanded
        /// callback of the same call.
        /// </summary>
        public void AddUsersRemovedHandler(ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> callback)
        {
            ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> removeFromGroupRequestProxyDelegate;
            ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> location4;
            removeFromGroupRequestProxyDelegate = this._removeFromGroupRequest;
            do
            {
                location4 = removeFromGroupRequestProxyDelegate;
                ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> value4;
                value4 = (ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string>)Delegate.Combine(location4,callback);
                removeFromGroupRequestProxyDelegate = System.Threading.Interlocked.CompareExchange
                                    (
                                     ref this._removeFromGroupRequest,
                                     value4,
                                     location4
                                    );
            }while(removeFromGroupRequestProxyDelegate != location4);
        }

        /// <summary>
        /// Removes a removal callback with the same atomic retry loop.
        /// </summary>
        public void RemoveUsersRemovedHandler
        (ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> callback)
        {
            ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> removeFromGroupRequestProxyDelegate;
            ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> location4;
            removeFromGroupRequestProxyDelegate = this._removeFromGroupRequest;
            do
            {
                location4 = removeFromGroupRequestProxyDelegate;
                ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string> value4;
                value4 = (ESBasic.CbGeneric<string,System.Collections.Generic.List<string>,string>)Delegate.Remove(location4,callback);
                removeFromGroupRequestProxyDelegate
                    = System.Threading.Interlocked.CompareExchange
                      (
                       ref this._removeFromGroupRequest,
                       value4,
                       location4
                      );
            }while(removeFromGroupRequestProxyDelegate != location4);
        }

        /// <summary>
        /// Callbacks get the group ID, the tag and the operator ID. The operator is null when
        /// NotifyGroupTagChangedBySystem made the change.
        /// </summary>
        public void AddGroupTagChangedHandler(ESBasic.CbGeneric<string,string,string> callback)
        {
            ESBasic.CbGeneric<string,string,string> groupTagChangedRequestProxyDelegate;
            ESBasic.CbGeneric<string,string,string> location4;
            groupTagChangedRequestProxyDelegate = this._groupTagChangedRequest;
            do
            {
                location4 = groupTagChangedRequestProxyDelegate;
                ESBasic.CbGeneric<string,string,string> value4;
                value4 = (ESBasic.CbGeneric<string,string,string>)Delegate.Combine
                        (location4,callback);
                groupTagChangedRequestProxyDelegate = System.Threading.Interlocked.CompareExchange
                                  (
                                   ref this._groupTagChangedRequest,
                                   value4,
                                   location4
                                  );
            }while(groupTagChangedRequestProxyDelegate != location4);
        }

        /// <summary>
        /// Removes a tag callback with the same atomic retry loop.
        /// </summary>
        public void RemoveGroupTagChangedHandler(ESBasic.CbGeneric<string,string,string> callback)
        {
            ESBasic.CbGeneric<string,string,string> groupTagChangedRequestProxyDelegate;
            ESBasic.CbGeneric<string,string,string> location4;
            groupTagChangedRequestProxyDelegate = this._groupTagChangedRequest;
            do
            {
                location4 = groupTagChangedRequestProxyDelegate;
                ESBasic.CbGeneric<string,string,string> value4;
                value4 = (ESBasic.CbGeneric<string,string,string>)Delegate.Remove
                        (location4,callback);
                groupTagChangedRequestProxyDelegate
                    = System.Threading.Interlocked.CompareExchange
                      (
                       ref this._groupTagChangedRequest,
                       value4,
                       location4
                      );
            }while(groupTagChangedRequestProxyDelegate != location4);
        }
        #endregion

        #region 连接事件
        /// <summary>
        /// A null logger is replaced by ESBasic's empty logger, so the field is never null once
        /// this has run.
        /// </summary>
        public void SetLogger(ESBasic.Loggers.IAgileLogger logger)
        {
            this._logger = logger == null?new ESBasic.Loggers.EmptyAgileLogger():logger;
        }

        /// <summary>
        /// Requires SetConnectionManager first. Each call attaches the handlers again, so calling
        /// it twice sends every online and offline notice twice.
        /// </summary>
        public void SubscribeConnectionEvents()
        {
            this.__serverContainer.UserDisconnected += this.OnUserDisconnected;
            this.__serverContainer.UserConnected += this.OnUserConnected;
        }

        /// <summary>
        /// Tells every groupmate that this user is now online. One message is built once, and its
        /// destination header is rewritten before each send. Example: groupmates [a, b, c] with b
        /// connecting gives sends to a and c only.
        /// </summary>
        private void OnUserConnected(string userID,string ipAddress)
        {
			//个人登录状态改变通知
			List<string> groupmates = this._groupDataStore.GetGroupmates(userID);
			// The first argument is an embedded resource string, and the same index is used for
			// every notification built in this class. The payload carries only the user ID.
			Message notificationMessage = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.UserContract>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.GroupmateOnlineNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.UserContract(userID));
			foreach(string otherUserID in groupmates)
			{
				// Skips the user in case the store lists them among their own groupmates.
				if(otherUserID == userID)
					continue;
				
				// The header must be set before each send because the same message instance is
				// reused for every recipient.
				notificationMessage.Header.DestUserID = otherUserID;
				this._messageSender.SendMessage(true,notificationMessage,otherUserID,ActionTypeOnChannelIsBusy.Continue);
			}
        }

        /// <summary>
        /// First sends offline notices to groupmates. Then, for each group whose
        /// ShouldQuitOnOffline flag is set, it drops the user and sends a quit notice to the
        /// members who remain.
        /// </summary>
        private void OnUserDisconnected(string userID,string ipAddress)
        {
			//个人登录状态改变通知
			List<string> onlineFriends = this._groupDataStore.GetGroupmates(userID);
			Message notificationMessage = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.UserContract>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.GroupmateOfflineNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.UserContract(userID));
			foreach(string otherUserID in onlineFriends)
			{
				if(otherUserID == userID)
					continue;
				
				notificationMessage.Header.DestUserID = otherUserID;
				this._messageSender.SendMessage(true,notificationMessage,otherUserID,ActionTypeOnChannelIsBusy.Continue);
			}
			
			List<string> groups = this._groupDataStore.GetGroupsOfUser(userID);
			foreach(string groupID in groups)
			{
				// Groups without this flag keep the offline user as a member.
				bool g = this._groupDataStore.ShouldQuitOnOffline(groupID);
				if(g)
				{
					// The removal happens before the member list is read below, so the notice loop
					// covers the members who remain. The leaving user is skipped there in any
					// case.
					this._groupDataStore.RemoveMember(groupID,userID);
					
					GroupNotifyContract leaveGroupNotification = new GroupNotifyContract(groupID,userID);
					// A separate message is built for each group because the payload carries the
					// group ID.
					Message leaveGroupMessage = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.SomeoneQuitGroupNotify,leaveGroupNotification);
					foreach(string otherUserID in this._groupDataStore.GetMembers(groupID))
					{
						if(otherUserID == userID)
							continue;
						
						leaveGroupMessage.Header.DestUserID = otherUserID;
						this._messageSender.SendMessage(true,leaveGroupMessage,otherUserID,ActionTypeOnChannelIsBusy.Continue);
					}
				}
			}
        }
        #endregion

        #region 消息处理
        /// <summary>
        /// Decides by membership in the type room set through SetMessageTypes, and throws if that
        /// was never called.
        /// </summary>
        public bool CanProcess(int messageType)
        {
            return this.__messageTypeDefinition.Contains(messageType);
        }

        /// <summary>
        /// Branches on message type. One-way requests (join, quit, pull, remove, broadcast, invite,
        /// set tag) return null. Queries (online groupmates, my groups, group information) return a
        /// response built from the request header. Unknown types also return null.
        /// </summary>
        public Message ProcessMessage(Message message)
        {
            //请求加入分组
            if(message.Header.MessageType == this.__messageTypeDefinition.JoinGroup)
            {
                // The group comes from the contract, but the acting user always comes from the
                // message header.
                SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupContract __groupContract = this.__serialization.ParseContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupContract>(message);
                // The member list is read before AddMember, and the joining user is skipped below
                // in case the list already includes them. Example: group [a, b] and c joins, so a
                // and b each get a join notice and c gets none.
                List<string> members = this._groupDataStore.GetMembers(__groupContract.GroupID);
                // A true result raises the group-changed callback further down.
                bool isNewGroup = this._groupDataStore.AddMember(__groupContract.GroupID,message.Header.UserID);
                Message m = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.SomeoneJoinGroupNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract(__groupContract.GroupID,message.Header.UserID));
                // A null list means nobody is notified, but the join is still stored and the
                // callbacks still run.
                if(members != null)
                {
                    foreach(string memberInGroup in members)
                    {
                        if(memberInGroup == message.Header.UserID)
                            continue;

                        m.Header.DestUserID = memberInGroup;
                        this._messageSender.SendMessage(true,m,memberInGroup,ActionTypeOnChannelIsBusy.Continue);
                    }
                }

                // Group-changed runs before the join callback.
                if(isNewGroup)
                {
                    if(this._groupChanged != null)
                        this._groupChanged(__groupContract.GroupID);
                }
                
                //通知群组定制的逻辑
                if(this._joinGroupRequest != null)
                    this._joinGroupRequest(__groupContract.GroupID,message.Header.UserID);

                return null;
            }
            //请求退出分组
            else if(message.Header.MessageType == this.__messageTypeDefinition.QuitGroup)
            {
                // Parsed the same way as for a join.
                SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupContract __groupContract = this.__serialization.ParseContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupContract>(message);
				
                // The members are read before RemoveMember so the quitting user's former
                // groupmates can be told. The quitting user is skipped in the loop.
                List<string> members = this._groupDataStore.GetMembers(__groupContract.GroupID);
                // A true result later raises the disbanded callback.
                bool result = this._groupDataStore.RemoveMember(__groupContract.GroupID,message.Header.UserID);
                
                if(members != null)
                {
                    Message m = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.SomeoneQuitGroupNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract(__groupContract.GroupID,message.Header.UserID));
                    foreach(string memberInGroup in members)
                    {
                        if(memberInGroup == message.Header.UserID)
                            continue;

                        m.Header.DestUserID = memberInGroup;
                        this._messageSender.SendMessage(true,m,memberInGroup,ActionTypeOnChannelIsBusy.Continue);
                    }
                }
				
                //通知群组定制的逻辑
                if(this._quitGroupRequest != null)
                	this._quitGroupRequest(__groupContract.GroupID,message.Header.UserID);

                // Disbanded comes after the quit callback, so subscribers see the quit first.
                if(result)
                {
                    if(this._groupDisbanded != null)
                        this._groupDisbanded(__groupContract.GroupID);
                }
                
                return null; 
            }
            //请求取得在线组友
            else if(message.Header.MessageType == this.__messageTypeDefinition.GetOnlineGroupmates)
            {
                // Collects groupmates across all the requester's groups, and SelectOnlineUsers
                // narrows them to connected users. The reply payload is a plain string list.
                List<string> allUsers = this._groupDataStore.GetGroupmates(message.Header.UserID);
                List<string> onlineUsers = this.__serverContainer.SelectOnlineUsers(allUsers);
                return this.__serialization.CreateMessage<List<string>>(this.__serialization.CreateResponseContext(message.Header),onlineUsers);
            }
            //请求取得我所在的组
            else if(message.Header.MessageType == this.__messageTypeDefinition.GetMyGroups)
            {
                // Store groups come first, and the provider's groups are appended with no
                // duplicate removal. Without a provider, only store groups are returned.
                List<string> result = this._groupDataStore.GetGroupsOfUser(message.Header.UserID);
                if(this._userGroupProvider != null)
                {
                    List<string> extraGroups = this._userGroupProvider.GetGroups(message.Header.UserID);
                    result.AddRange(extraGroups);
                }
                return this.__serialization.CreateMessage<List<string>>(this.__serialization.CreateResponseContext(message.Header),result);
            }
            //请求拉人入群
            else if(message.Header.MessageType == this.__messageTypeDefinition.PullIntoGroup)
            {
                SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract __recruitOrFireContract = this.__serialization.ParseContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract>(message);

                // The header's user becomes notNotifyUID, which PullUsersIntoGroup writes into its
                // notices as the operator ID.
                this.PullUsersIntoGroup(__recruitOrFireContract.GroupID,__recruitOrFireContract.Members,message.Header.UserID);

                return null;
            }
            //请求踢人出群
            else if(message.Header.MessageType == this.__messageTypeDefinition.RemoveFromGroup)
            {
                SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract __recruitOrFireContract = this.__serialization.ParseContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract>(message);

                // The sender is passed as operator in the same way as for pulls.
                this.RemoveUsersFromGroup(__recruitOrFireContract.GroupID,__recruitOrFireContract.Members,message.Header.UserID);
                
                return null;
            }
            //请求发送广播
            else if(message.Header.MessageType == this.__messageTypeDefinition.Broadcast)
            {
                // The contract is parsed only for the local callback. Members receive the original
                // request message.
                SOLTADEX.Communication.Plus.Application.DynamicGroup.BroadcastContract2 __broadcastContract = this.__serialization.ParseContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.BroadcastContract2>(message);
				
				// Local subscribers are told before any member receives the relay.
				if(this._broadcastReceived != null)
                	this._broadcastReceived(message.Header.UserID,__broadcastContract.GroupID,__broadcastContract.InformationType,__broadcastContract.Content,__broadcastContract.Tag);
                

                List<string> members = this._groupDataStore.GetMembers(__broadcastContract.GroupID);
                if(members != null)
                {
                    foreach(string memberInGroup in members)
                    {
                        if(memberInGroup == message.Header.UserID)
                            continue;

                        // The incoming message object itself is forwarded, with its destination
                        // rewritten for each member, so members receive the sender's original body
                        // and type. Example: group [a, b, c] and b broadcasts, so a and c receive
                        // it.
                        message.Header.DestUserID = memberInGroup;
                        this._messageSender.SendMessage(true,message,memberInGroup,ActionTypeOnChannelIsBusy.Continue);
                    }
                }

                return null; 
            }
            else if(message.Header.MessageType == this.__messageTypeDefinition.GetGroupInfomation)
            {
                SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupContract __groupContract = this.__serialization.ParseContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupContract>(message);
                YtENiYf77VtJcTHSd5n.GroupInfo __groupInformation = this._groupDataStore.GetGroup(__groupContract.GroupID);
                // Stays null for an unknown group. The response then carries a null payload
                // instead of an error.
                SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupInformation __groupInformationReturned = null;
                if(__groupInformation != null)
                {
                    __groupInformationReturned = __groupInformation.ToGroupInformation();
                }
                return this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupInformation>(this.__serialization.CreateResponseContext(message.Header),__groupInformationReturned);
            }
            else if(message.Header.MessageType == this.__messageTypeDefinition.InviteJoinGroup)
            {
                SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract __recruitOrFireContract = this.__serialization.ParseContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract>(message);
                // For an unknown group nothing is sent.
                YtENiYf77VtJcTHSd5n.GroupInfo group = this._groupDataStore.GetGroup(__recruitOrFireContract.GroupID);
                if(group == null)
                    return null;

                // The invitation carries the group information and the operator ID taken from the
                // contract, not from the header. Membership does not change here; only the listed
                // users are notified.
                Message notificationMessage = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract2>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.InvitedJoinGroupNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract2(group.ToGroupInformation(),__recruitOrFireContract.OperatorID));
                foreach(string uid in __recruitOrFireContract.Members)
                {
                    notificationMessage.Header.DestUserID = uid;
                    this._messageSender.SendMessage(true,notificationMessage,uid,ActionTypeOnChannelIsBusy.Continue);
                }
                return null;
            }
            else if(message.Header.MessageType == this.__messageTypeDefinition.SetGroupTag)
            {
                SOLTADEX.Communication.Plus.Application.DynamicGroup.SetGroupTagContract __groupTagContract = this.__serialization.ParseContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.SetGroupTagContract>(message);
                // The sender is passed as the user not to notify and is also reported as operator.
                this.ChangeGroupTag(__groupTagContract.GroupID,__groupTagContract.Tag,message.Header.UserID);
                return null;
            }
            else return null;
        }
        #endregion
        #region 逻辑

        /// <summary>
        /// A null operator means every member is notified, because no member ID compares equal to
        /// null.
        /// </summary>
        public void NotifyGroupTagChangedBySystem(string groupID,string tag)
        {
            this.ChangeGroupTag(groupID,tag,null);
        }

        /// <summary>
        /// Stores the tag first, then notifies. When GetMembers returns null it returns before any
        /// notice and before the tag callback, even though the tag was already passed to
        /// SetGroupTag.
        /// </summary>
        private void ChangeGroupTag(string groupID,string tag,string notNotifyUID)
        {
            this._groupDataStore.SetGroupTag(groupID,tag);
            List<string> members = this._groupDataStore.GetMembers(groupID);
            if(members == null)
                return;

            Message message = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupTagChangedNotifyContract>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.GroupTagChangedNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupTagChangedNotifyContract(groupID,tag,notNotifyUID));
            foreach(string member in members)
            {
                // Example: members [a, b, c] and b sets the tag, so a and c are notified. A system
                // change notifies all three.
                if(member == notNotifyUID)
                    continue;

                message.Header.DestUserID = member;
                this._messageSender.SendMessage(true,message,member,ActionTypeOnChannelIsBusy.Continue);
            }

            // The callback runs last, after every notice has been sent.
            if(this._groupTagChangedRequest != null)
                this._groupTagChangedRequest(groupID,tag,notNotifyUID);
        }

        /// <summary>
        /// Host-initiated pull with no operator, so the notices carry null as operator ID.
        /// </summary>
        public void PullUsersIntoGroup(string groupID,List<string> potentialNewGroupmates)
        {
            this.PullUsersIntoGroup(groupID,potentialNewGroupmates,null);
        }

        /// <summary>
        /// Sends the pulled-in users the group's information and sends the earlier members the list
        /// of newcomers. Then it raises group-changed (if AddMembers returned true), and finally
        /// the pull callback.
        /// </summary>
        private void PullUsersIntoGroup(string groupID,List<string> potentialNewGroupmates,string notNotifyUID)
        {
            // Read before AddMembers so the second notice reaches the users who were already in
            // the group. The newcomers get the group-information notice instead.
            List<string> oldMembers = this._groupDataStore.GetMembers(groupID);
            bool isNewGroup = this._groupDataStore.AddMembers(groupID,potentialNewGroupmates);
            // Read after AddMembers so the information sent to the newcomers reflects the updated
            // group.
            YtENiYf77VtJcTHSd5n.GroupInfo groupInfo = this._groupDataStore.GetGroup(groupID);

            Message newMemberMessage = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract2>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.PullIntoGroupNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract2(groupInfo.ToGroupInformation(),notNotifyUID));
            foreach(string newMember in potentialNewGroupmates)
            {
                newMemberMessage.Header.DestUserID = newMember;
                this._messageSender.SendMessage(true,newMemberMessage,newMember,ActionTypeOnChannelIsBusy.Continue);
            }

            Message message = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.SomeonePullIntoGroupNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract(groupID,potentialNewGroupmates,notNotifyUID));

            // When the pre-pull list is null, only the newcomers are notified.
            if(oldMembers != null)
            {
                foreach(string oldMember in oldMembers)
                {
                    // Unlike the join and tag paths, nobody is skipped here, so an operator who
                    // was already in the group also receives this notice.
                    message.Header.DestUserID = oldMember;
                    this._messageSender.SendMessage(true,message,oldMember,ActionTypeOnChannelIsBusy.Continue);
                }
            }

            if(isNewGroup)
            {
                if(this._groupChanged != null)
                	this._groupChanged(groupID);
            }

            if(this._pullIntoGroupRequest != null)
            	this._pullIntoGroupRequest(groupID,potentialNewGroupmates,notNotifyUID);
        }

        /// <summary>
        /// Host-initiated removal with a null operator.
        /// </summary>
        public void RemoveUsersFromGroup(string groupID,List<string> potentialRemoveGroupmates)
        {
            this.RemoveUsersFromGroup(groupID,potentialRemoveGroupmates,null);
        }

        /// <summary>
        /// Removes first, then tells the removed users they were removed and the remaining members
        /// who left. After that it raises the removal callback, and last the disbanded callback if
        /// RemoveMembers returned true.
        /// </summary>
        private void RemoveUsersFromGroup(string groupID,List<string> potentialRemoveGroupmates,string notNotifyUID)
        {
            bool isDisbanded = this._groupDataStore.RemoveMembers(groupID,potentialRemoveGroupmates);
            Message removeMemberMessage = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.RemoveFromGroupNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract(groupID,notNotifyUID));
            foreach(string removeMember in potentialRemoveGroupmates)
            {
                removeMemberMessage.Header.DestUserID = removeMember;
                this._messageSender.SendMessage(true,removeMemberMessage,removeMember,ActionTypeOnChannelIsBusy.Continue);
            }

            // Read after the removal, so it holds the members who remain. Example: group [a, b, c,
            // d] with [c, d] removed. Then c and d get RemoveFromGroupNotify, and a and b get
            // SomeoneRemoveFromGroupNotify listing c and d.
            List<string> oldMembers = this._groupDataStore.GetMembers(groupID);
            Message message = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.SomeoneRemoveFromGroupNotify,new SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract(groupID,potentialRemoveGroupmates,notNotifyUID));
            if(oldMembers != null)
            {
                foreach(string oldMember in oldMembers)
                {
                    message.Header.DestUserID = oldMember;
                    this._messageSender.SendMessage(true,message,oldMember,ActionTypeOnChannelIsBusy.Continue);
                }
            }

            if(this._removeFromGroupRequest != null)
            	this._removeFromGroupRequest(groupID,potentialRemoveGroupmates,notNotifyUID);

            if(isDisbanded)
            {
                if(this._groupDisbanded != null)
                    this._groupDisbanded(groupID);
            }
        }
        #endregion


        #region 查询与设置

        /// <summary>
        /// Forwards to the store. Callers in this class treat a null result as a group with nobody
        /// to notify.
        /// </summary>
        public List<string> GetGroupMembers(string groupID)
        {
            return this._groupDataStore.GetMembers(groupID);
        }

        /// <summary>
        /// Returns the same result as GetGroupsOfUser below; both forward to the store.
        /// </summary>
        public List<string> GetUserGroups(string userID)
        {
            return this._groupDataStore.GetGroupsOfUser(userID);
        }

        public List<string> GetAllGroups()
        {
            return this._groupDataStore.GetAllGroups();
        }
        
        /// <summary>
        /// Only updates the store. Unlike the connection events, it sends no notifications.
        /// </summary>
        public void SetUserOnlineState(string userID,bool online)
        {
            this._groupDataStore.SetUserOnlineState(userID,online);
        }
        
        /// <summary>
        /// Hands the list to the store's AssignMembers. No notifications or callbacks are raised
        /// here.
        /// </summary>
        public void AssignGroupMembers(string groupID,List<string> members)
        {
            this._groupDataStore.AssignMembers(groupID,members);
        }
        
        public List<string> GetGroupsOfUser(string userID)
        {
            return this._groupDataStore.GetGroupsOfUser(userID);
        }
        #endregion

        /// <summary>
        /// Sends a server-originated broadcast to every member of the group named by sendTo, with
        /// nobody skipped because there is no sender. A null or empty member list sends nothing.
        /// Unlike Broadcast requests, this does not raise BroadcastReceived.
        /// </summary>
        public void Broadcast(string sendTo,int informationType,byte[] content,string tag)
        {
            List<string> to = this._groupDataStore.GetMembers(sendTo);
            if(to == null || to.Count == 0)
                return;

            SOLTADEX.Communication.Plus.Application.DynamicGroup.BroadcastContract2 contract = new SOLTADEX.Communication.Plus.Application.DynamicGroup.BroadcastContract2(sendTo,informationType,content,tag);
            Message message = this.__serialization.CreateMessage<SOLTADEX.Communication.Plus.Application.DynamicGroup.BroadcastContract2>(Resources.ResourceDecoder.ReadEmbeddedString(10772),this.__messageTypeDefinition.Broadcast,contract);
            // The whole member list goes to a single call, unlike the per-recipient loops
            // elsewhere, so the destination header is left as CreateMessage built it.
            this._messageSender.SendMessage(true,message,(IEnumerable<string>)to,ActionTypeOnChannelIsBusy.Continue);
        }
    }
}
