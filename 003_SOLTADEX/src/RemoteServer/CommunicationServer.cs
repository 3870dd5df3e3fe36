/*
 * Builds and runs a message server. Initialize creates the server engine, six message type rooms,
 * a user manager, a shared message sender and one controller per feature, then routes incoming
 * messages through a pooled dispatcher to those controllers. When allowed, it also starts a UDP
 * peer-to-peer engine on the next port. Configuration properties are read once by Initialize,
 * which then sets the start flag that makes their setters reject different values. The class also
 * serves as the engine's message verifier, restricting which message types pass under the basic
 * auth helper type, and Close disposes both engines.
 */
using System;
using System.Net;
using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Communication.Basic.Server;
using SOLTADEX.Communication.Plus.Application.Basic;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;
using SOLTADEX.Communication.Plus.Application.FileTransfering;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using SOLTADEX.Communication.Plus.Application.Friends;
using SOLTADEX.Communication.Plus.Application.Group;
using Subscriptions;
using Authorization;
using Authentication;

namespace RemoteServer
{
    internal class CommunicationServer : PassiveCmdRoom, IMessageVerifier, IServer
    {
        /// <summary>
        /// Created in Initialize and null before it, so the status properties that read it fail
        /// until then.
        /// </summary>
        IServerEngine serverEngine = null;
        private IEnhancedUdpInServer udpServer;
        private SecurityLogger securityLogger;
        private PooledMessageTypesHandler passiveCmdTypesHandler;
        private FileReceivingManager fileReceivingManager;
        private FileSendingManager fileSendingManager;
        private SubscriptionRegistry subscriptionRegistry;
        private ServerUserManager _userManager;
        private IBasicPlatformUserManager _basicPlatformUserManager;
        private IServerUserController basicController;
        private ICustomizeController customizeController;
        private FileController fileController;
        private IFriendsManager friendsManager;
        private IGroupManager groupManager;
        /// <summary>
        /// logonId and heartBeatId hold the basic room's logon and heartbeat message type IDs,
        /// captured in Initialize for ValidateMessageType. Both stay 0 until then.
        /// </summary>
        private int logonId = 0;
        private int heartBeatId = 0;

        /// <summary>
        /// The default path is the application base directory plus a resource file name. Initialize
        /// uses it only when no logger has been assigned.
        /// </summary>
        private string logFilePath = AppDomain.CurrentDomain.BaseDirectory + ResourceStrings.GetString("RQBTAEYAcgBhAG0AZQB3AG8AcgBrAEwAbwBnAC4AdAB4AHQA");
        private IAgileLogger esfLogger = null;
        private bool securityLogEnabled = false;

        /// <summary>
        /// Set true at the very end of Initialize. Every setter that checks it throws only when the
        /// new value differs, so reassigning the current value is still allowed.
        /// </summary>
        private bool start = false;
        private int _hearbeatTimeoutInSecs = 30;
        private bool _autoRespondHearbeat = true;
        private int _waitResponseTimeoutInSecs = 30;
        /// <summary>
        /// Created eagerly so the same instances exist before and after Initialize. GroupController
        /// and FriendsController expose them only when the matching manager is set.
        /// </summary>
        private PassiveGroupController passiveGroupController = new PassiveGroupController();
        private PassiveFriendsController passiveFriendsController = new PassiveFriendsController();
        /// <summary>
        /// Passed to the server engine in Initialize, where 0 is handed over unchanged.
        /// </summary>
        private int _maxChannelCacheSize = 0;

        #region Construct
        static CommunicationServer()
        {
        }
        #endregion Construct

