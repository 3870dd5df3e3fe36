using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ChannelRequests;
using ESBasic;
using ESBasic.Loggers;
using PeerSessions;
using RoomMessaging;
using SOLTADEX;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Server;
using SOLTADEX.Communication.Plus.Application.Basic;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;
using SOLTADEX.Communication.Plus.Application.Friends;
using SOLTADEX.Packets.Sudp.Enterprise;
using UserVerification;
using PrefixHelpers;

namespace MultimediaServerHost
{
    /// <summary>
    /// The multimedia server's engine. It accepts TCP connections on the listen port and reads
    /// messages from each; the basic ones (logon, heartbeat, ping, kick-out, online queries) go to
    /// RoomMessageHandler, which verifies a logon through PlatformUserVerifier and the application's
    /// verifier. A connection that has logged on is its user's: any other message it sends goes to
    /// the user its header names, or, when it names a group (a prefixed name), to the group handler.
    /// Information and queries that name no user are the server's: its information handler, or for
    /// the whiteboard its whiteboard handler, takes them, and a query is answered with the same message ID.
    /// File messages to the server or to a group go to the server's file controller.
    /// </summary>
    internal class Thread4MMS : IUserManager, IMessageSender, ChatService.ChatConnection, Broadcasting.ResponseSender
    {
        private TcpListener listener;
        private IAgileLogger logger;
        private BasicMessageTypeRoom messageTypes = new BasicMessageTypeRoom();
        private CustomizeMessageTypeRoom customizeTypes = new CustomizeMessageTypeRoom();
        private FriendsMessageTypeRoom friendsTypes = new FriendsMessageTypeRoom();
        private MessageBuilder messageBuilder = new MessageBuilder();
        private RoomMessageHandler roomMessageHandler = new RoomMessageHandler();
        private UserRegistry users = new UserRegistry();
        private Dictionary<IPEndPoint, Connection> connections = new Dictionary<IPEndPoint, Connection>();
        private volatile bool closed;

        public Thread4MMS(int port, SOLTADEX.Server.IUserVerifier userVerifier, SOLTADEXConfiguration config, bool hasSharedWhiteBoard, IAgileLogger logger)
        {
            this.logger = logger;
            this.RelogonMode = RelogonModeInEnterprise.ReplaceOld;
            this.messageTypes.Initialize();
            this.customizeTypes.Initialize();
            this.friendsTypes.Initialize();

            PlatformUserVerifier verifier = new PlatformUserVerifier();
            verifier.Bind(userVerifier, null, this, logger);
            MyDocker.Instance = new FriendFilter(this.users);
            this.roomMessageHandler.MessageTypes = this.messageTypes;
            this.roomMessageHandler.MessageBuilder = new MessageBuilder();
            this.roomMessageHandler.MessageSender = this;
            this.roomMessageHandler.UserManager = this;
            this.roomMessageHandler.UserVerifier = verifier;
            this.roomMessageHandler.OnlineChecker = MyDocker.Instance;
            this.roomMessageHandler.UserLoggedOn += this.OnUserLoggedOn;
            this.roomMessageHandler.SubscribeToPushOuts();

            this.listener = new TcpListener(IPAddress.Any, port);
            this.listener.Start();
            this.Port = ((IPEndPoint)this.listener.LocalEndpoint).Port;
            // A foreground thread: the server's process lives as long as it listens.
            new Thread(this.Accept).Start();
        }

        public int Port { get; private set; }

        public int UserCount
        {
            get { return this.users.GetUserCount(); }
        }

        public RelogonModeInEnterprise RelogonMode { get; set; }

        /// <summary>
        /// Takes the information and queries sent to the server itself.
        /// </summary>
        public Handling.ClientBase InformationHandler { get; set; }

        /// <summary>
        /// Takes the whiteboard's information sent to the server, which InformationHandler leaves.
        /// </summary>
        public Handling.ClientBase WhiteBoardHandler { get; set; }

        /// <summary>
        /// Takes the information and queries sent to a group (a prefixed name).
        /// </summary>
        public Handling.ClientBase GroupHandler { get; set; }

        /// <summary>
        /// Takes the courseware transfer information sent to a group, which GroupHandler leaves.
        /// </summary>
        public Handling.ClientBase CoursewareHandler { get; set; }

        /// <summary>
        /// Takes the file messages sent to the server or to a group: the server's files.
        /// </summary>
        public FileTransceiver.FileController FileController { get; set; }

        public event CbGeneric<string> UserConnected;

        public event CbGeneric<string> UserDisconnected;

        public event CbGeneric<UserModel.UserInfo> SomeOneBeingPushedOut;

        public event CbGeneric<UserModel.UserInfo, DisconnectedType> SomeOneDisconnected;

        /// <summary>
        /// Information a user sent to a user who is not online: the sender, the target, its type and content.
        /// </summary>
        public event CbGeneric<string, string, int, byte[]> InformationPostFailed;

        public IPEndPoint GetUserIpe(string userID)
        {
            return this.users.GetEndPoint(userID);
        }

