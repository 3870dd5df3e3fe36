/*
 * Wraps a P2P-enabled channel client and a client peer in P2P mode, turning the peer's connect and
 * disconnect events into P2PChannelOpened and P2PChannelClosed notifications keyed by user ID.
 * StartSession must run before any other member: it stores the settings, port and message-type
 * room, then builds and initializes both objects. The user-facing calls first look up the user's
 * endpoint through the peer, then act on the channel client. Restart and Stop tear the channel
 * client down through Shutdown and Dispose.
 */
using ESBasic;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using SOLTADEX.Communication.Plus.Core;
using SOLTADEX.Communication.Plus.Core.P2PKit.NATCommand;
using SOLTADEX.Communication.Plus.PeerEnd;
using SOLTADEX.Communication.Tcp;
using PeerModels;
using System.Net;
using System.Security.Authentication;

namespace P2PChannelHost
{
    internal class P2PChannelManager : IChannelStateListener
    {
        private Configuration.ChannelSettings settings;

        private ChannelClient channelClient;

        private ClientPeer clientPeer;

        private bool isSameServer;

        private int sessionPort;

        private P2PSessionMessageTypeRoom messageTypeRoom;

        public event CbGeneric<string, IPEndPoint, bool> P2PChannelOpened = delegate { };

        public event CbGeneric<string> P2PChannelClosed = delegate { };

        public void StartSession(string serverAddress, int port, Configuration.ChannelSettings config, P2PSessionMessageTypeRoom roomNumber)
        {
            settings = config;
            sessionPort = port;
            // Exact string comparison between the configured server IP and the address passed in;
            // the opened event later reports the inverse of this flag.
            isSameServer = (settings.GetServerIPAddress() == serverAddress);
            messageTypeRoom = roomNumber;
            Initialize();
        }

        private void Initialize()
        {
            channelClient = SessionFactories.SessionFactory.CreateChannelClient(settings.GetContractHelper(), false, null, SslProtocols.None, false);
            channelClient.SetPort(sessionPort);
            channelClient.SetCustomizeHandler(null);
            channelClient.SetP2PEnabled(true);
            channelClient.SetChannelStateListener(this);
            channelClient.SetHeartBeatSpan(settings.GetHeartBeatSpan());
            channelClient.SetHeartBeatTimeout(settings.GetHeartBeatTimeout());
            channelClient.SetMaxMessageSize(settings.GetMaxMessageSize());
            channelClient.SetBufferSize(settings.GetBufferSize());
            channelClient.SetSendTimeout(settings.GetSendTimeout());
            channelClient.SetClientType(settings.GetClientType());
            channelClient.SetLogger(settings.GetLogger());
            // The peer is given the already configured channel client before either is
            // initialized.
            clientPeer = new ClientPeer();
            clientPeer.SetPeerMode(ClientPeerMode.P2P);
            clientPeer.SetMaxRetryCount(0);
            clientPeer.SetChannelClient(channelClient);
            clientPeer.SomeOneConnected += OnSomeOneConnected;
            clientPeer.SomeOneDisconnected += OnSomeOneDisconnected;
            clientPeer.Initialize();
            channelClient.Initialize();
        }

        private void OnSomeOneDisconnected(PeerInfo peer, AuditDetail detail)
        {
            this.P2PChannelClosed(peer.UserID);
        }

        private void OnSomeOneConnected(PeerInfo peer)
        {
            this.P2PChannelOpened(peer.UserID, peer.GetEndPoint(), !isSameServer);
        }

        /// <summary>
        /// Unlike Stop, this disposes the channel client without calling Shutdown first.
        /// </summary>
        public void ReleaseServer()
        {
            channelClient.Dispose();
        }

        public void Stop()
        {
            channelClient.Shutdown();
            channelClient.Dispose();
        }

        public void Restart()
        {
            // Builds a new channel client and peer and re-registers the handlers; the earlier
            // instances are shut down and replaced, not reused.
            clientPeer.SomeOneConnected -= OnSomeOneConnected;
            // Unhooking the current peer means that, once Initialize replaces it, it can no longer
            // raise the open and close events through this manager.
            clientPeer.SomeOneDisconnected -= OnSomeOneDisconnected;
            channelClient.Shutdown();
            channelClient.Dispose();
            Initialize();
        }

        public void DisconnectUser(string remoteUserID)
        {
            // An unknown user has no endpoint, so the call does nothing.
            IPEndPoint val = clientPeer.GetUserEndPoint(remoteUserID);
            if (val == null)
            {
                return;
            }
            channelClient.CloseChannel(val, AuditDetail.None);
        }

        /// <summary>
        /// Tri-state result: null when the peer knows no endpoint for the user, otherwise whether
        /// the channel client has that endpoint's channel open.
        /// </summary>
        public bool? GetUserOnline(string remoteUserID)
        {
            IPEndPoint val = clientPeer.GetUserEndPoint(remoteUserID);
            if (val == null)
            {
                return null;
            }
            return channelClient.IsChannelOpened(val);
        }

        public bool IsUserOnline(string remoteUserID)
        {
            // Uses the peer's own online view rather than the channel client's channel state.
            return clientPeer.IsUserOnLine(remoteUserID);
        }

        public void SendMessage(string remoteUserID, ChannelRequests.Message message, bool forceViaServer, ActionTypeOnChannelIsBusy actionType)
        {
            IPEndPoint val = clientPeer.GetUserEndPoint(remoteUserID);
            if (val == null)
            {
                return;
            }
            // When forced, the message is sent through the IChannelHandler interface's
            // SendMessage; otherwise SendDirect is used.
            if (forceViaServer)
            {
                ((IChannelHandler)channelClient).SendMessage(val, message, actionType);
            }
            else
            {
                channelClient.SendDirect(val, message, actionType);
            }
        }

        public bool HandleChannelMessage(IPEndPoint serverSessionEp, P2PSessionChanelState openType, ChannelRequests.Message responseMessage)
        {
            // Returns false only for a Tcp-state message whose type is not the room's
            // TcpP2PChannelTest; messages in any other state are accepted without binding.
            if (openType == P2PSessionChanelState.Tcp && responseMessage.Header.MessageType != messageTypeRoom.TcpP2PChannelTest)
            {
                return false;
            }
            if (openType == P2PSessionChanelState.Tcp)
            {
                // Binds the server session endpoint to the user ID taken from the test message's
                // header.
                channelClient.BindUserEndPoint(serverSessionEp, responseMessage.Header.UserID);
            }
            return true;
        }
    }
}