        #region Implement IServer
        public string LogFilePath
        {
            get
            {
                return this.logFilePath;
            }
            set
            {
                this.logFilePath = value;
            }
        }
        /// <summary>
        /// Write-only. A logger set before Initialize replaces the default choice between an empty
        /// logger and a file logger.
        /// </summary>
        public IAgileLogger Logger
        {
            set
            {
                this.esfLogger = value;
            }
        }
        public bool SecurityLogEnabled
        {
            get { return this.securityLogEnabled; }
            set
            {
                this.securityLogEnabled = value;
            }
        }
        public IUserManager UserManager
        {
            get { return this._userManager; }
        }
        public IBasicPlatformUserManager PlatformUserManager
        {
            get { return this._basicPlatformUserManager; }
        }
        public IServerUserController BasicController
        {
            get
            {
                return this.basicController;
            }
            set
            {
                this.basicController = value;
            }
        }
        public ICustomizeController CustomizeController
        {
            get { return this.customizeController; }
        }
        public IFileController FileController
        {
            get { return this.fileController; }
        }
        /// <summary>
        /// Exposes the pooled handler built in Initialize, which is null before then.
        /// </summary>
        public FormatterBase ServiceTypeNameMatcher
        {
            get { return this.passiveCmdTypesHandler; }
        }
        /// <summary>
        /// Read once by Initialize and passed to the user manager, which is why a different value
        /// is refused after start.
        /// </summary>
        public Int32 HeartbeatTimeoutInSecs
        {
            get { return this._hearbeatTimeoutInSecs; }
            set
            {
                if (this.start && value != this._hearbeatTimeoutInSecs)
                {
                    throw new Exception(ResourceStrings.GetString("QwBhAG4AJwB0ACAAYwBoAGEAbgBnAGUAIAB0AGgAZQAgAHYAYQBsAHUAZQAgAG8AZgAgAEgAZQBhAHIAdABiAGUAYQB0AFQAaQBtAGUAbwB1AHQASQBuAFMAZQBjAHMAIABhAGYAdABlAHIAIABpAG4AaQB0AGkAYQBsAGkAegBlAGQA"));
                }
                this._hearbeatTimeoutInSecs = value;
            }
        }
        /// <summary>
        /// Copied into the basic controller during Initialize.
        /// </summary>
        public bool AutoRespondHeartBeat
        {
            get { return this._autoRespondHearbeat; }
            set
            {
                if (this.start && value != this._autoRespondHearbeat)
                {
                    throw new Exception(ResourceStrings.GetString("QwBhAG4AJwB0ACAAYwBoAGEAbgBnAGUAIAB0AGgAZQAgAHYAYQBsAHUAZQAgAG8AZgAgAEEAdQB0AG8AUgBlAHMAcABvAG4AZABIAGUAYQByAHQAQgBlAGEAdAAgAGEAZgB0AGUAcgAgAGkAbgBpAHQAaQBhAGwAaQB6AGUAZAA="));
                }
                this._autoRespondHearbeat = value;
            }
        }
        /// <summary>
        /// Copied into the customize controller during Initialize.
        /// </summary>
        public Int32 WaitResponseTimeoutInSecs
        {
            get { return this._waitResponseTimeoutInSecs; }
            set
            {
                if (this.start && value != this._waitResponseTimeoutInSecs)
                {
                    throw new Exception(ResourceStrings.GetString("QwBhAG4AJwB0ACAAYwBoAGEAbgBnAGUAIAB0AGgAZQAgAHYAYQBsAHUAZQAgAG8AZgAgAFcAYQBpAHQAUgBlAHMAcABvAG4AcwBlAFQAaQBtAGUAbwB1AHQASQBuAFMAZQBjAHMAIABhAGYAdABlAHIAIABpAG4AaQB0AGkAYQBsAGkAegBlAGQA"));
                }
                this._waitResponseTimeoutInSecs = value;
            }
        }
        /// <summary>
        /// Must be set before Initialize to enable friends support. Null leaves FriendsController
        /// returning null.
        /// </summary>
        public IFriendsManager FriendsManager
        {
            get { return this.friendsManager; }
            set
            {
                if (this.start && value != this.friendsManager)
                {
                    throw new Exception(ResourceStrings.GetString("QwBhAG4AJwB0ACAAYwBoAGEAbgBnAGUAIAB0AGgAZQAgAHYAYQBsAHUAZQAgAG8AZgAgAEYAcgBpAGUAbgBkAE0AYQBuAGEAZwBlAHIAIABhAGYAdABlAHIAIABpAG4AaQB0AGkAYQBsAGkAegBlAGQA"));
                }
                this.friendsManager = value;
            }
        }
        /// <summary>
        /// Also decides SetGroupEnabled on the basic controller. A null manager turns groups off
        /// and makes GroupController return null.
        /// </summary>
        public IGroupManager GroupManager
        {
            get { return this.groupManager; }
            set
            {
                if (this.start && value != this.groupManager)
                {
                    throw new Exception(ResourceStrings.GetString("QwBhAG4AJwB0ACAAYwBoAGEAbgBnAGUAIAB0AGgAZQAgAHYAYQBsAHUAZQAgAG8AZgAgAEcAcgBvAHUAcABNAGEAbgBhAGcAZQByACAAYQBmAHQAZQByACAAaQBuAGkAdABpAGEAbABpAHoAZQBkAA=="));
                }
                this.groupManager = value;
            }
        }
        /// <summary>
        /// Returns the passive controller only when a group manager exists, even though the
        /// controller object always exists and is configured in Initialize.
        /// </summary>
        public IGroupController GroupController
        {
            get
            {
                if (this.groupManager == null)
                {
                    return null;
                }
                return this.passiveGroupController;
            }
        }
        public IFriendsController FriendsController
        {
            get
            {
                if (this.friendsManager == null)
                {
                    return null;
                }
                return this.passiveFriendsController;
            }
        }
        #region p2p
        private string ipAddressBinding = null;
        private bool _useAsP2PServer = true;
        /// <summary>
        /// Handed to the server engine as its IP address in Initialize. Null is the default and is
        /// passed unchanged.
        /// </summary>
        public String IPAddressBinding
        {
            get { return this.ipAddressBinding; }
            set
            {
                if (this.start && value != this.ipAddressBinding)
                {
                    throw new Exception(ResourceStrings.GetString("QwBhAG4AJwB0ACAAYwBoAGEAbgBnAGUAIAB0AGgAZQAgAHYAYQBsAHUAZQAgAG8AZgAgAEkAUABBAGQAZAByAGUAcwBzAEIAaQBuAGQAaQBuAGcAIABhAGYAdABlAHIAIABpAG4AaQB0AGkAYQBsAGkAegBlAGQA"));
                }
                this.ipAddressBinding = value;
            }
        }

