/*
 * Builds and runs a client-side messaging stack over a single server channel. Initialize checks
 * the user ID and picks a logger. It then wraps a new channel in a response tracker and proxy
 * channel, and creates six initialized message-type rooms with their handlers: basic, custom, P2P
 * session, file, contacts and group. Those handlers are collected into a MessageDispatcher that a
 * router feeds; the channel is configured and the client logs on. Every component shares the same
 * channel, proxy channel and contract serializer. The guarded setters must be called before
 * Initialize, because afterwards any change throws. Channel callbacks drive relogon, interruption
 * handling and offline cleanup, and Close disposes the stack and reopens the setters.
 */
using System;
using System.Threading.Tasks;
using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application;
using SOLTADEX.Communication.Plus.Application.Basic;
using SOLTADEX.Communication.Plus.Application.Contacts;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;
using SOLTADEX.Communication.Plus.Application.DynamicGroup;
using SOLTADEX.Communication.Plus.Application.FileTransfering;
using SOLTADEX.Communication.Plus.Application.P2PSession;

namespace App.Client
{
    /// <summary>
    /// Holds the whole client graph in fields, so one instance serves one logon at a time;
    /// RequestFileToken builds the same graph for a one-off query instead.
    /// </summary>
    internal class ChatClient : Networking3.ChannelClient, P11hQLWQSdkYZfMPGtc.IClientEngine
    {
        /// <summary>
        /// Raises the public events by an embedded name through Action; Initialize gives it the
        /// chosen logger before any channel callback can fire.
        /// </summary>
        private ESBasic.Helpers.EventSafeTrigger eventSafeTrigger;
        private jXYl8yojw1Z8iTDxc2h.SecurityLogMonitor securityLogMonitor;
        /// <summary>
        /// Copied from the logon response; while false, GetP2PChannel throws even if a peer context
        /// could exist.
        /// </summary>
        private bool p2pEnabled;
        /// <summary>
        /// Null until Initialize or RequestFileToken creates it, which is why GetServerEndPoint,
        /// Connected and Close test it for null first.
        /// </summary>
        private Configuration.ChannelSettings channel;
        private gHJI7XTeVdeZqDa9Ult.HeartbeatWatcher heartbeatWatcher;
        /// <summary>
        /// Attached to the channel and wrapped by the proxy channel, so every send made through the
        /// proxy and every dispatched reply goes through it; its cache time is 0 or 10 seconds,
        /// chosen in Initialize.
        /// </summary>
        private vfZk1vvxUggwO3nGb6J.ResponseTracker responseTracker;
        private MessageRelay.MessageDispatcher messageDispatcher;
        private CcjMekrrVb4XF0IZNgw.FileReceiver fileReceiver;
        private LUXioBrD2rWBi26uKce.FileTransferController fileTransferController;
        /// <summary>
        /// Set true only at the very end of a successful Initialize and false again in Close; the
        /// guarded setters and CurrentUserID test it.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Kept after Initialize because OnRelogon logs on again with the same password after the
        /// channel is rebuilt.
        /// </summary>
        private string password;
        private LQTgthW9ADGbM1EbYO4.ContractSerializer contractSerializer;
        private string logPath;
        private IAgileLogger logger;
        private bool securityLogEnabled;
        private Plus.Client.ChatClient plusClient;
        private MessagingChannels.MessageChannel messageChannel;
        private iYDaujErlReybMkWM6k.FileTransferSender fileTransferSender;
        private iG1CXrfVPmHdmCcuoGe.PeerContext peerContext;
        private cfVgHvTHSYSsuuwnoNG.ContactsManager contactsManager;
        private DynamicGroupClient.GroupManager groupManager;
        /// <summary>
        /// Passed to the HeartbeatWatcher as its interval, except in P2P mode where 0 is passed
        /// instead.
        /// </summary>
        private int retryInterval;
        /// <summary>
        /// Given to the ResponseTracker when it is built, so a change only matters before
        /// Initialize or RequestFileToken.
        /// </summary>
        private int connectTimeout;
        private Socks5Client.Socks5Connector serverInfo;
        /// <summary>
        /// Sent together with the password on every logon, including relogon, and has no guard, so
        /// a change made after Initialize applies to the next relogon.
        /// </summary>
        private string systemToken;
        private string currentUserID;
        /// <summary>
        /// Used as the peer server address; when it is null and the server asks the client to act
        /// as P2P server, Initialize fills it with the server address and the next port.
        /// </summary>
        private AgileIPE callbackEndPoint;
        /// <summary>
        /// Read only while the stack is built; when true, heartbeat interval is 0, the dispatcher
        /// is inactive and no peer context is created.
        /// </summary>
        private bool p2pModeEnabled;
        /// <summary>
        /// Not applied to the channel until logon succeeds; the channel runs with auto reconnect
        /// off during setup and logon.
        /// </summary>
        private bool autoReconnect;
        private pMg446og9c3ChMaPr6c.AdvancedOptions advanced;

        /// <summary>
        /// Raised when the connection to the server is interrupted.
        /// </summary>
        public event CbGeneric ConnectionInterrupted;

        /// <summary>
        /// Raised when rebuilding the connection starts.
        /// </summary>
        public event CbGeneric ConnectionRebuildStart;

        /// <summary>
        /// Raised when logging on again after a reconnect has completed.
        /// </summary>
        public event CbGeneric<LogonResponse> RelogonCompleted;

        /// <summary>
        /// Raised when a custom message is received.
        /// </summary>
        public event CbGeneric<string, int, byte[], string> MessageReceived;

        /// <summary>
        /// Returns the contract serializer that Initialize hands to every component, not a user
        /// record.
        /// </summary>
        internal LQTgthW9ADGbM1EbYO4.ContractSerializer GetUserInfo()
        {
            return this.contractSerializer;
        }

