namespace Networking3
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading;
    using ChannelRequests;
    using ESBasic;
    using ESBasic.Loggers;
    using InformationHandling;
    using Licensing.Core;
    using PrefixHelpers;
    using SOLTADEX;
    using SOLTADEX.Communication.Basic;
    using SOLTADEX.Communication.Plus.Application.Basic;
    using SOLTADEX.Communication.Plus.Application.CustomizeInfo;
    using SOLTADEX.Communication.Plus.Application.Friends;
    using SOLTADEX.Packets.Sudp.Enterprise;

    /// <summary>
    /// A client's channel to the server program: one TCP connection of ChannelRequests.Message
    /// frames. It logs on with ReqLogonContract and the licence's code as the system token. An
    /// information (InformationBySend) or query (Request) goes to the user its header names, or to
    /// the server when none is named; the ones that arrive go to the information handler (those a
    /// group sends, from its prefixed name, to the group information handler), and a query's answer (Response) is matched to its request by the message ID. After a broken
    /// connection it logs on again every few seconds when autoReconnect is set.
    /// </summary>
    internal class ChannelClient
    {
        private const int ReconnectSpanInMSecs = 3000;
        private BasicMessageTypeRoom basicTypes = new BasicMessageTypeRoom();
        private CustomizeMessageTypeRoom customizeTypes = new CustomizeMessageTypeRoom();
        private FriendsMessageTypeRoom friendsTypes = new FriendsMessageTypeRoom();
        private MessageBuilder messageBuilder = new MessageBuilder();
        private Dictionary<int, Message> answers = new Dictionary<int, Message>();
        private string password;
        private AgileIPE serverIPE;
        private bool autoReconnect;
        private IInformationHandler handler;
        private IAgileLogger logger;
        private TcpClient client;
        private int lastMessageID;
        private volatile bool connected;
        private volatile bool closed;
        private Messenger messenger;
        private FileTransceiver.FileController fileTransceiver;
        private UserStatusService userStatusService;
        private P2PController p2pController = new P2PController();

        public event CbSimple ConnectionInterrupted;

        public event CbGeneric<LogonResponse> ConnectionRebuildSucceed;

        public event CbGeneric<string> FriendOffline;

        public ChannelClient(string userID, string password, AgileIPE serverIPE, bool autoReconnect, IInformationHandler handler, IAgileLogger logger)
        {
            this.CurrentUserID = userID;
            this.password = password;
            this.serverIPE = serverIPE;
            this.autoReconnect = autoReconnect;
            this.handler = handler;
            this.logger = logger;
            this.basicTypes.Initialize();
            this.customizeTypes.Initialize();
            this.friendsTypes.Initialize();
            this.messenger = new Messenger(this);
            this.fileTransceiver = new FileTransceiver.FileController(userID, this.Post);
            this.userStatusService = new UserStatusService(this);
            this.QueryTimeoutInSecs = 30;
        }

        public string CurrentUserID { get; private set; }

        public bool Connected
        {
            get { return this.connected; }
        }

        public int QueryTimeoutInSecs { get; set; }

        /// <summary>
        /// Takes the information a group sends (its sender is the group's prefixed name).
        /// </summary>
        public IInformationHandler GroupInformationHandler { get; set; }

        /// <summary>
        /// Connects and logs on; a refused logon closes the connection and throws with its cause.
        /// </summary>
        public void Initialize()
        {
            LogonResponse response = this.ConnectAndLogon();
            if (response.LogonResult != LogonResult.Succeed)
            {
                throw new Exception("Logon refused: " + response.LogonResult + " " + response.FailureCause);
            }
        }

        public AgileIPE GetServerEndPoint()
        {
            return this.serverIPE;
        }

        public Messenger GetMessenger()
        {
            return this.messenger;
        }

        /// <summary>
        /// Sends and receives files over this channel (FileMessageTypeRoom messages).
        /// </summary>
        public FileTransceiver.FileController GetFileTransceiver()
        {
            return this.fileTransceiver;
        }

        public UserStatusService GetUserStatusService()
        {
            return this.userStatusService;
        }

        public P2PController GetP2PController()
        {
            return this.p2pController;
        }

        /// <summary>
        /// Breaks the connection; with autoReconnect the channel then logs on again.
        /// </summary>
        public void CloseConnection(bool reconnectNow)
        {
            TcpClient current = this.client;
            if (current != null)
            {
                current.Close();
            }
        }

        public void Close()
        {
            this.closed = true;
            this.connected = false;
            this.CloseConnection(false);
        }

        private int NextMessageID()
        {
            return Interlocked.Increment(ref this.lastMessageID);
        }

        internal void SendInformation(string destUserID, int messageType, int messageID, int informationType, byte[] content)
        {
            BinaryInformationContract contract = new BinaryInformationContract();
            contract.InformationType = informationType;
            contract.Content = content;
            this.Post(this.messageBuilder.BuildPacketWithContract<BinaryInformationContract>(new MessageHeader(messageType, messageID, this.CurrentUserID, destUserID ?? ""), contract));
        }

        /// <summary>
        /// Sends a query (a Request information, or a basic message) and waits for the message that
        /// answers it; no answer within QueryTimeoutInSecs throws a TimeoutException.
        /// </summary>
        internal Message Query(Message request)
        {
            int messageID = request.Header.MessageID;
            lock (this.answers)
            {
                this.answers[messageID] = null;
            }

            try
            {
                this.Post(request);
                DateTime deadline = DateTime.Now.AddSeconds(this.QueryTimeoutInSecs);
                lock (this.answers)
                {
                    while (this.answers[messageID] == null)
                    {
                        TimeSpan left = deadline - DateTime.Now;
                        if (left <= TimeSpan.Zero)
                        {
                            throw new TimeoutException("No answer to message " + request.Header.MessageType + " within " + this.QueryTimeoutInSecs + " s.");
                        }
                        Monitor.Wait(this.answers, left);
                    }
                    return this.answers[messageID];
                }
            }
            finally
            {
                lock (this.answers)
                {
                    this.answers.Remove(messageID);
                }
            }
        }

        /// <summary>
        /// Queries the user named (null or empty: the server) with a message carrying the contract.
        /// </summary>
        internal Message Query<T>(string destUserID, int messageType, T contract)
        {
            return this.Query(this.messageBuilder.BuildPacketWithContract<T>(new MessageHeader(messageType, this.NextMessageID(), this.CurrentUserID, destUserID ?? ""), contract));
        }

        internal T GetContract<T>(Message message) where T : new()
        {
            return this.messageBuilder.GetContractFromPacket<T>(message);
        }

        internal BasicMessageTypeRoom GetBasicTypes()
        {
            return this.basicTypes;
        }

        internal CustomizeMessageTypeRoom GetCustomizeTypes()
        {
            return this.customizeTypes;
        }

        private void Post(Message message)
        {
            TcpClient current = this.client;
            if (current == null || !this.connected)
            {
                throw new IOException("The channel to the server is not connected.");
            }

            byte[] data = message.ToStream();
            lock (current)
            {
                current.GetStream().Write(data, 0, data.Length);
            }
        }

        private LogonResponse ConnectAndLogon()
        {
            TcpClient tcp = new TcpClient();
            tcp.Connect(this.serverIPE.IPEndPoint);
            this.client = tcp;
            this.connected = true;
            Thread reader = new Thread(() => this.Receive(tcp));
            reader.IsBackground = true;
            reader.Start();

            ReqLogonContract logon = new ReqLogonContract(this.password, this.CurrentUserID, LicenseValidator.GetInstance().LicenseCode);
            ResLogonContract response;
            try
            {
                response = this.GetContract<ResLogonContract>(this.Query<ReqLogonContract>(null, this.basicTypes.Logon, logon));
            }
            catch
            {
                this.connected = false;
                tcp.Close();
                throw;
            }

            this.p2pController.P2PEnabled = response.P2PEnabled;
            if (response.LogonResult != LogonResult.Succeed)
            {
                this.connected = false;
                tcp.Close();
            }
            return response;
        }

        private void Receive(TcpClient tcp)
        {
            try
            {
                BinaryReader reader = new BinaryReader(tcp.GetStream());
                while (true)
                {
                    this.Dispatch(Message.Read(reader, GlobalUtil.MaxLengthOfMessage));
                }
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is EndOfStreamException || ex is ObjectDisposedException))
                {
                    this.logger.Log(ex, "Networking3.ChannelClient.Receive", ErrorLevel.Standard);
                }
            }

            tcp.Close();
            if (this.client != tcp)
            {
                return;
            }

            bool wasLoggedOn = this.connected;
            this.connected = false;
            if (this.closed || !wasLoggedOn)
            {
                return;
            }

            if (this.ConnectionInterrupted != null)
            {
                this.ConnectionInterrupted();
            }
            if (this.autoReconnect)
            {
                this.Reconnect();
            }
        }

        private void Reconnect()
        {
            while (!this.closed)
            {
                Thread.Sleep(ReconnectSpanInMSecs);
                try
                {
                    LogonResponse response = this.ConnectAndLogon();
                    if (response.LogonResult == LogonResult.Succeed)
                    {
                        if (this.ConnectionRebuildSucceed != null)
                        {
                            this.ConnectionRebuildSucceed(response);
                        }
                        return;
                    }
                }
                catch (Exception ex)
                {
                    if (!(ex is IOException || ex is SocketException || ex is TimeoutException))
                    {
                        this.logger.Log(ex, "Networking3.ChannelClient.Reconnect", ErrorLevel.Standard);
                    }
                }
            }
        }

        private void Dispatch(Message message)
        {
            MessageHeader header = message.Header;
            int type = header.MessageType;
            if (type == this.customizeTypes.InformationBySend)
            {
                BinaryInformationContract info = this.GetContract<BinaryInformationContract>(message);
                IInformationHandler target = this.GroupInformationHandler != null && PrefixHelper.StripPrefix(header.UserID) != null ? this.GroupInformationHandler : this.handler;
                target.HandleInformation(header.UserID, info.InformationType, info.Content);
                return;
            }

            if (type == this.customizeTypes.Request)
            {
                // Answered on its own thread, so a handler that queries in turn does not hold up
                // this reader, which must deliver that query's answer.
                ThreadPool.QueueUserWorkItem(state => this.Answer(message));
                return;
            }

            if (type == this.friendsTypes.FriendNotify)
            {
                if (this.FriendOffline != null)
                {
                    this.FriendOffline(header.UserID);
                }
                return;
            }

            if (type == this.basicTypes.BeingPushedOutNotify || type == this.basicTypes.BeingKickedOutNotify)
            {
                this.Close();
                return;
            }

            if (this.fileTransceiver.CanProcess(type))
            {
                this.fileTransceiver.HandleMessage(message);
                return;
            }

            // Anything else answers a query: a Response, or the server's answer to a basic message.
            lock (this.answers)
            {
                if (this.answers.ContainsKey(header.MessageID))
                {
                    this.answers[header.MessageID] = message;
                    Monitor.PulseAll(this.answers);
                }
            }
        }

        private void Answer(Message request)
        {
            try
            {
                BinaryInformationContract query = this.GetContract<BinaryInformationContract>(request);
                byte[] answer = this.handler.HandleQuery(request.Header.UserID, query.InformationType, query.Content);
                this.SendInformation(request.Header.UserID, this.customizeTypes.Response, request.Header.MessageID, query.InformationType, answer);
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, "Networking3.ChannelClient.Answer", ErrorLevel.Standard);
            }
        }
    }
}