        /// <summary>
        /// Returns the subscription registry, which stays null until Initialize creates it.
        /// </summary>
        public ISessionController GetSessionController()
        {
            return this.subscriptionRegistry;
        }

        /// <summary>
        /// Initialize starts the UDP engine only when this and the license check both pass. The
        /// value is also copied to the basic controller.
        /// </summary>
        public bool UseAsP2PServer
        {
            get
            {
                return this._useAsP2PServer;
            }
            set
            {
                if (this.start && value != this._useAsP2PServer)
                {
                    throw new Exception(ResourceStrings.GetString("QwBhAG4AJwB0ACAAYwBoAGEAbgBnAGUAIAB0AGgAZQAgAHYAYQBsAHUAZQAgAG8AZgAgAFUAcwBlAEEAcwBQADIAUABTAGUAcgB2AGUAcgAgAGEAZgB0AGUAcgAgAGkAbgBpAHQAaQBhAGwAaQB6AGUAZAA="));
                }
                this._useAsP2PServer = value;
            }
        }
        #endregion p2p

        public int MaxChannelCacheSize
        {
            get
            {
                return this._maxChannelCacheSize;
            }
            set
            {
                if (this.start && value != this._maxChannelCacheSize)
                {
                    throw new Exception("Can't change the value of MaxChannelCacheSize after Initialize()");
                }
                this._maxChannelCacheSize = value;
            }
        }
        //Status
        public Int32 ConnectionCount
        {
            // The status properties delegate to serverEngine and throw NullReferenceException if
            // read before Initialize.
            get
            {
                return this.serverEngine.ConnectionCount;
            }
        }
        public Int32 MaxConnectionCount
        {
            get
            {
                return this.serverEngine.MaxConnectionCount;
            }
        }
        public int Port
        {
            get
            {
                return this.serverEngine.Port;
            }
        }
        public int ServerID
        {
            get
            {
                return this.serverEngine.ServerID;
            }
        }
        /// <summary>
        /// This overload passes no authenticator, so the basic controller falls back to allowing
        /// every client.
        /// </summary>
        public void Initialize(Int32 port, IChannelEvents channelEvents)
        {
            this.Initialize(port, channelEvents, null);
        }
        /// <summary>
        /// Order matters here. The logger comes first because most components receive it. The
        /// engine is created before the user manager and sender that need it. Rooms are initialized
        /// before their IDs and handlers are used. The engine is configured and initialized only
        /// after all controllers exist. If any step throws, start stays false and the setters
        /// remain open.
        /// </summary>
        public void Initialize(Int32 port, IChannelEvents channelEvents, IClientAuthenticator authenticator)
        {
            #region logger
            // An assigned logger wins. Otherwise an empty logger is used when LogFilePath was set
            // to null, or a file logger at that path.
            if (this.esfLogger == null)
            {
                if (this.logFilePath == null)
                {
                    this.esfLogger = new EmptyAgileLogger();
                }
                else
                {
                    this.esfLogger = new FileAgileLogger(this.logFilePath);
                }
            }
            #endregion logger
            ContractHelper contractHelper = new ContractHelper();
            MessageFormatter messageFormatter = new MessageFormatter();

            #region server
            // The binary format is fixed here, and the UDP engine later copies this engine's
            // contract format style.
            this.serverEngine = SOLTADEXFactory.CreateServerEngine(FormatStyle.Binary);
            #endregion server

            #region MessageTypeRooms
            BasicMessageTypeRoom basicMsgTypeRoom = new BasicMessageTypeRoom();
            basicMsgTypeRoom.Initialize();
            // Captured right after the room is initialized so ValidateMessageType can compare
            // against them.
            this.logonId = basicMsgTypeRoom.Logon;
            this.heartBeatId = basicMsgTypeRoom.HeartBeat;
            CustomizeMessageTypeRoom customizeMessageTypeRoom = new CustomizeMessageTypeRoom();
            customizeMessageTypeRoom.Initialize();
            FileMessageTypeRoom fileTransferMessageTypeRoom = new FileMessageTypeRoom();
            fileTransferMessageTypeRoom.Initialize();
            P2PSessionMessageTypeRoom p2pSessionMessageTypeRoom = new P2PSessionMessageTypeRoom();
            p2pSessionMessageTypeRoom.Initialize();
            FriendsMessageTypeRoom friendsMessageTypeRoom = new FriendsMessageTypeRoom();
            friendsMessageTypeRoom.Initialize();
            GroupMessageTypeRoom groupMessageTypeRoom = new GroupMessageTypeRoom();
            groupMessageTypeRoom.Initialize();

            // Combines all six rooms into one handler, which is later exposed through
            // ServiceTypeNameMatcher.
            this.passiveCmdTypesHandler = new PooledMessageTypesHandler(new IMessageHandler[] { basicMsgTypeRoom, customizeMessageTypeRoom,
                fileTransferMessageTypeRoom,p2pSessionMessageTypeRoom, friendsMessageTypeRoom,groupMessageTypeRoom}, null);
            this.passiveCmdTypesHandler.Initialize();
            #endregion MessageTypeRooms

            #region UserManager
            this._userManager = new ServerUserManager();
            this._userManager.RelogonMode = RelogonMode.ReplaceOld;
            // The heartbeat timeout is read here, once.
            this._userManager.SetHeartbeatTimeoutInSecs(this._hearbeatTimeoutInSecs);
            this._userManager.SetLogger(this.esfLogger);
            this._userManager.SetServerEngine(this.serverEngine);
            this._userManager.Initialize();
            // The platform user manager wraps the same user manager, and both are passed to most
            // controllers below.
            this._basicPlatformUserManager = new BasicPlatformUserManager(this._userManager);

            // One message sender is shared by every controller and by the file sending manager.
            MessageSender messageSender = new MessageSender();
            messageSender.SetUserManager(this._userManager);
            messageSender.SetMessageFormatter(messageFormatter);
            messageSender.SetServerEngine(this.serverEngine);
            messageSender.SetLogger(this.esfLogger);
            #endregion UserManager

            #region BasicController
            BasicController serverBasicController = new BasicController();
            // Bind requests from the basic controller are forwarded to OnConnectionBindRequested,
            // which binds the endpoint to the user ID on the server engine.
            serverBasicController.ConnectionBindRequested += new CbGeneric<string, IPEndPoint>(this.OnConnectionBindRequested);
            serverBasicController.SetMessageTypeRoom(basicMsgTypeRoom);
            serverBasicController.SetContractHelper(contractHelper);
            serverBasicController.SetUserManager(this._userManager);
            serverBasicController.SetAutoRespondHeartBeat(this._autoRespondHearbeat);
            serverBasicController.SetMessageSender(messageSender);
            // A null authenticator becomes AlwaysAllowAuthenticator, so every logon is accepted.
            serverBasicController.SetAuthenticator(authenticator ?? new AlwaysAllowAuthenticator());
            serverBasicController.SetPlatformUserManager(this._basicPlatformUserManager);
            // Group support is on only when a group manager was assigned before Initialize.
            serverBasicController.SetGroupEnabled(this.groupManager != null);
            serverBasicController.SetUseAsP2PServer(this._useAsP2PServer);
            serverBasicController.Initialize();
            this.basicController = serverBasicController;
            #endregion BasicController

            #region CustomizeController
            CustomizeController serverCustomizeController = new CustomizeController();
            serverCustomizeController.SetContractHelper(contractHelper);
            // Null channel events fall back to DefaultChannelEvents.
            serverCustomizeController.SetChannelEvents(channelEvents ?? new DefaultChannelEvents());
            serverCustomizeController.SetMessageTypeRoom(customizeMessageTypeRoom);
            serverCustomizeController.SetMessageSender(messageSender);
            serverCustomizeController.SetUserManager(this._userManager);
            serverCustomizeController.SetWaitResponseTimeoutInSecs(this._waitResponseTimeoutInSecs);
            serverCustomizeController.SetPlatformUserManager(this._basicPlatformUserManager);
            serverCustomizeController.Initialize();
            this.customizeController = serverCustomizeController;
            #endregion CustomizeController

            #region p2p
            // The registry is tied to the user manager's disconnect handling and shared with the
            // P2P and group controllers. GetSessionController returns it.
            this.subscriptionRegistry = new SubscriptionRegistry();
            this.subscriptionRegistry.BindDisconnectHandler(this._userManager);
            // This controller is routed in the TCP controller list and, when the UDP engine
            // starts, as that engine's only controller.
            P2PSessionController p2pSessionController = new P2PSessionController();
            p2pSessionController.SetMessageTypeRoom(p2pSessionMessageTypeRoom);
            p2pSessionController.SetContractHelper(contractHelper);
            p2pSessionController.SetMessageSender(messageSender);
            p2pSessionController.SetUserManager(this._userManager);
            p2pSessionController.SetPlatformUserManager(this._basicPlatformUserManager);
            p2pSessionController.SetSubscriptionRegistry(this.subscriptionRegistry);
            #endregion p2p

            #region FileController
            this.fileReceivingManager = new FileReceivingManager();
            this.fileReceivingManager.SetLogger(this.esfLogger);
            this.fileSendingManager = new FileSendingManager();
            this.fileSendingManager.SetLogger(this.esfLogger);
            IResumedFileManager resumedFileManager = new ResumedFileManager();
            resumedFileManager.TTL4ResumedFileItem = 300;
            this.fileReceivingManager.ResumedFileManager = resumedFileManager;
            this.fileSendingManager.SetMessageSender(messageSender);
            this.fileSendingManager.SetContractHelper(contractHelper);
            // The read buffer size is 1,048,576 (2^20) and the pool is created with 2048. Both
            // apply to the sending manager only.
            this.fileSendingManager.FileReadBufferSize = 1048576;
            this.fileSendingManager.SetBufferPool(new BufferPool(2048));
            // The sending manager and the file controller get the same resource string as their
            // first argument. The sending manager sends data under the file room's FilePackageData
            // type.
            this.fileSendingManager.Initialize(ResourceStrings.GetString("XwAwAA=="), fileTransferMessageTypeRoom.FilePackageData);

            this.fileController = new FileController();
            this.fileController.SetLogger(this.esfLogger);
            this.fileController.SetFileSendingManager(this.fileSendingManager);
            this.fileController.SetMessageTypeRoom(fileTransferMessageTypeRoom);
            this.fileController.SetFileReceivingManager(this.fileReceivingManager);
            this.fileController.SetContractHelper(contractHelper);
            this.fileController.SetMessageSender(messageSender);
            ((IFileControllerInitializer)this.fileController).Initialize(ResourceStrings.GetString("XwAwAA=="));

            // The transfer handler shares both file managers and the file controller, and it joins
            // the controller list routed by the dispatcher.
            FileTransferHandler fileTransferHandler = new FileTransferHandler();
            fileTransferHandler.SetMessageTypeRoom(fileTransferMessageTypeRoom);
            fileTransferHandler.SetMessageSender(messageSender);
            fileTransferHandler.SetContractHelper(contractHelper);
            fileTransferHandler.SetFileSendingManager(this.fileSendingManager);
            fileTransferHandler.SetFileReceivingManager(this.fileReceivingManager);
            fileTransferHandler.SetFileController(this.fileController);
            // On disconnect, OnSomeOneDisconnected cancels that user's pending file transfers.
            this._userManager.SomeOneDisconnected += new CbGeneric<AbstractUser, DisconnectedType>(this.OnSomeOneDisconnected);
            #endregion FileController

            #region FriendsController
            // The friends and group controllers are configured even when their managers are null.
            // The exposing properties hide them in that case.
            this.passiveFriendsController.SetFriendsManager(this.friendsManager);
            this.passiveFriendsController.SetMessageTypeRoom(friendsMessageTypeRoom);
            this.passiveFriendsController.SetPlatformUserManager(this._basicPlatformUserManager);
            this.passiveFriendsController.SetContractHelper(contractHelper);
            this.passiveFriendsController.SetMessageSender(messageSender);
            this.passiveFriendsController.SetUserManager(this._userManager);
            this.passiveFriendsController.Initialize();
            #endregion FriendsController

            #region GroupController
            this.passiveGroupController.SetMessageTypeRoom(groupMessageTypeRoom);
            this.passiveGroupController.SetContractHelper(contractHelper);
            this.passiveGroupController.SetMessageSender(messageSender);
            this.passiveGroupController.SetUserManager(this._userManager);
            this.passiveGroupController.SetSubscriptionRegistry(this.subscriptionRegistry);
            this.passiveGroupController.SetGroupManager(this.groupManager);
            this.passiveGroupController.SetPlatformUserManager(this._basicPlatformUserManager);
            this.passiveGroupController.Initialize();
            #endregion GroupController

            // ControllerRouter routes messages to these six controllers. It is wrapped in
            // SafeMessageProcessor and a pooled dispatcher that uses the shared message formatter.
            IServerLocalParentController[] controllers = new IServerLocalParentController[] { serverBasicController, serverCustomizeController,
                fileTransferHandler, p2pSessionController, this.passiveFriendsController, this.passiveGroupController };
            PooledMessageDispatcher messageDispatcher = new PooledMessageDispatcher(new SafeMessageProcessor(new ControllerRouter(controllers)), messageFormatter);
            messageDispatcher.EsfLogger = this.esfLogger;

            // Registering this instance makes the engine call ValidateMessageType.
            this.serverEngine.MessageVerifier = this;
            this.serverEngine.EsfLogger = esfLogger;
            this.serverEngine.IPAddress = this.ipAddressBinding;
            this.serverEngine.Port = port;
            // The message size limit comes from the global constant, and writes time out after
            // 5000 ms.
            this.serverEngine.MaxMessageSize = SOLTADEX.GlobalUtil.MaxLengthOfMessage;
            this.serverEngine.ContractHelper = contractHelper;
            this.serverEngine.MessageDispatcher = messageDispatcher;
            this.serverEngine.WriteTimeoutInMSecs = 5000;
            this.serverEngine.MaxChannelCacheSize = this._maxChannelCacheSize;
            // The engine is initialized only after every property above is set.
            this.serverEngine.Initialize();

            // The security logger is created only when SecurityLogEnabled was true at Initialize.
            if (this.securityLogEnabled)
            {
                this.securityLogger = new SecurityLogger(this._userManager, new SecurityFileLogger(this.esfLogger));
                this.securityLogger.Initialize();
            }
            // The UDP engine uses the next port, so with port 8000 it listens on 8001. It starts
            // only when the P2P flag and the license check both pass.
            if (this._useAsP2PServer && LicenseManager.GetIsEnabled())
            {
                this.udpServer = this.CreateP2PServer(port + 1, contractHelper, p2pSessionController, this.esfLogger);
                this.udpServer.EnhancedUdpClient.SecurityLogEnabled = this.securityLogEnabled;
            }
            // Set last, so a failure anywhere above leaves the configuration setters writable.
            this.start = true;
        }
        void OnConnectionBindRequested(String userID, IPEndPoint endPoint)
        {
            // Called by the basic controller when a user asks to bind an endpoint to its user ID.
            this.serverEngine.BindConnection(endPoint, userID);
        }