        /// <summary>
        /// Gets a value indicating whether this client is closed.
        /// </summary>
        public bool IsClosed()
        {
            // True before a successful Initialize, after a failed logon and after Close, because
            // only the end of a successful logon sets the flag.
            return !this.initialized;
        }

        /// <summary>
        /// Gets the server address.
        /// </summary>
        public AgileIPE GetServerEndPoint()
        {
            // Returns null instead of throwing when neither Initialize nor RequestFileToken has
            // built the channel yet.
            if (this.channel == null)
            {
                return null;
            }

            return this.channel.GetServerEndPoint();
        }

        /// <summary>
        /// Gets a value indicating whether the client is connected with the server.
        /// </summary>
        public bool Connected
        {
            get
            {
                // Reports false rather than throwing while no channel exists.
                if (this.channel == null)
                {
                    return false;
                }

                return this.channel.IsConnected();
            }
        }

        /// <summary>
        /// Gets the log file path.
        /// </summary>
        public string GetLogPath()
        {
            return this.logPath;
        }

        /// <summary>
        /// Sets the log file path.
        /// </summary>
        public void SetLogPath(string a)
        {
            // Read only inside Initialize and only when no logger was set, so a path set after
            // Initialize does not change the logger in use.
            this.logPath = a;
        }

        /// <summary>
        /// Sets the logger.
        /// </summary>
        public void SetLogger(IAgileLogger a)
        {
            // A logger set here takes precedence over the log path; Initialize only builds its own
            // logger when this is still null.
            this.logger = a;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [security log enabled].
        /// </summary>
        public bool SecurityLogEnabled
        {
            get
            {
                return this.securityLogEnabled;
            }
            set
            {
                this.securityLogEnabled = value;
            }
        }

        /// <summary>
        /// Returns the client that performs logon and heartbeats, exposed through the
        /// ChannelStatistics type.
        /// </summary>
        public gTPX5aTPU44IdsuP4j5.ChannelStatistics GetLogonClient()
        {
            return this.plusClient;
        }

        /// <summary>
        /// Returns the message channel that carries custom messages and that SendMessage writes to.
        /// </summary>
        public lyMij0T10BlsNZbtlaF.ChannelBase GetFileTransferManager()
        {
            return this.messageChannel;
        }

        /// <summary>
        /// Returns the file transfer sender that queues outgoing files and resends pending ones
        /// after relogon.
        /// </summary>
        public LOLtJOE517J8doWSo7C.IFileTransferSession GetChatManager()
        {
            return this.fileTransferSender;
        }

        /// <summary>
        /// Gets the P2P channels manager.
        /// </summary>
        public aChkprfTV2jidsRMgN2.P2PChannelManager GetP2PChannel()
        {
            // Throws while the server has not granted P2P; even when granted, the returned peer
            // context is null if P2P was not allowed locally, P2P mode was on or no callback
            // endpoint was available.
            if (!this.p2pEnabled)
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(8842));
            }
            return this.peerContext;
        }

        public FJwWkfT7ZQtfWGJiqlg.IContactsManager GetContactManager()
        {
            return this.contactsManager;
        }

        public OxAEK5fUb7gk2Lk8DgW.ClientBase GetGroupManager()
        {
            return this.groupManager;
        }

        public int GetRetryInterval()
        {
            return this.retryInterval;
        }