        public List<string> GetAllUsers()
        {
            return this.users.GetUserIds();
        }

        public bool IsUserOnLine(string userID)
        {
            return this.users.ContainsUser(userID);
        }

        public void PostMessage(Message message, ActionTypeOnChannelIsBusy action)
        {
            this.PostMessage(message, this.users.GetEndPoint(message.Header.DestUserID), action);
        }

        public void PostMessage(Message message, IPEndPoint ipe, ActionTypeOnChannelIsBusy action)
        {
            Connection connection = null;
            lock (this.connections)
            {
                if (ipe == null || !this.connections.TryGetValue(ipe, out connection))
                {
                    return;
                }
            }

            connection.Send(message);
        }

        public IMessageSender GetServerSender()
        {
            return this;
        }

        public IUserManager GetSessionManagement()
        {
            return this;
        }

        public void Send(string userID, int informationType, byte[] data, bool post, ActionTypeOnChannelIsBusy action)
        {
            this.SendInformation(userID, informationType, data, null, "", 0, false);
        }

        /// <summary>
        /// The information goes as if sourceUserID had sent it. Each connection writes its messages
        /// in order as they come, so none waits uncompleted and none is discarded: it is not sent
        /// only when the user is not online.
        /// </summary>
        public bool SendInformation(string userID, int informationType, byte[] data, string tag, string sourceUserID, int unCompletedCount, bool discardable)
        {
            IPEndPoint ipe = this.users.GetEndPoint(userID);
            if (ipe == null)
            {
                return false;
            }

            BinaryInformationContract info = new BinaryInformationContract();
            info.InformationType = informationType;
            info.Content = data;
            this.PostMessage(this.messageBuilder.BuildPacketWithContract<BinaryInformationContract>(new MessageHeader(this.customizeTypes.InformationBySend, 0, sourceUserID, userID), info), ipe, ActionTypeOnChannelIsBusy.Continue);
            return true;
        }

        /// <summary>
        /// A reply goes whole: the engine writes each message as it comes, of any length up to
        /// the longest message, so it needs no fragments.
        /// </summary>
        public void Send(string userID, int informationType, byte[] blob, int fragmentSize)
        {
            this.SendInformation(userID, informationType, blob, null, "", 0, false);
        }

        /// <summary>
        /// Tells each contact that the user has gone offline (a FriendNotify naming the user).
        /// </summary>
        public void NotifyFriendOffline(string userID, List<string> contacts)
        {
            foreach (string contact in contacts)
            {
                this.PostMessage(new Message(new MessageHeader(this.friendsTypes.FriendNotify, 0, userID, contact), null), ActionTypeOnChannelIsBusy.Continue);
            }
        }

        public void SendMicroMessage(string toUserSN, SOLTADEX.Passive.MicroMessages.MicroMessage message)
        {
            // No message type carries a micro message, and no client reads one.
            throw new NotSupportedException();
        }

        public void Close()
        {
            this.closed = true;
            this.listener.Stop();
            lock (this.connections)
            {
                foreach (Connection connection in this.connections.Values)
                {
                    connection.Client.Close();
                }
            }
        }

        private void Accept()
        {
            while (!this.closed)
            {
                TcpClient client;
                try
                {
                    client = this.listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                Connection connection = new Connection(client);
                lock (this.connections)
                {
                    this.connections[connection.EndPoint] = connection;
                }

                Thread reader = new Thread(() => this.Receive(connection));
                reader.IsBackground = true;
                reader.Start();
            }
        }

        private void Receive(Connection connection)
        {
            try
            {
                BinaryReader reader = new BinaryReader(connection.Client.GetStream());
                while (true)
                {
                    Message message = Message.Read(reader, GlobalUtil.MaxLengthOfMessage);
                    message.SourceAddress = connection.EndPoint;
                    this.Dispatch(connection, message);
                }
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is EndOfStreamException || ex is ObjectDisposedException))
                {
                    this.logger.Log(ex, "MultimediaServerHost.Thread4MMS.Receive", ErrorLevel.Standard);
                }
            }

            this.OnDisconnected(connection);
        }

