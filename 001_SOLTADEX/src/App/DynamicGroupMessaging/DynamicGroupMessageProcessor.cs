/*
 * Routes incoming dynamic-group notification messages to the group manager. The room of message
 * types decides whether a message is accepted and which branch handles it. The contract dispatcher
 * turns the message into the typed contract that branch reads, and the group manager receives the
 * extracted IDs, members or content. All three setters must be called before CanProcess or
 * ProcessMessage, because both read the stored references without null checks. Messages are
 * handled only for their side effects, so no reply message is produced.
 */
using SOLTADEX.Communication.Plus.Application.DynamicGroup;
using SOLTADEX.Communication.Plus.Communication.NetEvent;
using ESBasic.Pools;
using ESBasic;
using ESBasic.Pools.Generic;
using System;
using System.Linq;
using SOLTADEX.Communication.Plus.Communication.NetCenter;
using SOLTADEX.Communication.Plus.Communication.NetCenter.MessageRouter;

namespace App.DynamicGroupMessaging
{
    /// <summary>
    /// 大类：动态群组信息
    /// </summary>
    internal class DynamicGroupMessageProcessor : MessageProcessing.IMessageHandler
    {
        /// <summary>
        /// Supplies the numeric message types this handler owns; it is read on every call to
        /// CanProcess and by every comparison in ProcessMessage.
        /// </summary>
        private DynamicGroupMessageTypeRoom messageTypeRoom;
        /// <summary>
        /// Used by every branch to read the typed contract out of the received message.
        /// </summary>
        private Transport5.ContractDispatcher messageRouter;

        /// <summary>
        /// 动态群组适配器
        /// </summary>
        private DynamicGroupClient.GroupManager dynamicGroupAdapter;

        /// <summary>
        /// 消息类型大类
        /// </summary>
        public void SetMessageTypes(SOLTADEX.Communication.Plus.Application.DynamicGroup.DynamicGroupMessageTypeRoom a) { messageTypeRoom = a; }
        /// <summary>
        /// The setters only store the reference they are given. Nothing is validated, so a null
        /// passed here only shows up later, as a NullReferenceException when ProcessMessage uses
        /// it.
        /// </summary>
        public void SetContractExtractor(Transport5.ContractDispatcher a) { messageRouter = a; }
        public void SetGroupService(DynamicGroupClient.GroupManager a) { this.dynamicGroupAdapter = a; }

