/*
 * Handles incoming peer-to-peer session messages by matching the header's message type against the
 * attached type table and forwarding each one to a local component. An invitation triggers a
 * blocking address lookup through the session client, then a background connect: TCP invites go to
 * the session tracker and UDP invites to the channel manager. The Help4UDP messages decode their
 * contract and then either dispatch on the channel manager or raise one of its events. The Attach
 * methods and Initialize must run before messages arrive, and ProcessMessage returns null for
 * every type, so no reply message is produced.
 */
namespace App.P2P.Handlers
{
    internal class P2PMessageHandler : Handlers2.IMessageHandler
    {
        private global::P2P.Channels.P2PChannelManager _ChannelManager;

        private SessionTracker _SessionTracker;

        private SOLTADEX.Communication.Plus.Application.P2PSession.P2PSessionMessageTypeRoom _MessageType;

        private Transport5.ContractDispatcher _Dispatcher;

        private Messaging2.ChannelSender _Client;

        public void AttachMessageTypes(SOLTADEX.Communication.Plus.Application.P2PSession.P2PSessionMessageTypeRoom messageType)
        {
            _MessageType = messageType;
        }

        public void AttachSerializer(Transport5.ContractDispatcher dispatcher)
        {
            _Dispatcher = dispatcher;
        }

        internal void AttachSessionClient(Messaging2.ChannelSender client)
        {
            _Client = client;
        }

        internal void Initialize(PeerContext context)
        {
            // Either component may come back null; every use below checks for null and then skips
            // that message's action silently.
            _ChannelManager = context.GetChannelManager();
            _SessionTracker = context.GetSessionTracker();
        }

        public bool CanProcess(int messageType)
        {
            // Accepts any type in the attached table, including types ProcessMessage has no branch
            // for; those fall through to the null return.
            return _MessageType.Contains(messageType);
        }

        public ChannelRequests.Message ProcessMessage(ChannelRequests.Message receivedMessage)
        {
            if (receivedMessage.Header.MessageType == _MessageType.InviteTcpP2P)
            {
                // The lookup is a blocking query keyed by the header UserID, and it runs before
                // the null check, so it happens even when no tracker is set.
                var userAddressInfo = _Client.GetUserAddress(receivedMessage.Header.UserID);
                if (_SessionTracker != null)
                {
                    _SessionTracker.ConnectUserInBackground(userAddressInfo);
                }
            }
            else if (receivedMessage.Header.MessageType == _MessageType.InviteUdpP2P)
            {
                var partnerAddress = _Client.GetUserAddress(receivedMessage.Header.UserID);
                if (_ChannelManager != null)
                {
                    _ChannelManager.ConnectUserInBackground(partnerAddress);
                }
            }
            else if (receivedMessage.Header.MessageType == _MessageType.Help4UDP_FeedbackVacancy)
            {
                var expectedVacancyBodyContract = _Dispatcher.GetMessageContractObject<SOLTADEX.Communication.Plus.Application.P2PSession.ExpectedVacancyBodyContract>(receivedMessage);
                // Decodes the IdListPayload that SendBufferedFeedback serialized, reading the full
                // buffer; this happens even when no channel manager is set.
                var payload = Buffers.IdListPayload.Deserialize(expectedVacancyBodyContract.Buff, 0, expectedVacancyBodyContract.Buff.Length);
                if (_ChannelManager != null)
                {
                    _ChannelManager.DispatchMessage(receivedMessage.Header.UserID, payload);
                }
            }
            else if (receivedMessage.Header.MessageType == _MessageType.Help4UDP_SynAck)
            {
                if (_ChannelManager != null)
                {
                    var responseContract = _Dispatcher.GetMessageContractObject<SOLTADEX.Communication.Plus.Application.P2PSession.PublicIPEResponseContract>(receivedMessage);
                    // IP is parsed without trimming, so the text must already be a bare address or
                    // Parse throws.
                    _ChannelManager.RaiseDataReceived(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(responseContract.IP), responseContract.PublicPort), receivedMessage.Header.UserID);
                }
            }
            else if (receivedMessage.Header.MessageType == _MessageType.Help4UDP_Exit)
            {
                if (_ChannelManager != null)
                {
                    var responseContract2 = _Dispatcher.GetMessageContractObject<SOLTADEX.Communication.Plus.Application.P2PSession.PublicIPEResponseContract>(receivedMessage);
                    // The argument order differs from RaiseDataReceived: the user ID comes first,
                    // then the endpoint.
                    _ChannelManager.RaiseDisconnect(receivedMessage.Header.UserID, new System.Net.IPEndPoint(System.Net.IPAddress.Parse(responseContract2.IP), responseContract2.PublicPort));
                }
            }
            else if (receivedMessage.Header.MessageType == _MessageType.Help4UDP_PMTUTestAck)
            {
                if (_ChannelManager != null)
                {
                    var contract = _Dispatcher.GetMessageContractObject<SOLTADEX.Communication.Plus.Application.P2PSession.PMTUTestAckContract>(receivedMessage);
                    // Pmtu is the ushort value that SendPmtuTest put in the contract.
                    _ChannelManager.RaiseConnect(receivedMessage.Header.UserID, contract.Pmtu);
                }
            }

            return null;
        }
    }
}