        private void Dispatch(Connection connection, Message message)
        {
            int type = message.Header.MessageType;
            if (connection.UserID == null && type != this.messageTypes.Logon)
            {
                // Until its user has logged on, a connection may only log on.
                return;
            }

            if (connection.UserID != null)
            {
                message.Header.UserID = connection.UserID;
            }

            if (this.roomMessageHandler.CanProcess(type))
            {
                Message answer = this.roomMessageHandler.ProcessMessage(message);
                if (answer != null)
                {
                    connection.Send(answer);
                }
                return;
            }

            if (this.FileController != null && this.FileController.CanProcess(type) && PrefixHelper.IsEmptyOrPrefixed(message.Header.DestUserID))
            {
                this.FileController.HandleMessage(message);
                return;
            }

            bool isInformation = type == this.customizeTypes.InformationBySend || type == this.customizeTypes.Request;
            if (isInformation && this.GroupHandler != null && PrefixHelper.StripPrefix(message.Header.DestUserID) != null)
            {
                this.HandleInformation(connection, message, this.GroupHandler, this.CoursewareHandler);
                return;
            }

            if (!string.IsNullOrEmpty(message.Header.DestUserID))
            {
                if (type == this.customizeTypes.InformationBySend && this.InformationPostFailed != null && !this.IsUserOnLine(message.Header.DestUserID))
                {
                    BinaryInformationContract info = this.messageBuilder.GetContractFromPacket<BinaryInformationContract>(message);
                    this.InformationPostFailed(message.Header.UserID, message.Header.DestUserID, info.InformationType, info.Content);
                }
                this.PostMessage(message, ActionTypeOnChannelIsBusy.Continue);
                return;
            }

            if (isInformation)
            {
                this.HandleInformation(connection, message, this.InformationHandler, this.WhiteBoardHandler);
            }
        }

        private void HandleInformation(Connection connection, Message message, params Handling.ClientBase[] handlers)
        {
            BinaryInformationContract info = this.messageBuilder.GetContractFromPacket<BinaryInformationContract>(message);
            // The first handler that takes the type handles it.
            Handling.ClientBase handler = System.Array.Find(handlers, h => h != null && h.CanHandle(info.InformationType));
            bool handled = handler != null;
            if (message.Header.MessageType == this.customizeTypes.InformationBySend)
            {
                if (handled)
                {
                    handler.HandleInformation(message.Header.UserID, info.InformationType, info.Content);
                }
                return;
            }

            // A query the handler does not take is still answered, with no content.
            BinaryInformationContract answer = new BinaryInformationContract();
            answer.InformationType = info.InformationType;
            answer.Content = handled ? handler.HandleQuery(message.Header.UserID, info.InformationType, info.Content) : null;
            connection.Send(this.messageBuilder.BuildPacketWithContract<BinaryInformationContract>(new MessageHeader(this.customizeTypes.Response, message.Header.MessageID, "", message.Header.UserID), answer));
        }

        private void OnUserLoggedOn(string userID, IPEndPoint ipe)
        {
            Connection connection;
            Connection old = null;
            lock (this.connections)
            {
                connection = this.connections[ipe];
                IPEndPoint oldIpe = this.users.GetEndPoint(userID);
                if (oldIpe != null)
                {
                    this.connections.TryGetValue(oldIpe, out old);
                    this.users.RemoveUser(userID);
                }

                this.users.AddUser(NewUserInfo(userID, ipe));
                connection.UserID = userID;
            }

            if (old != null && old != connection)
            {
                old.UserID = null;
                UserModel.UserInfo pushedOut = NewUserInfo(userID, old.EndPoint);
                pushedOut.PushedOutID = userID;
                pushedOut.PushedOutPersonIpe = old.EndPoint;
                if (this.SomeOneBeingPushedOut != null)
                {
                    this.SomeOneBeingPushedOut(pushedOut);
                }
                if (this.SomeOneDisconnected != null)
                {
                    this.SomeOneDisconnected(pushedOut, DisconnectedType.BeingPushedOut);
                }
                old.Client.Close();
            }
            else if (old == null && this.UserConnected != null)
            {
                this.UserConnected(userID);
            }
        }

        private void OnDisconnected(Connection connection)
        {
            string userID;
            lock (this.connections)
            {
                this.connections.Remove(connection.EndPoint);
                userID = connection.UserID;
                if (userID != null && connection.EndPoint.Equals(this.users.GetEndPoint(userID)))
                {
                    this.users.RemoveUser(userID);
                }
                else
                {
                    userID = null;
                }
            }

            connection.Client.Close();
            if (userID == null)
            {
                return;
            }

            if (this.SomeOneDisconnected != null)
            {
                this.SomeOneDisconnected(NewUserInfo(userID, connection.EndPoint), DisconnectedType.NetworkInterrupted);
            }
            if (this.UserDisconnected != null)
            {
                this.UserDisconnected(userID);
            }
        }

        private static UserModel.UserInfo NewUserInfo(string userID, IPEndPoint ipe)
        {
            UserModel.UserInfo user = new UserModel.UserInfo();
            user.UserID = userID;
            user.SetEndPoint(ipe);
            return user;
        }

        /// <summary>
        /// One client's connection; its user once it has logged on.
        /// </summary>
        private class Connection
        {
            public Connection(TcpClient client)
            {
                this.Client = client;
                this.EndPoint = (IPEndPoint)client.Client.RemoteEndPoint;
            }

            public TcpClient Client { get; private set; }

            public IPEndPoint EndPoint { get; private set; }

            public string UserID { get; set; }

            public void Send(Message message)
            {
                byte[] data = message.ToStream();
                try
                {
                    lock (this)
                    {
                        this.Client.GetStream().Write(data, 0, data.Length);
                    }
                }
                catch (IOException)
                {
                    // The reader of a broken connection ends it.
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
    }
}