        /// <summary>
        /// Returns true when the room's set contains the given type. ProcessMessage compares the
        /// type against specific named members, so a type the room contains but no branch names
        /// passes this check and is then ignored.
        /// </summary>
        public bool CanProcess(int a)
        {
            return this.messageTypeRoom.Contains(a);
        }
        /// <summary>
        /// Compares the header's message type against each named type in turn and stops at the
        /// first match. If two room members held the same value, only the earlier branch would run.
        /// Each branch pulls one contract and forwards its fields to one group-manager call, and a
        /// type that matches no branch falls through with no effect.
        /// </summary>
        public ResponseModels.Message ProcessMessage(ResponseModels.Message a)
        {
            bool someoneJoinGroupNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.SomeoneJoinGroupNotify);
            if (someoneJoinGroupNotifyMsgType)
            {
                // Join and quit notices carry a GroupNotifyContract holding one group ID and one
                // user ID.
                SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract groupNotifyContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract>(a);
                this.dynamicGroupAdapter.NotifyMemberJoined(groupNotifyContract.GroupID, groupNotifyContract.UserID);
            }
            else
            {
                bool someoneQuitGroupNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.SomeoneQuitGroupNotify);
                if (someoneQuitGroupNotifyMsgType)
                {
                    SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract groupNotifyContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract>(a);
                    this.dynamicGroupAdapter.NotifyMemberLeft(groupNotifyContract.GroupID, groupNotifyContract.UserID);
                }
                else
                {
                    bool someonePullIntoGroupNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.SomeonePullIntoGroupNotify);
                    if (someonePullIntoGroupNotifyMsgType)
                    {
                        // Pull-into and remove-from notices use RecruitOrFireContract, which
                        // carries a member collection plus an operator ID, so one message can
                        // report several users at once.
                        SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract recruitOrFireContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract>(a);
                        this.dynamicGroupAdapter.NotifyMembersAdded(recruitOrFireContract.GroupID, recruitOrFireContract.Members, recruitOrFireContract.OperatorID);
                    }
                    else
                    {
                        bool someoneRemoveFromGroupNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.SomeoneRemoveFromGroupNotify);
                        if (someoneRemoveFromGroupNotifyMsgType)
                        {
                            SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract recruitOrFireContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.RecruitOrFireContract>(a);
                            this.dynamicGroupAdapter.NotifyMembersRemoved(recruitOrFireContract.GroupID, recruitOrFireContract.Members, recruitOrFireContract.OperatorID);
                        }
                        else
                        {
                            bool pullIntoGroupNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.PullIntoGroupNotify);
                            if (pullIntoGroupNotifyMsgType)
                            {
                                // This contract carries group information rather than only a group
                                // ID, and it is handed to NotifyGroupCreated together with the
                                // user ID.
                                SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract2 groupNotifyContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract2>(a);
                                this.dynamicGroupAdapter.NotifyGroupCreated(groupNotifyContract.GroupInformation, groupNotifyContract.UserID);
                            }
                            else
                            {
                                bool removeFromGroupNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.RemoveFromGroupNotify);
                                if (removeFromGroupNotifyMsgType)
                                {
                                    // Uses the same contract as the join and quit notices, but
                                    // calls RemoveGroupLocal instead of a member notification.
                                    SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract groupNotifyContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract>(a);
                                    this.dynamicGroupAdapter.RemoveGroupLocal(groupNotifyContract.GroupID, groupNotifyContract.UserID);
                                }
                                else
                                {
                                    bool groupmateOfflineNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.GroupmateOfflineNotify);
                                    if (groupmateOfflineNotifyMsgType)
                                    {
                                        // The offline and online notices carry only a user ID and
                                        // no group ID, so the group manager receives just that ID.
                                        SOLTADEX.Communication.Plus.Application.DynamicGroup.UserContract userContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.UserContract>(a);
                                        this.dynamicGroupAdapter.HandleGroupQuit(userContract.UserID);
                                    }
                                    else
                                    {
                                        bool groupmateOnlineNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.GroupmateOnlineNotify);
                                        if (groupmateOnlineNotifyMsgType)
                                        {
                                            SOLTADEX.Communication.Plus.Application.DynamicGroup.UserContract userContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.UserContract>(a);
                                            this.dynamicGroupAdapter.HandleGroupJoin(userContract.UserID);
                                        }
                                        else
                                        {
                                            bool invitedJoinGroupNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.InvitedJoinGroupNotify);
                                            if (invitedJoinGroupNotifyMsgType)
                                            {
                                                // Reads the same GroupNotifyContract2 as
                                                // PullIntoGroupNotify, but passes it to
                                                // RegisterGroup instead of NotifyGroupCreated.
                                                SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract2 groupNotifyContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupNotifyContract2>(a);
                                                this.dynamicGroupAdapter.RegisterGroup(groupNotifyContract.GroupInformation, groupNotifyContract.UserID);
                                            }
                                            else
                                            {
                                                bool groupTagChangedNotifyMsgType = (a.Header.MessageType == this.messageTypeRoom.GroupTagChangedNotify);
                                                if (groupTagChangedNotifyMsgType)
                                                {
                                                    SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupTagChangedNotifyContract groupTagChangedNotifyContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.GroupTagChangedNotifyContract>(a);
                                                    // The tag change is forwarded through
                                                    // NotifyGroupMessage with the group ID, the tag and
                                                    // the operator ID.
                                                    this.dynamicGroupAdapter.NotifyGroupMessage(groupTagChangedNotifyContract.GroupID, groupTagChangedNotifyContract.Tag, groupTagChangedNotifyContract.OperatorID);
                                                }
                                                else
                                                {
                                                    bool broadcastMsgType = (a.Header.MessageType == this.messageTypeRoom.Broadcast);
                                                    if (broadcastMsgType)
                                                    {
                                                        SOLTADEX.Communication.Plus.Application.DynamicGroup.BroadcastContract2 broadcastContract = this.messageRouter.GetContract<SOLTADEX.Communication.Plus.Application.DynamicGroup.BroadcastContract2>(a);
                                                        // The sender comes from the message header, not from
                                                        // the contract. A header user ID equal to the
                                                        // literal FromServer is mapped to null. For example,
                                                        // FromServer yields null, while a header ID of any
                                                        // other value is passed through unchanged.
                                                        string senderID = null;
                                                        if (a.Header.UserID == "FromServer")
                                                        {
                                                            senderID = null;
                                                        }
                                                        else
                                                        {
                                                            senderID = a.Header.UserID;
                                                        }

                                                        // Information type, content and tag are passed from
                                                        // the contract as they are; only the sender ID is
                                                        // adjusted.
                                                        this.dynamicGroupAdapter.NotifyBroadcast(senderID, broadcastContract.GroupID, broadcastContract.InformationType, broadcastContract.Content, broadcastContract.Tag);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The only return statement. Every path, matched or not, ends here with null, so the
            // caller never receives a reply from this handler.
            return null;
        }
    }
}
