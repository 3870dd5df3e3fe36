/*
 * Builds peer-to-peer session messages for one user and sends them over a shared channel. The
 * channel, serializer and message-type table are injected through write-only properties, and
 * Initialize supplies the user ID stamped as sender on every message. All three must be set before
 * any send method runs, because each one dereferences them. RequestUserAddress and
 * GetMyPublicEndPoint use channel.Query and parse the reply body, while the invite and Help4UDP
 * methods hand the message to channel.Post and return nothing.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using App.Localization;
using Messaging.Statistics;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using SOLTADEX.Communication.Basic.Server.UserManagement;

namespace P2PConnectivity
{
    internal class P2PConnector : ConnectorBase
    {
        /// <summary>
        /// Becomes true only through Initialize; nothing in this class sets it back to false.
        /// </summary>
        private bool isReady;
        private string ownUserID;
        private Channel channel;
        private ChannelBase serializer;
        private P2PSessionMessageTypeRoom messageTypeRoom;

        public bool IsReady
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => isReady;
        }
        /// <summary>
        /// Sets the sender ID and the ready flag in one tuple assignment. Until this runs,
        /// ownUserID is null and every message built here carries a null sender.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public void Initialize(string userID) => (ownUserID, isReady) = (userID, true);
        /// <summary>
        /// These setters are write-only, so this class cannot read the injected collaborators back;
        /// each must be assigned before the first send.
        /// </summary>
        public Channel Transport { [MethodImpl(MethodImplOptions.NoInlining)] set => channel = value; }
        public ChannelBase Serializer { [MethodImpl(MethodImplOptions.NoInlining)] set => serializer = value; }
        public P2PSessionMessageTypeRoom MessageTypes { [MethodImpl(MethodImplOptions.NoInlining)] set => messageTypeRoom = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendLogon(P2PAddress address)
        {
            bool useLocalIP = address.PrivateIP != address.PublicIP;

            P2PLogonContract objectToSend = new P2PLogonContract(address, useLocalIP);

            // Unlike the other sends, this uses channel.Send with false and
            // ActionTypeOnChannelIsBusy.Continue. The last argument is a localized resource string
            // rather than a peer identifier.
            channel.Send(serializer.CreateMessage<P2PLogonContract>(ownUserID, messageTypeRoom.P2PLogon, objectToSend, ResourceStringLoader.LoadResourceString(31190)), false, ActionTypeOnChannelIsBusy.Continue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserAddressInfo RequestUserAddress(string userID)
        {
            Message request = serializer.CreateMessage<ReqUserDataContract>(ownUserID, messageTypeRoom.ReqUserData, new ReqUserDataContract(userID));

            // The request's own type, ReqUserData, is passed as the type to query on. The reply
            // body is parsed as ResUserDataContract and returned directly as UserAddressInfo.
            Message response = channel.Query(request, messageTypeRoom.ReqUserData);

            ResUserDataContract contract = serializer.ParseBody<ResUserDataContract>(response);

            return contract;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendInviteTcp(string anotherUserID)
        {
            // The invite carries no body, only a null GroupListRequest. The invited user's ID
            // travels in the final argument, which P2PMessageRouter later reads as the inviter's
            // ID from the header on the receiving side.
            Message request = serializer.CreateMessage<GroupListRequest>(ownUserID, messageTypeRoom.InviteTcpP2P, (GroupListRequest)null, anotherUserID);

            channel.Post(request, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendInviteUdp(string anotherUserID)
        {
            Message request = serializer.CreateMessage<GroupListRequest>(ownUserID, messageTypeRoom.InviteUdpP2P, (GroupListRequest)null, anotherUserID);

            channel.Post(request, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IPEndPoint GetMyPublicEndPoint()
        {
            Message request = serializer.CreateMessage(ownUserID, messageTypeRoom.GetMyPublicIPE);

            Message response = channel.Query(request, messageTypeRoom.GetMyPublicIPE);

            var contract = serializer.ParseBody<PublicIPEResponseContract>(response);

            // The IP string is trimmed before parsing, so surrounding whitespace in the reply is
            // tolerated. IPAddress.Parse still throws on any text that is not an address.
            return new IPEndPoint(IPAddress.Parse(contract.IP.Trim()), contract.PublicPort);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendVacancyFeedback(string remoteEndPoint, StatisticsPacket writer)
        {
            // The buffer is sized exactly to ByteCount and filled from offset 0. P2PMessageRouter
            // reverses this with StatisticsPacket.ReadFrom over the full buffer length.
            byte[] bodyBuff = new byte[writer.ByteCount];

            writer.WriteTo(bodyBuff, 0);

            var vcancyBody = new ExpectedVacancyBodyContract(bodyBuff);

            Message request = serializer.CreateMessage<ExpectedVacancyBodyContract>(ownUserID, messageTypeRoom.Help4UDP_FeedbackVacancy, vcancyBody, remoteEndPoint);

            channel.Post(request, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendSynAck(string remoteEndPoint, AgileIPE publicIPE, string selfUserID)
        {
            // SynAck and Exit both carry the public endpoint in a PublicIPEResponseContract and
            // differ only in message type.
            var contract = new PublicIPEResponseContract(publicIPE.IPAddress, publicIPE.Port);

            Message request = serializer.CreateMessage<PublicIPEResponseContract>(ownUserID, messageTypeRoom.Help4UDP_SynAck, contract, remoteEndPoint);

            channel.Post(request, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendPmtuTest(string receiverEndPoint, ushort pmtu)
        {
            // The pmtu value is wrapped as is and addressed to the receiver endpoint string.
            var contract = new PMTUTestAckContract(pmtu);

            Message request = serializer.CreateMessage<PMTUTestAckContract>(ownUserID, messageTypeRoom.Help4UDP_PMTUTestAck, contract, receiverEndPoint);

            channel.Post(request, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendExit(AgileIPE publicIPE, string receiverEndPoint)
        {
            var contract = new PublicIPEResponseContract(publicIPE.IPAddress, publicIPE.Port);

            Message request = serializer.CreateMessage<PublicIPEResponseContract>(ownUserID, messageTypeRoom.Help4UDP_Exit, contract, receiverEndPoint);

            channel.Post(request, null);
        }
    }
}