        public void SetRetryInterval(int a)
        {
            // After Initialize only the current value is accepted; for example, with an interval
            // of 5, setting 5 again passes, while setting 6 throws.
            if (this.initialized && a != this.retryInterval)
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(8872));
            }
            this.retryInterval = a;
        }

        public int GetConnectTimeout()
        {
            return this.connectTimeout;
        }

        public void SetConnectTimeout(int a)
        {
            // Same rule as the retry interval: after Initialize only the value already in use is
            // accepted.
            if (this.initialized && a != this.connectTimeout)
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(9002));
            }
            this.connectTimeout = a;
        }

        public Socks5Client.Socks5Connector GetServerInfo()
        {
            return this.serverInfo;
        }

        public void SetServerInfo(Socks5Client.Socks5Connector a)
        {
            // Once initialized, passing anything other than the connector already stored throws;
            // before that, any value, including null, is kept.
            if (this.initialized && a != this.serverInfo)
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(9144));
            }
            this.serverInfo = a;
        }

        public string SystemToken
        {
            get
            {
                return this.systemToken;
            }
            // No guard here, unlike the other connection settings.
            set { this.systemToken = value; }
        }

        /// <summary>
        /// Gets the ID of the current user.
        /// </summary>
        public string CurrentUserID
        {
            get
            {
                // Throws before Initialize succeeds and after Close, because the ID is only
                // trusted while the initialized flag is set.
                if (!this.initialized)
                {
                    throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(9264));
                }
                return this.currentUserID;
            }
        }

        public AgileIPE GetCallbackEndPoint()
        {
            return this.callbackEndPoint;
        }

        public void SetCallbackEndPoint(AgileIPE a)
        {
            // Same rule as the other guarded setters, written with a flag: it throws only when
            // initialized and the endpoint differs.
            bool c;
            if (this.initialized)
            {
                c = a != this.callbackEndPoint;
            }
            else
                c = false;
            if (c)
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(9378));
            }
            this.callbackEndPoint = a;
        }

        public bool IsConnectionActive()
        {
            // Delegates straight to the channel, so Initialize or RequestFileToken must have built
            // it first.
            return this.channel.IsConnectionActive();
        }

        public bool GetP2PModeEnabled()
        {
            return this.p2pModeEnabled;
        }

        public void SetP2PModeEnabled(bool a)
        {
            // No guard; the value is only read while the stack is built, so a change after
            // Initialize has no effect until the next build.
            this.p2pModeEnabled = a;
        }

        public bool AutoReconnect
        {
            get
            {
                return this.autoReconnect;
            }
            set
            {
                // Once initialized, only the current value is accepted, because the channel
                // received this setting at the end of logon.
                if (this.initialized && value != this.autoReconnect)
                {
                    throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(6158));
                }
                this.autoReconnect = value;
            }
        }

        /// <summary>
        /// Gets the advanced settings.
        /// </summary>
        public pMg446og9c3ChMaPr6c.AdvancedOptions Advanced
        {
            // Read-only; its options decide cache time, dispatch, P2P permission, file limits,
            // buffers and receive timeout during Initialize.
            get { return this.advanced; }
        }

        /// <summary>
        /// Returns the server's logon response; on a failed logon the channel is shut down, the
        /// response is returned and the client stays uninitialized, so the setters stay open and
        /// Initialize can be called again.
        /// </summary>
        public LogonResponse Initialize(string userID, string password, string serverIP, int serverPort, vA8D8Pf3qp91pvUuhoh.IInformationHandler informationHandler)
        {
            // Rejects a null or empty ID before anything is built, so no component is created for
            // an invalid call.
            if (string.IsNullOrEmpty(userID))
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(9502));
            }
            // IDs starting with either of two embedded prefixes are rejected, each with its own
            // embedded message.
            if (userID.StartsWith(Resources.ResourceDecoder.ReadEmbeddedString(9548)))
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(9554));
            }
            if (userID.StartsWith(Resources.ResourceDecoder.ReadEmbeddedString(9608)))
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(9614));
            }

            // Logger choice: an explicit logger wins; otherwise a log path gives a file logger,
            // and no path gives an empty logger that records nothing.
            if (this.logger == null)
            {
                if (this.logPath == null)
                {
                    this.logger = new EmptyAgileLogger();
                }
                else
                {
                    FileAgileLogger fileLogger = new FileAgileLogger(this.logPath);
                    // The file logger's MaxLength4ChangeFile is set to 1048576 bytes, that is 1
                    // MiB.
                    fileLogger.MaxLength4ChangeFile = 1048576L;
                    this.logger = fileLogger;
                }
            }
            this.eventSafeTrigger.AgileLogger = this.logger;
            // Stored before logon because OnRelogon reuses it.
            this.password = password;

            // The same filter chain goes to both the routed transport channel and the message
            // router.
            Messaging.Filters.MessageFilterChain filterChain = new Messaging.Filters.MessageFilterChain();
            this.channel = SessionFactories.SessionFactory.Create(NqOHajvzyb5AGggNJln.MessageKind.Default);
            // Cache time is 0 only when fast response is enabled and P2P mode is on; for example,
            // fast response on with P2P mode off still gives 10.
            int cacheSeconds = (this.advanced.IsFastResponseEnabled() && this.p2pModeEnabled) ? 0 : 10;
            this.responseTracker = new vfZk1vvxUggwO3nGb6J.ResponseTracker(cacheSeconds, this.connectTimeout);
            this.responseTracker.Attach(this.channel);
            Transport4.TransportChannel transportChannel = new Mht1LSRh0PB01wcD4LS.RoutedTransportChannel(this.channel, filterChain, null);
            // All outgoing traffic built below goes through this proxy, which pairs the response
            // tracker with the routed transport channel.
            ChannelAdapters.ProxyChannel proxyChannel = new ChannelAdapters.ProxyChannel(this.responseTracker, transportChannel);

            // Each room is initialized before it is handed out; the same six instances are later
            // given to the key registry, so they must stay shared.
            BasicMessageTypeRoom basicRoom = new BasicMessageTypeRoom();
            basicRoom.Initialize();
            CustomizeMessageTypeRoom customizeRoom = new CustomizeMessageTypeRoom();
            customizeRoom.Initialize();
            FileMessageTypeRoom fileRoom = new FileMessageTypeRoom();
            fileRoom.Initialize();
            P2PSessionMessageTypeRoom p2pSessionRoom = new P2PSessionMessageTypeRoom();
            p2pSessionRoom.Initialize();
            ContactsMessageTypeRoom contactsRoom = new ContactsMessageTypeRoom();
            contactsRoom.Initialize();
            DynamicGroupMessageTypeRoom groupRoom = new DynamicGroupMessageTypeRoom();
            groupRoom.Initialize();

            this.plusClient = new Plus.Client.ChatClient();
            this.plusClient.MessageTypes(basicRoom);
            this.plusClient.Channel(proxyChannel);
            this.plusClient.Transport(this.contractSerializer);
            this.plusClient.SetForcedOfflineHandler(new CbGeneric(this.OnForcedOffline));
            // The user ID becomes the session ID of the logon client.
            this.plusClient.SetSessionId(userID);
            // For example, a retry interval of 5 gives the watcher 5 normally and 0 in P2P mode.
            this.heartbeatWatcher = new gHJI7XTeVdeZqDa9Ult.HeartbeatWatcher(this.plusClient, this.p2pModeEnabled ? 0 : this.retryInterval);

            lhXvEBTpTF8X2nw1b65.BasicMessageHandler basicHandler = new lhXvEBTpTF8X2nw1b65.BasicMessageHandler();
            basicHandler.SetClient(this.plusClient);
            basicHandler.SetMessageTypes(basicRoom);
            basicHandler.SetSerializer(this.contractSerializer);
            basicHandler.SetChannel(this.channel);
            basicHandler.SetSender(proxyChannel);

            // Sends custom messages; every SendMessage overload ends here.
            this.messageChannel = new MessagingChannels.MessageChannel();
            this.messageChannel.SetSender(proxyChannel);
            this.messageChannel.SetSerializer(this.contractSerializer);
            this.messageChannel.SetMessageTypes(customizeRoom);
            this.messageChannel.Initialize(userID);

            OCeqdQTjXJBvAdwoFxy.CustomizeMessageHandler customizeHandler = new OCeqdQTjXJBvAdwoFxy.CustomizeMessageHandler();
            customizeHandler.SetSerializer(this.contractSerializer);
            // The information handler is only passed on here; RequestFileToken builds this handler
            // without one.
            customizeHandler.SetInformationHandler(informationHandler);
            customizeHandler.SetMessageChannel(this.messageChannel);
            customizeHandler.SetMessageTypes(customizeRoom);
            customizeHandler.SetSender(proxyChannel);
            // Received custom messages reach the public MessageReceived event through
            // OnMessageReceived.
            customizeHandler.MessageReceived += new CbGeneric<string, int, byte[], string>(this.OnMessageReceived);

            App.P2P.Client.P2PSessionClient sessionClient = new App.P2P.Client.P2PSessionClient(proxyChannel, this.contractSerializer, p2pSessionRoom);
            // Started before any peer context exists; the peer context created after logon is
            // given this same session client.
            sessionClient.Start(userID);
            App.P2P.Handlers.P2PMessageHandler p2pHandler = new App.P2P.Handlers.P2PMessageHandler();
            p2pHandler.AttachMessageTypes(p2pSessionRoom);
            p2pHandler.AttachSerializer(this.contractSerializer);
            p2pHandler.AttachSessionClient(sessionClient);

            this.fileReceiver = new CcjMekrrVb4XF0IZNgw.FileReceiver();
            this.fileReceiver.SetLogger(this.logger);
            this.fileTransferController = new LUXioBrD2rWBi26uKce.FileTransferController();
            this.fileTransferController.SetLogger(this.logger);
            // The resumed-file lifetime and the maximum file size come from the advanced options.
            this.fileReceiver.TTL4ResumedFileItem = this.advanced.GetResumedFileTtl();
            this.fileTransferController.SetSender(proxyChannel);
            this.fileTransferController.SetSerializer(this.contractSerializer);
            // File data is split into packages of 1048576 bytes (1 MiB).
            this.fileTransferController.SetPackageSize(1048576);
            this.fileTransferController.SetMaxFileSize(this.advanced.GetMaxFileSize());
            this.fileTransferController.Initialize(userID, fileRoom.FilePackageData);

            this.fileTransferSender = new iYDaujErlReybMkWM6k.FileTransferSender();
            this.fileTransferSender.ConcurrentLimit = this.advanced.GetMaxConcurrentTransfers();
            this.fileTransferSender.Logger = this.logger;
            this.fileTransferSender.SetMessageTypes(fileRoom);
            this.fileTransferSender.SetSerializer(this.contractSerializer);
            this.fileTransferSender.SetSender(proxyChannel);
            // The sender is wired to the same receiver and controller that the file message
            // processor uses, so outgoing and incoming transfers share state.
            this.fileTransferSender.SetReceiver(this.fileReceiver);
            this.fileTransferSender.SetController(this.fileTransferController);
            this.fileTransferSender.Initialize(userID);

            sKynCAET3VRqP0BFShr.MessageProcessor fileProcessor = new sKynCAET3VRqP0BFShr.MessageProcessor();
            fileProcessor.SetMessageTypes(fileRoom);
            fileProcessor.SetParser(this.contractSerializer);
            fileProcessor.SetController(this.fileTransferController);
            fileProcessor.SetReceiver(this.fileReceiver);
            // The sender doubles as the processor's notifier.
            fileProcessor.SetNotifier(this.fileTransferSender);

            this.contactsManager = new cfVgHvTHSYSsuuwnoNG.ContactsManager();
            this.contactsManager.SetSender(proxyChannel);
            this.contactsManager.SetSerializer(this.contractSerializer);
            this.contactsManager.SetMessageTypes(contactsRoom);
            this.contactsManager.SetChannel(this.channel);
            // When the contacts manager reports a contact offline, OnUserOffline clears that
            // user's file and peer state.
            this.contactsManager.SetContactOfflineHandler(new CbGeneric<string>(this.OnUserOffline));
            this.contactsManager.Initialize(userID);

            aqfq9sTq2CHeYSNPGd0.ContactsMessageHandler contactsHandler = new aqfq9sTq2CHeYSNPGd0.ContactsMessageHandler();
            contactsHandler.SetMessageTypes(contactsRoom);
            contactsHandler.SetContactsManager(this.contactsManager);
            contactsHandler.SetSerializer(this.contractSerializer);

            this.groupManager = new DynamicGroupClient.GroupManager();
            this.groupManager.SetSender(proxyChannel);
            this.groupManager.SetSerializer(this.contractSerializer);
            this.groupManager.SetMessageTypes(groupRoom);
            this.groupManager.SetClient(this.channel);
            this.groupManager.Initialize(userID);

            FiXRlOfkucGQkyo5537.GroupMessageHandler groupHandler = new FiXRlOfkucGQkyo5537.GroupMessageHandler();
            groupHandler.SetMessageTypes(groupRoom);
            groupHandler.SetSerializer(this.contractSerializer);
            groupHandler.SetGroupManager(this.groupManager);

            // The dispatcher receives one handler per room, in the same order as the rooms given
            // to the key registry.
            Handlers2.IMessageHandler[] handlers = new Handlers2.IMessageHandler[] { basicHandler, customizeHandler, p2pHandler, fileProcessor, contactsHandler, groupHandler };
            this.messageDispatcher = new MessageRelay.MessageDispatcher(handlers, this.responseTracker);
            // Dispatch is active only when the advanced option allows it and P2P mode is off.
            this.messageDispatcher.SetIsActive(this.advanced.IsDispatchEnabled() && !this.p2pModeEnabled);
            this.messageDispatcher.SetChannel(proxyChannel);
            this.messageDispatcher.SetLogger(this.logger);
            // Started before the key registry is built, since the registry is given this
            // dispatcher.
            this.messageDispatcher.Start2();

            zHsFUFoQcGZGXR9m9gv.MessageKeyRegistry keyRegistry = new zHsFUFoQcGZGXR9m9gv.MessageKeyRegistry(new RsFTFBorlNPFwhivRaw.IMessageRoom[] { basicRoom, customizeRoom, fileRoom, p2pSessionRoom, contactsRoom, groupRoom }, this.messageDispatcher);
            // Indexes the message keys of all six rooms against the dispatcher so incoming
            // messages can be matched to a handler.
            keyRegistry.RebuildKeyIndex();

            // Incoming path: router, then protocol handler, then cached handler lookup, then
            // dispatcher, then room handler.
            Messaging.Routing.MessageRouter router = new Messaging.Routing.MessageRouter(new Messaging.Handlers.ProtocolMessageHandler(new Routing2.CachedHandlerLocator(this.messageDispatcher)), filterChain);
            router.SetLogger(this.logger);

            this.channel.SetLogger(this.logger);
            this.channel.SetServerInfo(this.serverInfo);
            this.channel.SetServerEndPoint(new AgileIPE(serverIP, serverPort));
            this.channel.SetSerializer(this.contractSerializer);
            this.channel.SetMessageRouter(router);
            this.channel.SetMaxMessageLength(SOLTADEX.GlobalUtil.MaxLengthOfMessage);
            // Auto reconnect stays off during setup and the first logon; it is set to the
            // configured value only after logon succeeds.
            this.channel.AutoReconnect = false;
            // A setting of 0 or less gives -1; otherwise seconds become milliseconds, for example
            // 30 gives 30000.
            this.channel.SetReceiveTimeout((this.advanced.GetReceiveTimeoutSeconds() <= 0) ? -1 : (this.advanced.GetReceiveTimeoutSeconds() * 1000));
            this.channel.SetSendBufferSize(this.advanced.GetSendBufferSize());
            this.channel.SetReceiveBufferSize(this.advanced.GetReceiveBufferSize());
            this.channel.ConnectionInterrupted += new CbGeneric(this.OnConnectionInterrupted);
            this.channel.SetRelogonHandler(new CbGeneric(this.OnRelogon));
            this.channel.ConnectionRebuildStart += new CbGeneric(this.OnConnectionRebuildStart);
            // The channel is initialized only after the router, serializer and callbacks are in
            // place, and before Logon uses it.
            this.channel.Initialize();

            LogonFullResponse logonResponse = this.plusClient.Logon(this.systemToken, this.password);
            if (logonResponse.LogonResult != LogonResult.Succeed)
            {
                this.channel.Shutdown();
                return logonResponse;
            }

            // Tells the channel the logon worked before P2P setup, heartbeat and auto reconnect
            // start.
            this.channel.OnLogonSucceeded();
            this.p2pEnabled = logonResponse.P2PEnabled;
            // The dispatcher's suspended state follows the server's group-relation flag.
            this.messageDispatcher.SetIsSuspended(logonResponse.GroupRelationEnabled);

            // A peer context needs all three conditions: the server grants P2P, the options allow
            // it, and P2P mode is off.
            if (this.p2pEnabled && this.advanced.IsP2PAllowed() && !this.p2pModeEnabled)
            {
                if (logonResponse.UseAsP2PServer && this.callbackEndPoint == null)
                {
                    // Uses the server address with the next port; for example, a server on port
                    // 4530 gives a callback endpoint on 4531.
                    this.callbackEndPoint = new AgileIPE(this.channel.GetServerEndPoint().IPAddress, this.channel.GetServerEndPoint().Port + 1);
                }

                // Without a callback endpoint no peer context is made and the transport, P2P
                // handler and file controller keep working through the server only.
                if (this.callbackEndPoint != null)
                {
                    this.peerContext = new iG1CXrfVPmHdmCcuoGe.PeerContext();
                    this.peerContext.SetServerEndPoint(this.callbackEndPoint);
                    this.peerContext.SetLogger(this.logger);
                    this.peerContext.SetChannel(this.channel);
                    this.peerContext.SetSessionClient(sessionClient);
                    this.peerContext.SetMessageTypes(p2pSessionRoom);
                    this.peerContext.P2PChannelClosed += new CbGeneric<ChannelModel.ChannelInfo>(this.OnP2PChannelClosed);
                    this.peerContext.Start(userID, this.securityLogEnabled);
                    // The transport, P2P handler and file controller all get the same peer context
                    // so direct channels can carry their traffic.
                    transportChannel.SetPeerContext(this.peerContext);
                    p2pHandler.Initialize(this.peerContext);
                    this.fileTransferController.SetPeerSender(new afEc9MWY4VZpG6c3uEf.PeerSenderAdapter(this.peerContext));
                }
            }

            // The security log monitor is only created when the flag was set before logon.
            if (this.securityLogEnabled)
            {
                this.securityLogMonitor = new jXYl8yojw1Z8iTDxc2h.SecurityLogMonitor(this.channel, this.plusClient, this.logger);
                this.securityLogMonitor.Start();
            }

            this.heartbeatWatcher.Start();
            // A heartbeat is sent at once instead of waiting for the watcher's first interval.
            this.plusClient.SendHeartBeat();
            this.currentUserID = userID;
            // The flag is set only after every component is running, which is what locks the
            // guarded setters.
            this.initialized = true;
            // Auto reconnect is applied only now, so a failed first logon never starts a reconnect
            // cycle.
            this.channel.AutoReconnect = this.autoReconnect;
            return logonResponse;
        }

        private void OnMessageReceived(string a, int b, byte[] c, string d)
        {
            // Forwards the four values unchanged, and only when a subscriber exists.
            if (this.MessageReceived != null)
            {
                this.MessageReceived(a, b, c, d);
            }
        }

        private void OnForcedOffline()
        {
            // Runs Close on the thread pool instead of inside the forced-offline callback that
            // triggered it.
            Task.Run(new Action(this.Close));
        }

        private void OnConnectionRebuildStart()
        {
            // Raises ConnectionRebuildStart through the safe trigger under an embedded name.
            this.eventSafeTrigger.Action(Resources.ResourceDecoder.ReadEmbeddedString(9668), (Delegate)this.ConnectionRebuildStart);
        }

        private void OnP2PChannelClosed(ChannelModel.ChannelInfo receiverParam)
        {
            // Channels that never became established are ignored; for established ones the file
            // receiver and controller drop that user's peer state.
            if (!receiverParam.IsEstablished())
            {
                return;
            }
            this.fileReceiver.OnPeerChannelClosed(receiverParam.DestUserID);
            this.fileTransferController.OnPeerChannelClosed(receiverParam.DestUserID);
        }

        /// <summary>
        /// Called by the channel after it rebuilds the connection; RelogonCompleted is raised in
        /// every case, with the response or a failure built from the exception.
        /// </summary>
        private void OnRelogon()
        {
            try
            {
                LogonResponse loginResponse = this.plusClient.Logon(this.systemToken, this.password);
                // On success the heartbeat restarts and pending files are sent again; on a refused
                // logon auto reconnect is switched off so the channel stops retrying.
                if (loginResponse.LogonResult == LogonResult.Succeed)
                {
                    this.channel.OnLogonSucceeded();
                    this.heartbeatWatcher.Start();
                    this.plusClient.SendHeartBeat();
                    this.fileTransferSender.SendPendingFiles();
                }
                else
                {
                    this.channel.AutoReconnect = false;
                }
                this.eventSafeTrigger.Action<LogonResponse>(Resources.ResourceDecoder.ReadEmbeddedString(9716), (Delegate)this.RelogonCompleted, loginResponse);
            }
            catch (Exception ex)
            {
                // An exception becomes a Failed response carrying the exception message, with all
                // three flags false.
                LogonFullResponse errorMsg = new LogonFullResponse(LogonResult.Failed, ex.Message, false, false, false);
                this.eventSafeTrigger.Action<LogonResponse>(Resources.ResourceDecoder.ReadEmbeddedString(9716), (Delegate)this.RelogonCompleted, errorMsg);
            }
        }

        /// <summary>
        /// Tells the file receiver and controller, stops the heartbeat, then raises
        /// ConnectionInterrupted; any exception is caught so it does not propagate into the
        /// channel's callback.
        /// </summary>
        private void OnConnectionInterrupted()
        {
            try
            {
                this.fileReceiver.OnConnectionInterrupted();
                this.fileTransferController.OnConnectionInterrupted();
                this.heartbeatWatcher.Stop();
                this.eventSafeTrigger.Action(Resources.ResourceDecoder.ReadEmbeddedString(3900), (Delegate)this.ConnectionInterrupted);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called by the contacts manager; the peer context is only told when one exists.
        /// </summary>
        private void OnUserOffline(string userID)
        {
            this.fileReceiver.OnUserOffline(userID);
            this.fileTransferController.OnUserOffline(userID);
            if (this.peerContext != null)
            {
                this.peerContext.OnUserOffline(userID);
            }
        }

        /// <summary>
        /// Does nothing when no channel was ever built; otherwise it stops the heartbeat first,
        /// then disposes the components.
        /// </summary>
        public void Close()
        {
            if (this.channel == null)
            {
                return;
            }

            this.heartbeatWatcher.Stop();
            this.responseTracker.Dispose();
            this.messageDispatcher.Dispose();
            this.fileTransferSender.Dispose();
            this.fileReceiver.Dispose();
            // Auto reconnect is switched off before the channel is disposed, so the channel is not
            // left set to reconnect.
            this.channel.AutoReconnect = false;
            this.channel.Dispose();
            if (this.peerContext != null)
            {
                this.peerContext.Dispose();
            }
            // Clearing the flag reopens the guarded setters and makes CurrentUserID throw.
            this.initialized = false;
        }

        public void CloseConnection(bool keepP2P)
        {
            // Passes the choice of keeping P2P channels straight to the channel.
            this.channel.CloseConnection(keepP2P);
        }

        public void SendMessage(string destUserID, int messageType, byte[] message, string desc)
        {
            // The default package size is 200 less than the maximum message length that Initialize
            // also gives the channel.
            this.SendMessage(destUserID, messageType, message, desc, SOLTADEX.GlobalUtil.MaxLengthOfMessage - 200);
        }

        public void SendMessage(string destUserID, int messageType, byte[] message, string desc, int maxPackageSize)
        {
            // Synchronous: exceptions from the message channel reach the caller.
            this.messageChannel.Send(destUserID, messageType, message, desc, maxPackageSize);
        }

        /// <summary>
        /// Returns at once; the send runs on the thread pool, and the handler, if any, is called
        /// there with success or failure and the caller's state.
        /// </summary>
        public void SendMessage(string destUserID, int messageType, byte[] message, string desc, int maxPackageSize, ResultHandler handler, object state)
        {
            SendMessageContext context = new SendMessageContext();
            context.owner = this;
            context.recipient = destUserID;
            context.messageType = messageType;
            context.content = message;
            context.tag = desc;
            context.maxLength = maxPackageSize;
            context.resultHandler = handler;
            context.userState = state;
            Task.Run(new Action(context.RunSend));
        }

        /// <summary>
        /// Any exception from the send becomes false for the handler; a null handler means the
        /// outcome is simply dropped.
        /// </summary>
        private void SendMessageWithResult(string destUserID, int messageType, byte[] message, string desc, int maxPackageSize, ResultHandler handler, object state)
        {
            try
            {
                this.SendMessage(destUserID, messageType, message, desc, maxPackageSize);
                if (handler != null)
                {
                    handler(true, state);
                }
            }
            catch (Exception)
            {
                if (handler != null)
                {
                    handler(false, state);
                }
            }
        }

        /// <summary>
        /// Connects to the given server without logging on, sends a query and returns the server's answer.
        /// </summary>
        public string RequestFileToken(string serverIP, int serverPort, int queryType, string query)
        {
            if (this.initialized)
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(9752));
            }

            // The empty ID is used as the session ID and passed to every component's Initialize.
            string userID = "";
            Messaging.Filters.MessageFilterChain filterChain = new Messaging.Filters.MessageFilterChain();
            this.channel = SessionFactories.SessionFactory.Create(NqOHajvzyb5AGggNJln.MessageKind.Default);
            int cacheSeconds = (this.advanced.IsFastResponseEnabled() && this.p2pModeEnabled) ? 0 : 10;
            this.responseTracker = new vfZk1vvxUggwO3nGb6J.ResponseTracker(cacheSeconds, this.connectTimeout);
            this.responseTracker.Attach(this.channel);
            Transport4.TransportChannel transportChannel = new Mht1LSRh0PB01wcD4LS.RoutedTransportChannel(this.channel, filterChain, null);
            ChannelAdapters.ProxyChannel proxyChannel = new ChannelAdapters.ProxyChannel(this.responseTracker, transportChannel);

            BasicMessageTypeRoom basicRoom = new BasicMessageTypeRoom();
            basicRoom.Initialize();
            CustomizeMessageTypeRoom customizeRoom = new CustomizeMessageTypeRoom();
            customizeRoom.Initialize();
            FileMessageTypeRoom fileRoom = new FileMessageTypeRoom();
            fileRoom.Initialize();
            P2PSessionMessageTypeRoom p2pSessionRoom = new P2PSessionMessageTypeRoom();
            p2pSessionRoom.Initialize();
            ContactsMessageTypeRoom contactsRoom = new ContactsMessageTypeRoom();
            contactsRoom.Initialize();
            DynamicGroupMessageTypeRoom groupRoom = new DynamicGroupMessageTypeRoom();
            groupRoom.Initialize();

            this.plusClient = new Plus.Client.ChatClient();
            this.plusClient.MessageTypes(basicRoom);
            this.plusClient.Channel(proxyChannel);
            this.plusClient.Transport(this.contractSerializer);
            this.plusClient.SetForcedOfflineHandler(new CbGeneric(this.OnForcedOffline));
            this.plusClient.SetSessionId(userID);
            this.heartbeatWatcher = new gHJI7XTeVdeZqDa9Ult.HeartbeatWatcher(this.plusClient, this.p2pModeEnabled ? 0 : this.retryInterval);

            lhXvEBTpTF8X2nw1b65.BasicMessageHandler basicHandler = new lhXvEBTpTF8X2nw1b65.BasicMessageHandler();
            basicHandler.SetClient(this.plusClient);
            basicHandler.SetMessageTypes(basicRoom);
            basicHandler.SetSerializer(this.contractSerializer);
            basicHandler.SetChannel(this.channel);
            basicHandler.SetSender(proxyChannel);

            this.messageChannel = new MessagingChannels.MessageChannel();
            this.messageChannel.SetSender(proxyChannel);
            this.messageChannel.SetSerializer(this.contractSerializer);
            this.messageChannel.SetMessageTypes(customizeRoom);
            this.messageChannel.Initialize(userID);

            // Unlike Initialize, no information handler is given to this custom message handler.
            OCeqdQTjXJBvAdwoFxy.CustomizeMessageHandler customizeHandler = new OCeqdQTjXJBvAdwoFxy.CustomizeMessageHandler();
            customizeHandler.SetSerializer(this.contractSerializer);
            customizeHandler.SetMessageChannel(this.messageChannel);
            customizeHandler.SetMessageTypes(customizeRoom);
            customizeHandler.SetSender(proxyChannel);
            customizeHandler.MessageReceived += new CbGeneric<string, int, byte[], string>(this.OnMessageReceived);

            App.P2P.Client.P2PSessionClient sessionClient = new App.P2P.Client.P2PSessionClient(proxyChannel, this.contractSerializer, p2pSessionRoom);
            sessionClient.Start(userID);
            App.P2P.Handlers.P2PMessageHandler p2pHandler = new App.P2P.Handlers.P2PMessageHandler();
            p2pHandler.AttachMessageTypes(p2pSessionRoom);
            p2pHandler.AttachSerializer(this.contractSerializer);
            p2pHandler.AttachSessionClient(sessionClient);

            this.fileReceiver = new CcjMekrrVb4XF0IZNgw.FileReceiver();
            this.fileReceiver.SetLogger(this.logger);
            this.fileTransferController = new LUXioBrD2rWBi26uKce.FileTransferController();
            this.fileTransferController.SetLogger(this.logger);
            this.fileReceiver.TTL4ResumedFileItem = this.advanced.GetResumedFileTtl();
            this.fileTransferController.SetSender(proxyChannel);
            this.fileTransferController.SetSerializer(this.contractSerializer);
            this.fileTransferController.SetPackageSize(1048576);
            this.fileTransferController.SetMaxFileSize(this.advanced.GetMaxFileSize());
            this.fileTransferController.Initialize(userID, fileRoom.FilePackageData);

            this.fileTransferSender = new iYDaujErlReybMkWM6k.FileTransferSender();
            this.fileTransferSender.ConcurrentLimit = this.advanced.GetMaxConcurrentTransfers();
            this.fileTransferSender.Logger = this.logger;
            this.fileTransferSender.SetMessageTypes(fileRoom);
            this.fileTransferSender.SetSerializer(this.contractSerializer);
            this.fileTransferSender.SetSender(proxyChannel);
            this.fileTransferSender.SetReceiver(this.fileReceiver);
            this.fileTransferSender.SetController(this.fileTransferController);
            this.fileTransferSender.Initialize(userID);

            sKynCAET3VRqP0BFShr.MessageProcessor fileProcessor = new sKynCAET3VRqP0BFShr.MessageProcessor();
            fileProcessor.SetMessageTypes(fileRoom);
            fileProcessor.SetParser(this.contractSerializer);
            fileProcessor.SetController(this.fileTransferController);
            fileProcessor.SetReceiver(this.fileReceiver);
            fileProcessor.SetNotifier(this.fileTransferSender);

            this.contactsManager = new cfVgHvTHSYSsuuwnoNG.ContactsManager();
            this.contactsManager.SetSender(proxyChannel);
            this.contactsManager.SetSerializer(this.contractSerializer);
            this.contactsManager.SetMessageTypes(contactsRoom);
            this.contactsManager.SetChannel(this.channel);
            this.contactsManager.SetContactOfflineHandler(new CbGeneric<string>(this.OnUserOffline));
            this.contactsManager.Initialize(userID);

            aqfq9sTq2CHeYSNPGd0.ContactsMessageHandler contactsHandler = new aqfq9sTq2CHeYSNPGd0.ContactsMessageHandler();
            contactsHandler.SetMessageTypes(contactsRoom);
            contactsHandler.SetContactsManager(this.contactsManager);
            contactsHandler.SetSerializer(this.contractSerializer);

            this.groupManager = new DynamicGroupClient.GroupManager();
            this.groupManager.SetSender(proxyChannel);
            this.groupManager.SetSerializer(this.contractSerializer);
            this.groupManager.SetMessageTypes(groupRoom);
            this.groupManager.SetClient(this.channel);
            this.groupManager.Initialize(userID);

            FiXRlOfkucGQkyo5537.GroupMessageHandler groupHandler = new FiXRlOfkucGQkyo5537.GroupMessageHandler();
            groupHandler.SetMessageTypes(groupRoom);
            groupHandler.SetSerializer(this.contractSerializer);
            groupHandler.SetGroupManager(this.groupManager);

            Handlers2.IMessageHandler[] handlers = new Handlers2.IMessageHandler[] { basicHandler, customizeHandler, p2pHandler, fileProcessor, contactsHandler, groupHandler };
            this.messageDispatcher = new MessageRelay.MessageDispatcher(handlers, this.responseTracker);
            this.messageDispatcher.SetIsActive(this.advanced.IsDispatchEnabled() && !this.p2pModeEnabled);
            this.messageDispatcher.SetChannel(proxyChannel);
            this.messageDispatcher.SetLogger(this.logger);
            this.messageDispatcher.Start2();

            zHsFUFoQcGZGXR9m9gv.MessageKeyRegistry keyRegistry = new zHsFUFoQcGZGXR9m9gv.MessageKeyRegistry(new RsFTFBorlNPFwhivRaw.IMessageRoom[] { basicRoom, customizeRoom, fileRoom, p2pSessionRoom, contactsRoom, groupRoom }, this.messageDispatcher);
            keyRegistry.RebuildKeyIndex();

            Messaging.Routing.MessageRouter router = new Messaging.Routing.MessageRouter(new Messaging.Handlers.ProtocolMessageHandler(new Routing2.CachedHandlerLocator(this.messageDispatcher)), filterChain);
            router.SetLogger(this.logger);

            this.channel.SetLogger(this.logger);
            this.channel.SetServerInfo(this.serverInfo);
            this.channel.SetServerEndPoint(new AgileIPE(serverIP, serverPort));
            this.channel.SetSerializer(this.contractSerializer);
            this.channel.SetMessageRouter(router);
            this.channel.SetMaxMessageLength(SOLTADEX.GlobalUtil.MaxLengthOfMessage);
            this.channel.AutoReconnect = false;
            this.channel.SetReceiveTimeout((this.advanced.GetReceiveTimeoutSeconds() <= 0) ? -1 : (this.advanced.GetReceiveTimeoutSeconds() * 1000));
            this.channel.SetSendBufferSize(this.advanced.GetSendBufferSize());
            this.channel.SetReceiveBufferSize(this.advanced.GetReceiveBufferSize());
            this.channel.ConnectionInterrupted += new CbGeneric(this.OnConnectionInterrupted);
            this.channel.SetRelogonHandler(new CbGeneric(this.OnRelogon));
            this.channel.ConnectionRebuildStart += new CbGeneric(this.OnConnectionRebuildStart);
            this.channel.Initialize();

            // The query answer is read before the channel is shut down and is returned as is.
            string result = this.plusClient.QueryBeforeLogin(queryType, query);
            this.channel.Shutdown();
            return result;
        }

        /// <summary>
        /// Carries the arguments of the asynchronous SendMessage onto the thread pool, where
        /// RunSend calls back into the owning client.
        /// </summary>
        private sealed class SendMessageContext
        {
            public ChatClient owner;
            public string recipient;
            public int messageType;
            public byte[] content;
            public string tag;
            public int maxLength;
            public ResultHandler resultHandler;
            public object userState;

            internal void RunSend()
            {
                // Delegates to SendMessageWithResult, so the result handler sees the outcome of
                // the synchronous send.
                this.owner.SendMessageWithResult(this.recipient, this.messageType, this.content, this.tag, this.maxLength, this.resultHandler, this.userState);
            }
        }
    }
}
