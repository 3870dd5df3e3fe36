/*
 * Routes incoming P2P session messages by header type to a hole puncher or a peer registry, both
 * taken from a ConnectionContext in Initialize. For UDP and TCP invitations, it first asks the
 * connector for the inviter's address and then hands that on. Help4UDP messages have their bodies
 * parsed and forwarded with the sender's user ID. Every branch returns null, so no reply message
 * is produced. The handlers are skipped when Initialize was not called or returned null, but an
 * invitation still triggers the address query.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using Messaging.Statistics;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using SOLTADEX.Communication.Basic.Server.UserManagement;

namespace P2PMessageHandling
{
    internal class P2PMessageRouter : MessageHandlerBase
    {
        private HolePuncher holePuncher;
        private PeerRegistry peerRegistry;
        private P2PSessionMessageTypeRoom messageTypeRoom;
        private ChannelBase serializer;
        private ConnectorBase connector;

        /// <summary>
        /// MessageTypes, Serializer and Connector must be set before CanProcess or ProcessMessage
        /// runs, since both dereference them without checks.
        /// </summary>
        public P2PSessionMessageTypeRoom MessageTypes { [MethodImpl(MethodImplOptions.NoInlining)] set => messageTypeRoom = value; }
        public ChannelBase Serializer { [MethodImpl(MethodImplOptions.NoInlining)] set => serializer = value; }
        internal ConnectorBase Connector { [MethodImpl(MethodImplOptions.NoInlining)] set => connector = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Initialize(ConnectionContext h)
        {
            holePuncher = h.GetHolePuncher();
            peerRegistry = h.GetPeerRegistry();
        }

        /// <summary>
        /// Accepts any type the table contains, including types that ProcessMessage falls through
        /// and ignores.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public bool CanProcess(int messageType) => messageTypeRoom.Contains(messageType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Message ProcessMessage(Message message)
        {
            if (message.Header.MessageType == messageTypeRoom.InviteUdpP2P)
            {
                // The inviter's ID comes from the message header, and the connector's query runs
                // even when no hole puncher is available.
                UserAddressInfo peerAddressInfo = connector.RequestUserAddress(message.Header.UserID);

                if (holePuncher != null)
                {
                    holePuncher.HandleInvitation(peerAddressInfo);
                }

                return null;
            }

            if (message.Header.MessageType == messageTypeRoom.InviteTcpP2P)
            {
                UserAddressInfo peerAddressInfo = connector.RequestUserAddress(message.Header.UserID);

                // TCP invitations go to the peer registry, while UDP ones go to the hole puncher.
                if (peerRegistry != null)
                {
                    peerRegistry.HandleInvitation(peerAddressInfo);
                }

                return null;
            }

            if (message.Header.MessageType == messageTypeRoom.Help4UDP_FeedbackVacancy)
            {
                ExpectedVacancyBodyContract body = serializer.ParseBody<ExpectedVacancyBodyContract>(message);

                // Rebuilds the packet that SendVacancyFeedback serialized, reading the whole byte
                // buffer from offset 0.
                StatisticsPacket buffService = StatisticsPacket.ReadFrom(body.Buff, 0, body.Buff.Length);

                if (holePuncher != null)
                {
                    holePuncher.OnVacancyFeedback(message.Header.UserID, buffService);
                }

                return null;
            }

            // ---------------------------对方反馈自己的公网终结点---------------------------
            if (message.Header.MessageType == messageTypeRoom.Help4UDP_SynAck)
            {
                if (holePuncher != null)
                {
                    // The body is parsed only when a hole puncher exists. Unlike
                    // GetMyPublicEndPoint, the IP is not trimmed before IPAddress.Parse.
                    var responseContract = serializer.ParseBody<PublicIPEResponseContract>(message);

                    holePuncher.OnSynAck(new IPEndPoint(IPAddress.Parse(responseContract.IP), responseContract.PublicPort), message.Header.UserID);
                }

                return null;
            }

            // ---------------------------测试PMTU---------------------------
            if (message.Header.MessageType == messageTypeRoom.Help4UDP_PMTUTestAck)
            {
                if (holePuncher != null)
                {
                    var body = serializer.ParseBody<PMTUTestAckContract>(message);

                    // Passes on the PMTU value the peer echoed in SendPmtuTest, tagged with the
                    // sender's ID.
                    holePuncher.OnPmtuTestAck(message.Header.UserID, body.Pmtu);
                }

                return null;
            }

            // ---------------------------对方请求退出---------------------------
            if (message.Header.MessageType == messageTypeRoom.Help4UDP_Exit)
            {
                if (holePuncher != null)
                {
                    var responseContract = serializer.ParseBody<PublicIPEResponseContract>(message);

                    // The Exit body carries the peer's public endpoint, built the same way as in
                    // the SynAck branch.
                    holePuncher.OnExit(message.Header.UserID, new IPEndPoint(IPAddress.Parse(responseContract.IP), responseContract.PublicPort));
                }

                return null;
            }

            // Message types that the table contains but no branch matches are dropped silently
            // with the same null result.
            return null;
        }
    }
}
