/*
 * Answers session-control messages such as pings, heartbeats, endpoint lookups, logons, kick-outs,
 * online-user lists and online queries. ProcessMessage compares the header's message type with the
 * injected MessageTypes table. Request types get a reply built by deriving a header from the
 * request through the message builder and attaching a response contract. Relay and notify cases
 * post through the message sender and return null. The collaborators are supplied through
 * properties and must be set before messages arrive, and successful logons are reported to
 * UserLoggedOn subscribers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application.Basic;
using SOLTADEX.Packets.Sudp.Enterprise;
using ESBasic;
using App.Processing.Contracts;
using ChannelMessage = ChannelRequests.Message;

namespace RoomMessaging
{
    /// <summary>
    /// 验证消息处理器。
    /// </summary>
    internal class RoomMessageHandler : IMessageProcessor
    {
        private FriendFilter onlineChecker;
        /// <summary>
        /// Backing delegate for the UserLoggedOn event; stays null until someone subscribes, which
        /// is why the logon branch checks it before invoking.
        /// </summary>
        private CbGeneric<string, IPEndPoint> loginedUserCollector;
        private BasicMessageTypeRoom messageTypes = null;
        private IUserManager userManager = null;
        private IMessageBuilder messageBuilder = null;
        private IMessageSender messageSender = null;
        /// <summary>
        /// When false, heartbeat packets are swallowed instead of echoed back.
        /// </summary>
        private bool acceptHeartBeats = true;
        /// <summary>
        /// Starts with a default verifier, and the UserVerifier setter replaces null with a new
        /// default, so VerifyUser always has a target.
        /// </summary>
        private IUserVerifier userVerifier = new DefaultUserVerifier();
        /// <summary>
        /// Copied unchanged into every logon response; it does not change how verification is done
        /// here.
        /// </summary>
        private bool isSecureLogon = false;
        /// <summary>
        /// Also only copied into the logon response; a false value does not stop the handler from
        /// verifying or reporting a successful logon.
        /// </summary>
        private bool allowLogon = true;

        public BasicMessageTypeRoom MessageTypes
        {
            get { return this.messageTypes; }
            set { this.messageTypes = value; }
        }

        public IUserManager UserManager
        {
            set { this.userManager = value; }
        }

        public IMessageBuilder MessageBuilder
        {
            set { this.messageBuilder = value; }
        }

        public IMessageSender MessageSender
        {
            get { return this.messageSender; }
            set { this.messageSender = value; }
        }

        /// <summary>
        /// 是否回应心跳包
        /// </summary>
        public bool AcceptHeartBeats
        {
            get { return this.acceptHeartBeats; }
            set { this.acceptHeartBeats = value; }
        }

        public IUserVerifier UserVerifier
        {
            set { this.userVerifier = value ?? new DefaultUserVerifier(); }
        }

        public FriendFilter OnlineChecker
        {
            set { this.onlineChecker = value; }
        }

        public bool IsSecureLogon
        {
            set { this.isSecureLogon = value; }
        }

        public bool AllowLogon
        {
            get { return this.allowLogon; }
            set { this.allowLogon = value; }
        }

        #region IMsgProcesser 成员

        /// <summary>
        /// 是否能够处理相应的消息包
        /// </summary>
        public bool CanProcess(int type)
        {
            // MessageTypes must be assigned before this is called, since the lookup goes straight
            // through the field.
            return this.messageTypes.Contains(type);
        }

        /// <summary>
        /// 处理消息包
        /// </summary>
        public ChannelMessage ProcessMessage(ChannelMessage sudpPacket)
        {
            // Branches are tested in order and the first matching type wins; a returned packet is
            // the reply, while null means no reply.
            if (sudpPacket.Header.MessageType == this.messageTypes.PingByServer)
            {
                // When MyDocker.Instance holds the destination user, the server answers the ping
                // itself; otherwise the original packet is posted onward unchanged.
                if (MyDocker.Instance.ContainsUser(sudpPacket.Header.DestUserID))//目标用户还在线上
                {
                    IMessageHeaderBuilder header = this.messageBuilder.CopyBackHeaderAndReArrangePacketType(sudpPacket.Header);
                    // The derived header keeps the request's routing but its type is overwritten
                    // so the reply is a PingAck carrying the same PingContract.
                    header.MessageType = this.messageTypes.PingAck;
                    PingContract pcContract = ((IMessageBuilderExtensions)this.messageBuilder).GetContractFromPacket<PingContract>(sudpPacket);

                    return ((IMessageBuilderExtensions)this.messageBuilder).BuildPacketWithContract<PingContract>(header, pcContract);
                }
                else
                {
                    this.messageSender.PostMessage(sudpPacket, ActionTypeOnChannelIsBusy.Continue);
                    return null;
                }
            }
            else if (sudpPacket.Header.MessageType == this.messageTypes.PingAck)//ping ack
            {
                // An ack is forwarded only when MyDocker.Instance does not hold the destination
                // user; when it does, the ack is dropped here.
                if (!MyDocker.Instance.ContainsUser(sudpPacket.Header.DestUserID))//目标用户正好通讯中断,需要发ping ack通知
                {
                    this.messageSender.PostMessage(sudpPacket, ActionTypeOnChannelIsBusy.Continue);
                }
                return null;
            }
            else if (sudpPacket.Header.MessageType == this.messageTypes.HeartBeat)
            {
                // The heartbeat is echoed as the very same packet object.
                return this.acceptHeartBeats ? sudpPacket : null;
            }
            else if (sudpPacket.Header.MessageType == this.messageTypes.GetMyIPE)
            {
                IMessageHeaderBuilder header = this.messageBuilder.CopyBackHeaderAndReArrangePacketType(sudpPacket.Header);
                // Reports the endpoint the user manager recorded for the requesting user, split
                // into an address string and a port.
                IPEndPoint newUserIpe = this.userManager.GetUserIpe(sudpPacket.Header.UserID);
                UserIpeResContract contract = new UserIpeResContract(newUserIpe.Address.ToString(), newUserIpe.Port);
                return ((IMessageBuilderExtensions)this.messageBuilder).BuildPacketWithContract<UserIpeResContract>(header, contract);
            }
            else if (sudpPacket.Header.MessageType == this.messageTypes.Logon)
            {
                IMessageHeaderBuilder header = this.messageBuilder.CopyBackHeaderAndReArrangePacketType(sudpPacket.Header);
                ReqLogonContract reqContract = ((IMessageBuilderExtensions)this.messageBuilder).GetContractFromPacket<ReqLogonContract>(sudpPacket);

                String error = null;
                // The verifier decides only between Succeed and Failed and may fill error with a
                // reason.
                LogonResult result = this.userVerifier.VerifyUser(reqContract.SystemToken, sudpPacket.Header.UserID, reqContract.Password, out error) ? LogonResult.Succeed : LogonResult.Failed;
                // In Reject relogon mode a verified user who is already online is downgraded; for
                // example, a correct password for a user the online checker already holds yields
                // HadLoggedOn with no error text, and no UserLoggedOn event fires.
                if (result == LogonResult.Succeed && this.userManager.RelogonMode == RelogonModeInEnterprise.Reject && this.onlineChecker.ContainsUser(sudpPacket.Header.UserID))
                {
                    error = null;
                    result = LogonResult.HadLoggedOn;
                }

                if (result == LogonResult.Succeed)
                {
                    // Subscribers run synchronously with the user ID and the packet's source
                    // address, before the response is built.
                    if (this.loginedUserCollector != null)
                    {
                        this.loginedUserCollector(sudpPacket.Header.UserID, sudpPacket.SourceAddress);
                    }
                }
                // A response is built for every outcome, including failures, so the client always
                // learns the result.
                return ((IMessageBuilderExtensions)this.messageBuilder).BuildPacketWithContract<ResLogonContract>(header, new ResLogonContract(result, error, Licensing.LicenseChecker.GetDataSynResult(), this.isSecureLogon, this.allowLogon));
            }
            else if (sudpPacket.Header.MessageType == this.messageTypes.KickOut)
            {
                KickOutContract contract = ((IMessageBuilderExtensions)this.messageBuilder).GetContractFromPacket<KickOutContract>(sudpPacket);
                // When the user manager has no endpoint for the kicked user, no notification is
                // sent; the requester gets no reply in either case.
                IPEndPoint ipe = this.userManager.GetUserIpe(contract.UserBeKickedOut);
                if (ipe != null)
                {
                    ChannelMessage packet = this.messageBuilder.BuildNotifySudpPacket<INotifyContract>(TextDecoder.Decode("XwAwAA=="), this.messageTypes.BeingKickedOutNotify, (INotifyContract)null, contract.UserBeKickedOut);
                    this.messageSender.PostMessage(packet, ipe, ActionTypeOnChannelIsBusy.Continue);
                }
                return null;
            }
            else if (sudpPacket.Header.MessageType == this.messageTypes.GetAllOnlineUsers)
            {
                // The reply lists every user the user manager returns, wrapped in one contract.
                List<string> users = this.userManager.GetAllUsers();
                ResUsersContract contract = new ResUsersContract(users);

                IMessageHeaderBuilder header = this.messageBuilder.CopyBackHeaderAndReArrangePacketType(sudpPacket.Header);
                return ((IMessageBuilderExtensions)this.messageBuilder).BuildPacketWithContract<ResUsersContract>(header, contract);
            }
            else if (sudpPacket.Header.MessageType == this.messageTypes.QueryOnline)
            {
                IMessageHeaderBuilder header = this.messageBuilder.CopyBackHeaderAndReArrangePacketType(sudpPacket.Header);
                QueryOnlineContract reqContract = ((IMessageBuilderExtensions)this.messageBuilder).GetContractFromPacket<QueryOnlineContract>(sudpPacket);
                // Online status here comes from the online checker, not from MyDocker.Instance as
                // in the ping branches.
                bool isOnline = this.onlineChecker.ContainsUser(reqContract.UserID);
                ResOnlineContract resContract = new ResOnlineContract(isOnline);

                return ((IMessageBuilderExtensions)this.messageBuilder).BuildPacketWithContract<ResOnlineContract>(header, resContract);
            }
     
            return null;
        }

        public void SubscribeToPushOuts()
        {
            // Each call adds another handler, so calling it twice sends every push-out
            // notification twice; UserManager must be set first.
            this.userManager.SomeOneBeingPushedOut += new CbGeneric<UserModel.UserInfo>(userManager_SomeOneBeingPushedOut);
        }

        void userManager_SomeOneBeingPushedOut(UserModel.UserInfo pushedOutPerson)
        {
            ChannelMessage sudpPacket = this.messageBuilder.BuildNotifySudpPacket<INotifyContract>(TextDecoder.Decode("XwAwAA=="), this.messageTypes.BeingPushedOutNotify, (INotifyContract)null, pushedOutPerson.PushedOutID);
            // The notification goes to the endpoint carried in the pushed-out user's info rather
            // than one looked up from the user manager.
            this.messageSender.PostMessage(sudpPacket, pushedOutPerson.PushedOutPersonIpe, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// 通知被踢出的用户
        /// </summary>
        public void NotifyUserKickedOut(string userID)
        {
            // Same notification as the KickOut message branch, but for a given user ID; an unknown
            // user leaves nothing sent.
            IPEndPoint ipe = this.userManager.GetUserIpe(userID);
            if (ipe != null)
            {
                ChannelMessage packet = this.messageBuilder.BuildNotifySudpPacket<INotifyContract>(TextDecoder.Decode("XwAwAA=="), this.messageTypes.BeingKickedOutNotify, (INotifyContract)null, userID);
                this.messageSender.PostMessage(packet, ipe, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        public event CbGeneric<string, IPEndPoint> UserLoggedOn
        {
            // Subscribing and unsubscribing combine delegates on the backing field, so removing a
            // handler that was never added leaves the list unchanged.
            add { this.loginedUserCollector += value; }
            remove { this.loginedUserCollector -= value; }
        }
        #endregion
    }
}
