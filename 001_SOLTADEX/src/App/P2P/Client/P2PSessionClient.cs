/*
 * Builds and sends the client side of a peer-to-peer session protocol. Each method wraps a
 * contract in a message through the attached dispatcher and pushes it over the attached channel,
 * either fire-and-forget or as a blocking query whose reply is decoded back. Start and the three
 * Attach methods must all run before any send or query, because those fields are dereferenced
 * without checks. Every message is created with the string given to Start as its first argument.
 */
namespace App.P2P.Client
{
    internal class P2PSessionClient : Messaging2.ChannelSender
    {
        /// <summary>
        /// Reports only whether Start has been called; nothing in this class sets it back to false.
        /// </summary>
        private bool isSet;

        private string _LocalIPE;

        private Channels2.ChannelSender _Channel;

        private Transport5.ContractDispatcher _Dispatcher;

        private SOLTADEX.Communication.Plus.Application.P2PSession.P2PSessionMessageTypeRoom _MessageType;

        public bool IsStarted()
        {
            return isSet;
        }

        public void Start(string q)
        {
            // Stored for use as the first CreateMessage argument of every later message; calling
            // Start again replaces it.
            _LocalIPE = q;
            isSet = true;
        }

        public void AttachTransport(Channels2.ChannelSender channel)
        {
            _Channel = channel;
        }

        public void AttachSerializer(Transport5.ContractDispatcher dispatcher)
        {
            _Dispatcher = dispatcher;
        }

        public void AttachMessageTypes(SOLTADEX.Communication.Plus.Application.P2PSession.P2PSessionMessageTypeRoom messageType)
        {
            _MessageType = messageType;
        }

        public void SendLogon(SOLTADEX.Communication.Basic.Server.UserManagement.P2PAddress u)
        {
            // c is true when the private and public addresses differ, and it travels in the logon
            // contract alongside the address itself.
            var c = u.PrivateIP != u.PublicIP;
            var e = new SOLTADEX.Communication.Plus.Application.P2PSession.P2PLogonContract(u, c);
            // The final CreateMessage argument comes from an embedded resource, in the slot where
            // the other sends pass a peer string. The send passes false and the Continue
            // busy-channel action.
            _Channel.Send(_Dispatcher.CreateMessage<SOLTADEX.Communication.Plus.Application.P2PSession.P2PLogonContract>(_LocalIPE, _MessageType.P2PLogon, e, Resources.ResourceDecoder.ReadEmbeddedString(10772)), false, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
        }

        public SOLTADEX.Communication.Plus.Application.P2PSession.UserAddressInfo GetUserAddress(string q)
        {
            var request = _Dispatcher.CreateMessage<SOLTADEX.Communication.Plus.Application.P2PSession.ReqUserDataContract>(_LocalIPE, _MessageType.ReqUserData, new SOLTADEX.Communication.Plus.Application.P2PSession.ReqUserDataContract(q));
            // Blocks until the reply to the ReqUserData query arrives. The assignment below
            // compiles only because ResUserDataContract converts to UserAddressInfo, by
            // inheritance or by an implicit conversion.
            var response = _Channel.QueryBlocking(request, _MessageType.ReqUserData);
            var resUserDataContract = _Dispatcher.GetMessageContractObject<SOLTADEX.Communication.Plus.Application.P2PSession.ResUserDataContract>(response);
            SOLTADEX.Communication.Plus.Application.P2PSession.UserAddressInfo userAddressInfo = resUserDataContract;
            return userAddressInfo;
        }

        public void SendInviteTcp(string q)
        {
            // No body is sent, so the message type alone is the invitation, and q fills the slot
            // that carries the peer in the other sends. P2PMessageHandler reacts to this type by
            // fetching the sender's address.
            var message = _Dispatcher.CreateMessage<Payloads2.EmptyBody>(_LocalIPE, _MessageType.InviteTcpP2P, (Payloads2.EmptyBody)null, q);
            _Channel.SendMessage(message, null);
        }

        public void SendInviteUdp(string q)
        {
            // Same as SendInviteTcp but with the UDP invite type, which the handler routes to the
            // channel manager instead of the session tracker.
            var message = _Dispatcher.CreateMessage<Payloads2.EmptyBody>(_LocalIPE, _MessageType.InviteUdpP2P, (Payloads2.EmptyBody)null, q);
            _Channel.SendMessage(message, null);
        }

        public System.Net.IPEndPoint GetPublicEndPoint()
        {
            var request = _Dispatcher.CreateMessage(_LocalIPE, _MessageType.GetMyPublicIPE);
            var response = _Channel.QueryBlocking(request, _MessageType.GetMyPublicIPE);
            var rc = _Dispatcher.GetMessageContractObject<SOLTADEX.Communication.Plus.Application.P2PSession.PublicIPEResponseContract>(response);
            return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(rc.IP.Trim()), rc.PublicPort);
        }

        public void SendBufferedFeedback(string peerIP, Buffers.IdListPayload payload)
        {
            // The buffer is sized exactly to the serialized payload and filled from offset 0. This
            // matches the handler, which deserializes the whole Buff starting at 0.
            var bytes = new byte[payload.GetSerializedSize()];
            payload.Serialize(bytes, 0);
            var e = new SOLTADEX.Communication.Plus.Application.P2PSession.ExpectedVacancyBodyContract(bytes);
            var message = _Dispatcher.CreateMessage<SOLTADEX.Communication.Plus.Application.P2PSession.ExpectedVacancyBodyContract>(_LocalIPE, _MessageType.Help4UDP_FeedbackVacancy, e, peerIP);
            _Channel.SendMessage(message, null);
        }

        public void SendSynAck(string peer, SOLTADEX.Communication.Basic.AgileIPE ipe, string reserved)
        {
            // The endpoint is carried in a PublicIPEResponseContract, the same shape the handler
            // parses back into an IPEndPoint before raising data received.
            var c = new SOLTADEX.Communication.Plus.Application.P2PSession.PublicIPEResponseContract(ipe.IPAddress, ipe.Port);
            var message = _Dispatcher.CreateMessage<SOLTADEX.Communication.Plus.Application.P2PSession.PublicIPEResponseContract>(_LocalIPE, _MessageType.Help4UDP_SynAck, c, peer);
            _Channel.SendMessage(message, null);
        }

        public void SendPmtuTest(string peerIP, ushort pmtu)
        {
            // On the receiving side, the handler passes the Pmtu from this contract to
            // RaiseConnect.
            var contract = new SOLTADEX.Communication.Plus.Application.P2PSession.PMTUTestAckContract(pmtu);
            var message = _Dispatcher.CreateMessage<SOLTADEX.Communication.Plus.Application.P2PSession.PMTUTestAckContract>(_LocalIPE, _MessageType.Help4UDP_PMTUTestAck, contract, peerIP);
            _Channel.SendMessage(message, null);
        }

        public void SendExit(SOLTADEX.Communication.Basic.AgileIPE notifierAIPE, string peer)
        {
            // Reuses PublicIPEResponseContract to name the notifying endpoint, which the receiving
            // handler turns into a disconnect for the sender.
            var exitContract = new SOLTADEX.Communication.Plus.Application.P2PSession.PublicIPEResponseContract(notifierAIPE.IPAddress, notifierAIPE.Port);
            var message = _Dispatcher.CreateMessage<SOLTADEX.Communication.Plus.Application.P2PSession.PublicIPEResponseContract>(_LocalIPE, _MessageType.Help4UDP_Exit, exitContract, peer);
            _Channel.SendMessage(message, null);
        }
    }
}