        void OnSomeOneDisconnected(AbstractUser user, DisconnectedType type)
        {
            // Both managers are created together in Initialize, before this handler is subscribed,
            // so checking the receiving manager covers the sending one.
            if (this.fileReceivingManager != null)
            {
                this.fileReceivingManager.CancelUserTransfers(user.GetUserID());
                this.fileSendingManager.CancelUserTransfers(user.GetUserID());
            }
        }
        /// <summary>
        /// The UDP engine uses enhanced UDP and the TCP engine's contract format style. Its
        /// dispatcher has a null formatter and routes only to the P2P session controller.
        /// </summary>
        private IEnhancedUdpInServer CreateP2PServer(int port, IContractHelper contractHelper, P2PSessionController p2pSessionController, IAgileLogger esfLogger)
        {
            IEnhancedUdpInServer udpServer = SOLTADEXFactory.CreateP2PServerEngine();
            udpServer.UseEnhancedUdp = true;
            udpServer.Port = port;
            udpServer.ContractFormatStyle = this.serverEngine.ContractFormatStyle;
            udpServer.ContractHelper = contractHelper;
            udpServer.EsfLogger = esfLogger;
            udpServer.MessageDispatcher = new PooledMessageDispatcher(new SafeMessageProcessor(new ControllerRouter(p2pSessionController)), null);
            udpServer.Initialize();
            return udpServer;
        }
        /// <summary>
        /// Engines that were never created are skipped, so this can run before Initialize. The
        /// start flag is left as it is.
        /// </summary>
        public void Close()
        {
            if (this.serverEngine != null)
            {
                this.serverEngine.Dispose();
            }
            if (this.udpServer != null)
            {
                this.udpServer.Dispose();
            }
        }
        #endregion Implement IServer

        /// <summary>
        /// Under the basic auth helper type, only logon and heartbeat messages pass, and any other
        /// type is logged with the remote endpoint and rejected. Every other auth helper type
        /// passes. For example, after Initialize a message whose type equals logonId returns true,
        /// while one of any third type returns false.
        /// </summary>
        public bool ValidateMessageType(IPEndPoint remoteEndPoint, AuthHelperType authHelperType, CacheValue securityToken)
        {
            if (authHelperType == AuthHelperType.Basic)
            {
                bool rst = (securityToken.Header.MessageType == this.logonId) || (securityToken.Header.MessageType == this.heartBeatId);
                if (rst==false)
                {
                    this.esfLogger.LogWithTime(string.Format(ResourceStrings.GetString("QwBsAGkAZQBuAHQAIAB7ADAAfQAgAHMAZQBuAGQAIABUAGUAbQBwACAATQBhAG4AYQBnAGUAIABNAGUAcwBzAGcAZQAgAHsAMQB9IA=="), remoteEndPoint, securityToken.Header.MessageType));
                }
                return rst;
            }
            return true;
        }
    }
}
