/*
 * Routes the custom message types defined in a CustomizeMessageTypeRoom between connected users
 * and the server's own information handler. ProcessMessage sorts each incoming message by type.
 * Messages whose destination passes GroupNameEncoder.IsGroupID are handled here through
 * DispatchToHandler, which either queues them on the worker pool or runs HandleMessage inline.
 * Responses and acks go to the pending request handler, and the rest are relayed to the
 * destination user, with offline targets forwarded to the transport or raised through
 * InformationPosted. The Send region works the other way: it builds messages with the serializer
 * and pushes them through the sender, either without waiting, waiting for an ack or response,
 * registering a callback, or splitting the content into blob fragments.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Server.UserManagement;
using SOLTADEX.Communication.Plus.Application;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;
using App.Workers;
using App.Localization;
using Broadcasting;
using CompactSerialization;
using Contracts3;
using Messaging3;
using Sessions3;

namespace Messaging2
{
    /// <summary>
    /// 通信核心类
    /// 处理客户端之间的通信
    /// </summary>
    internal class MessageRouter : MessageHandlerBase, ResponseSender
    {
        #region Fields
        /// <summary>
        /// Fed with blob fragments by HandleMessage; OnSomeOneDisconnected also asks it to remove a
        /// disconnected user's id.
        /// </summary>
        private FragmentManager fragmentManager;
        /// <summary>
        /// Created by Initialize. It matches Response, Ack and GetClientTimeResponse messages to
        /// the MessageID of a request sent from here, either for PickupResponse or for a registered
        /// callback.
        /// </summary>
        private IPendingRequestHandler pendingRequestHandler;
        /// <summary>
        /// Optional. When it is set, ProcessMessage passes it information and requests whose
        /// destination userManager reports as not online.
        /// </summary>
        private IDeviceInputService transport;
        private ChannelBase serializer;
        private ServerChannel sender;
        /// <summary>
        /// Holds the numeric message type codes that every routing branch compares against;
        /// CanProcess also tests membership in it.
        /// </summary>
        private CustomizeMessageTypeRoom CMTRoom;
        private IInformationHandler informationHandler;
        private UserManager userManager;
        /// <summary>
        /// Passed by value to PendingRequestHandler in Initialize, so changing it after Initialize
        /// does not affect the existing handler.
        /// </summary>
        private int timeout;
        /// <summary>
        /// Online check used by RelayMessage and SendFragments, whereas userManager is used for
        /// transport forwarding and for the ack and request sends.
        /// </summary>
        private UserDirectory connectionManager;
        private int channelId;
        protected IAgileLogger logger;
        /// <summary>
        /// Null unless Initialize ran in WorkerPool mode; DispatchToHandler relies on that null to
        /// choose inline handling.
        /// </summary>
        private WorkerPoolProcessor workerPool;
        /// <summary>
        /// Incremented atomically by SendFragments, so each blob gets its own id, starting at 1,
        /// even when sends overlap on several threads.
        /// </summary>
        private int blobIdSeed;
        #endregion

        #region Events
        /// <summary>
        /// Raised by ProcessMessage for each incoming custom message other than acks and blob
        /// fragment types, before it is routed.
        /// </summary>
        private event CbGeneric<QueuedBroadcast> InformationReceived;

        /// <summary>
        /// Raised by RelayMessage with the unpacked sender, destination, type and content when a
        /// non-blob message's destination is not online.
        /// </summary>
        private event CbGeneric<QueuedBroadcast> InformationPosted;

        /// <summary>
        /// Raised for a completed BlobByRapidEngine blob, with the sender id, information type,
        /// blob bytes and tag, which are the pieces SendBlob packs.
        /// </summary>
        internal event CbGeneric<string, int, byte[], string> MessageReceived;

        public void AddInformationReceived(CbGeneric<QueuedBroadcast> handler)
        {
            this.InformationReceived += handler;
        }

        public void RemoveInformationReceived(CbGeneric<QueuedBroadcast> handler)
        {
            this.InformationReceived -= handler;
        }

        public void AddInformationPosted(CbGeneric<QueuedBroadcast> handler)
        {
            this.InformationPosted += handler;
        }

        public void RemoveInformationPosted(CbGeneric<QueuedBroadcast> handler)
        {
            this.InformationPosted -= handler;
        }
        #endregion

        #region Properties
        public IDeviceInputService GetTransport()
        {
            return this.transport;
        }

        public void SetTransport(IDeviceInputService value)
        {
            this.transport = value;
        }

        public void SetSerializer(ChannelBase value)
        {
            this.serializer = value;
        }

        public void SetSender(ServerChannel value)
        {
            this.sender = value;
        }

        public CustomizeMessageTypeRoom GetRoomMessageTypes()
        {
            return this.CMTRoom;
        }

        public void SetRoomMessageTypes(CustomizeMessageTypeRoom value)
        {
            this.CMTRoom = value;
        }

        public void SetInformationHandler(IInformationHandler value)
        {
            this.informationHandler = value;
        }

        public UserManager GetOnlineUsers()
        {
            return this.userManager;
        }

        public void SetOnlineUsers(UserManager value)
        {
            this.userManager = value;
        }

        public int GetTimeout()
        {
            return this.timeout;
        }

        public void SetTimeout(int value)
        {
            this.timeout = value;
        }

        public void SetConnectionManager(UserDirectory value)
        {
            this.connectionManager = value;
        }

        public int GetChannelId()
        {
            return this.channelId;
        }

        public void SetChannelId(int value)
        {
            this.channelId = value;
        }

        /// <summary>
        /// A null logger is ignored, so an already set logger stays in place.
        /// </summary>
        public void SetLogger(IAgileLogger value)
        {
            if (value != null)
            {
                this.logger = value;
            }
        }

        /// <summary>
        /// Returns the worker pool field, which is null unless Initialize was called in WorkerPool
        /// mode.
        /// </summary>
        internal WorkerPoolProcessor GetFragmentAssembler()
        {
            return this.workerPool;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Must run after SetChannelId, SetTimeout and SetOnlineUsers because it reads all three. A
        /// second call creates a new pending request handler and subscribes the disconnect handler
        /// a second time.
        /// </summary>
        public void Initialize(MessageProcessMode mode, int workerCount)
        {
            this.pendingRequestHandler = new PendingRequestHandler(this.channelId, this.timeout);
            this.userManager.SomeOneDisconnected += new CbGeneric<UserData, DisconnectReason>(this.OnSomeOneDisconnected);
            // In any mode other than WorkerPool, workerPool stays null and locally handled
            // messages run on the thread that called ProcessMessage.
            if (mode != MessageProcessMode.WorkerPool)
            {
                return;
            }

            // Each worker runs HandleMessageSafely, so a handler exception is logged instead of
            // leaving the pool.
            this.workerPool = new WorkerPoolProcessor(workerCount, new CbGeneric<Message>(this.HandleMessageSafely));
        }

        /// <summary>
        /// Passes each disconnect on to the fragment manager, keyed by the user id.
        /// </summary>
        private void OnSomeOneDisconnected(UserData userData, DisconnectReason reason)
        {
            this.fragmentManager.RemoveUser(userData.UserID);
        }

        #region Implement Functions
        /// <summary>
        /// 显性路由
        /// </summary>
        public bool CanProcess(int type)
        {
            // True only for message types the room defines, which decides which messages this
            // router takes.
            return this.CMTRoom.Contains(type);
        }
        #endregion

        #region 由应用层自定义的消息处理
        /// <summary>
        /// Used only by the worker pool. Inline dispatch calls HandleMessage directly, so
        /// exceptions there reach the caller of ProcessMessage.
        /// </summary>
        private void HandleMessageSafely(Message msg)
        {
            try
            {
                this.HandleMessage(msg);
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ResourceStringLoader.LoadResourceString(37772), ErrorLevel.High);
            }
        }

        /// <summary>
        /// 处理发给服务端自身的消息
        /// </summary>
        private void HandleMessage(Message msg)
        {
            // Send and post messages both carry a BinaryInformationContract whose type and content
            // go straight to the information handler; the two are not told apart here.
            if (msg.Header.MessageType == this.CMTRoom.InformationBySend || msg.Header.MessageType == this.CMTRoom.InformationByPost)
            {
                BinaryInformationContract contract = this.serializer.UnpackContent<BinaryInformationContract>(msg);
                this.informationHandler.HandleInformation(msg.Header.UserID, contract.InformationType, contract.Content);
                return;
            }

            if (msg.Header.MessageType == this.CMTRoom.BlobInformation || msg.Header.MessageType == this.CMTRoom.BlobByRapidEngine)
            {
                // Each fragment goes to the fragment manager with its sender and destination. A
                // null return means no complete information is available, so nothing more happens
                // for this fragment.
                BlobFragmentContract fragment = this.serializer.UnpackContent<BlobFragmentContract>(msg);
                QueuedBroadcast information = this.fragmentManager.HandleFragment(msg.Header.UserID, msg.Header.DestUserID, fragment);
                if (information == null)
                {
                    return;
                }

                // Completed BlobInformation goes to the information handler like ordinary
                // information, while BlobByRapidEngine continues to MessageReceived.
                if (msg.Header.MessageType == this.CMTRoom.BlobInformation)
                {
                    this.informationHandler.HandleInformation(msg.Header.UserID, information.GetInformationType(), information.Content);
                    return;
                }

                if (this.MessageReceived != null)
                {
                    // The reassembled content is the serialized BlobAndTagContract that SendBlob
                    // builds, so it is decoded from offset 0 into blob and tag. The decoding is
                    // skipped when there are no subscribers.
                    BlobAndTagContract blobAndTag = CompactObjectSerializer.Instance().Deserialize<BlobAndTagContract>(information.Content, 0);
                    this.MessageReceived(msg.Header.UserID, information.GetInformationType(), blobAndTag.Message, blobAndTag.Tag);
                }
                return;
            }

            if (msg.Header.MessageType == this.CMTRoom.BlobQuery)
            {
                BlobFragmentContract fragment = this.serializer.UnpackContent<BlobFragmentContract>(msg);
                QueuedBroadcast information = this.fragmentManager.HandleFragment(msg.Header.UserID, msg.Header.DestUserID, fragment);
                if (information == null)
                {
                    return;
                }

                // The query is answered on this thread, but the reply is sent as fragments on a
                // separate task, so the handling thread is not held for the send.
                byte[] result = this.informationHandler.HandleQuery(msg.Header.UserID, information.GetInformationType(), information.Content);
                // The request's MessageID is copied out so that SendBlobQueryResult stamps it on
                // the last fragment, and the final fragment carries the id of the query it
                // answers.
                int messageID = msg.Header.MessageID;
                Task.Run(() => this.SendBlobQueryResult(msg.Header.UserID, information.GetInformationType(), result, messageID));
                return;
            }

            if (msg.Header.MessageType == this.CMTRoom.InformationNeedAck)
            {
                // The ack reuses the request header through CreateResponseHeader, has no body, and
                // is sent before the information is handled, so it goes out even if handling later
                // throws.
                MessageHeader ackHeader = this.serializer.CreateResponseHeader(msg.Header);
                ackHeader.MessageType = this.CMTRoom.Ack;
                Message ack = this.serializer.CreateMessage<GroupListRequest>(ackHeader, null);
                this.sender.SendMessage(true, ack, ActionTypeOnChannelIsBusy.Continue);

                BinaryInformationContract contract = this.serializer.UnpackContent<BinaryInformationContract>(msg);
                this.informationHandler.HandleInformation(msg.Header.UserID, contract.InformationType, contract.Content);
                return;
            }

            // Any other type that reaches HandleMessage is ignored.
            if (msg.Header.MessageType != this.CMTRoom.Request)
            {
                return;
            }

            MessageHeader responseHeader = this.serializer.CreateResponseHeader(msg.Header);
            responseHeader.MessageType = this.CMTRoom.Response;
            BinaryInformationContract request = this.serializer.UnpackContent<BinaryInformationContract>(msg);
            BinaryInformationContract response = null;
            // If HandleQuery throws, response stays null, but the finally block still sends a
            // Response carrying that null contract to the requester before the exception
            // propagates, so a reply goes back in either case.
            try
            {
                byte[] result = this.informationHandler.HandleQuery(msg.Header.UserID, request.InformationType, request.Content);
                response = new BinaryInformationContract(result);
            }
            finally
            {
                Message res = this.serializer.CreateMessage<BinaryInformationContract>(responseHeader, response);
                this.sender.SendMessage(true, res, msg.Header.UserID, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        private void SendBlobQueryResult(string userID, int informationType, byte[] result, int messageID)
        {
            // Blob query results always use a 1200-byte fragment length and the BlobQueryResult
            // type.
            this.SendFragments(userID, informationType, result, 1200, this.CMTRoom.BlobQueryResult, messageID);
        }

        private void DispatchToHandler(Message msg)
        {
            // Chooses between queued handling on the pool and inline handling on the calling
            // thread, as set up by Initialize.
            if (this.workerPool != null)
            {
                this.workerPool.Enqueue(msg);
            }
            else
            {
                this.HandleMessage(msg);
            }
        }

        /// <summary>
        /// 处理收到的某种自定义消息
        /// </summary>
        public Message ProcessMessage(Message msg)
        {
            // Observers see every custom message except acks and blob fragments, whose bodies are
            // not a BinaryInformationContract.
            if (this.InformationReceived != null
                && msg.Header.MessageType != this.CMTRoom.Ack
                && msg.Header.MessageType != this.CMTRoom.BlobInformation
                && msg.Header.MessageType != this.CMTRoom.BlobByRapidEngine
                && msg.Header.MessageType != this.CMTRoom.BlobQuery)
            {
                BinaryInformationContract contract = this.serializer.UnpackContent<BinaryInformationContract>(msg);
                QueuedBroadcast information = new QueuedBroadcast(msg.Header.UserID, msg.Header.DestUserID, contract.InformationType, contract.Content);
                this.InformationReceived(information);
            }

            if (msg.Header.MessageType == this.CMTRoom.InformationBySend || msg.Header.MessageType == this.CMTRoom.InformationByPost)
            {
                // A destination that IsGroupID accepts is handled by this server rather than
                // relayed.
                if (GroupNameEncoder.IsGroupID(msg.Header.DestUserID))
                {
                    this.DispatchToHandler(msg);
                    return null;
                }

                // This offline check uses userManager, while RelayMessage checks
                // connectionManager. When the transport is set, the information is forwarded
                // through it and is then still passed to RelayMessage.
                if (!this.userManager.IsUserOnLine(msg.Header.DestUserID) && this.GetTransport() != null)
                {
                    BinaryInformationContract contract = this.serializer.UnpackContent<BinaryInformationContract>(msg);
                    this.GetTransport().ForwardInformation(msg.Header.UserID, msg.Header.DestUserID, contract.InformationType, contract.Content);
                }

                // Post messages are relayed with the post flag set and send messages without it;
                // both continue if the channel is busy.
                this.RelayMessage(msg, msg.Header.MessageType == this.CMTRoom.InformationByPost, ActionTypeOnChannelIsBusy.Continue);
                return null;
            }

            // Blob fragments for other users are relayed as posts. RelayMessage drops them without
            // an event when the target is offline, because their bodies are not a
            // BinaryInformationContract.
            if (msg.Header.MessageType == this.CMTRoom.BlobInformation
                || msg.Header.MessageType == this.CMTRoom.BlobByRapidEngine
                || msg.Header.MessageType == this.CMTRoom.BlobQuery)
            {
                if (GroupNameEncoder.IsGroupID(msg.Header.DestUserID))
                {
                    this.DispatchToHandler(msg);
                }
                else
                {
                    this.RelayMessage(msg, true, ActionTypeOnChannelIsBusy.Continue);
                }
                return null;
            }

            if (msg.Header.MessageType == this.CMTRoom.InformationNeedAck)
            {
                if (GroupNameEncoder.IsGroupID(msg.Header.DestUserID))
                {
                    this.DispatchToHandler(msg);
                }
                else
                {
                    this.RelayMessage(msg, true, ActionTypeOnChannelIsBusy.Continue);
                }
                return null;
            }

            // Responses and acks addressed to the server complete a pending request from the Send
            // region; those addressed to a user are relayed.
            if (msg.Header.MessageType == this.CMTRoom.Response)
            {
                if (GroupNameEncoder.IsGroupID(msg.Header.DestUserID))
                {
                    this.pendingRequestHandler.PushResponse(msg);
                }
                else
                {
                    this.RelayMessage(msg, true, ActionTypeOnChannelIsBusy.Continue);
                }
                return null;
            }

            if (msg.Header.MessageType == this.CMTRoom.Ack)
            {
                if (GroupNameEncoder.IsGroupID(msg.Header.DestUserID))
                {
                    this.pendingRequestHandler.PushResponse(msg);
                }
                else
                {
                    this.RelayMessage(msg, true, ActionTypeOnChannelIsBusy.Continue);
                }
                return null;
            }

            if (msg.Header.MessageType == this.CMTRoom.Request)
            {
                if (GroupNameEncoder.IsGroupID(msg.Header.DestUserID))
                {
                    this.DispatchToHandler(msg);
                    return null;
                }

                // For an offline target the transport gets a chance to answer the query. A
                // non-null result is wrapped as a Response and returned to the caller of
                // ProcessMessage, while a null result falls back to RelayMessage.
                if (!this.userManager.IsUserOnLine(msg.Header.DestUserID) && this.GetTransport() != null)
                {
                    BinaryInformationContract contract = this.serializer.UnpackContent<BinaryInformationContract>(msg);
                    byte[] result = this.GetTransport().ForwardQuery(msg.Header.UserID, msg.Header.DestUserID, contract.InformationType, contract.Content);
                    if (result != null)
                    {
                        MessageHeader header = this.serializer.CreateResponseHeader(msg.Header);
                        header.MessageType = this.CMTRoom.Response;
                        BinaryInformationContract response = new BinaryInformationContract(result);
                        return this.serializer.CreateMessage<BinaryInformationContract>(header, response);
                    }
                }

                this.RelayMessage(msg, true, ActionTypeOnChannelIsBusy.Continue);
                return null;
            }

            // Client time responses are always pushed to the pending handler, whatever the
            // destination, which is where GetClientTime picks them up.
            if (msg.Header.MessageType == this.CMTRoom.GetClientTimeResponse)
            {
                this.pendingRequestHandler.PushResponse(msg);
            }

            // Unrecognised types, and every routed case except an answered forwarded query, return
            // null.
            return null;
        }

        /// <summary>
        /// 转发给目标用户；目标不在线时触发InformationPosted
        /// </summary>
        private void RelayMessage(Message msg, bool isPost, ActionTypeOnChannelIsBusy action)
        {
            // An online destination receives the original message unchanged, with isPost passed
            // through.
            if (this.connectionManager.IsUserOnLine(msg.Header.DestUserID))
            {
                this.sender.SendMessage(isPost, msg, msg.Header.DestUserID, action);
                return;
            }

            // Offline blob types are dropped without raising an event.
            if (msg.Header.MessageType == this.CMTRoom.BlobByRapidEngine || msg.Header.MessageType == this.CMTRoom.BlobInformation || msg.Header.MessageType == this.CMTRoom.BlobQuery)
            {
                return;
            }

            // For other offline messages InformationPosted is raised; the body is unpacked even
            // when no one subscribes.
            BinaryInformationContract contract = this.serializer.UnpackContent<BinaryInformationContract>(msg);
            QueuedBroadcast information = new QueuedBroadcast(msg.Header.UserID, msg.Header.DestUserID, contract.InformationType, contract.Content);
            if (this.InformationPosted != null)
            {
                this.InformationPosted(information);
            }
        }
        #endregion

        #region Send
        /// <summary>
        /// Packs blob and tag into one serialized BlobAndTagContract, matching the decoding in
        /// HandleMessage. It is sent as BlobByRapidEngine with no fixed message id.
        /// </summary>
        internal void SendBlob(string userID, int informationType, byte[] blob, string tag, int fragmentLength)
        {
            BlobAndTagContract blobAndTag = new BlobAndTagContract(blob, tag);//最终要发送的内容应该包括 tag和content
            byte[] content = CompactObjectSerializer.Instance().Serialize<BlobAndTagContract>(blobAndTag);
            this.SendFragments(userID, informationType, content, fragmentLength, this.CMTRoom.BlobByRapidEngine, null);
        }

        public void Send(string userID, int informationType, byte[] binaryInformation)
        {
            // Sends without waiting: isPost is false and the sender's return value is discarded,
            // unlike the overload that returns it.
            Message msg = this.serializer.CreateMessage<BinaryInformationContract>(ResourceStringLoader.LoadResourceString(31190), this.CMTRoom.InformationBySend, new BinaryInformationContract(informationType, binaryInformation), userID);
            this.sender.SendMessage(false, msg, userID, ActionTypeOnChannelIsBusy.Continue);
        }

        public void SendNeedAck(string userID, int informationType, byte[] binaryInformation)
        {
            // An offline user throws before anything is sent. Otherwise the method returns only
            // after PickupResponse for an Ack with the request's MessageID, and the ack itself is
            // discarded.
            if (!this.userManager.IsUserOnLine(userID))
            {
                throw new Exception(string.Format(ResourceStringLoader.LoadResourceString(37952), userID));
            }

            Message req = this.serializer.CreateMessage<BinaryInformationContract>(ResourceStringLoader.LoadResourceString(31190), this.CMTRoom.InformationNeedAck, new BinaryInformationContract(informationType, binaryInformation), userID);
            this.sender.SendMessage(false, req, userID, ActionTypeOnChannelIsBusy.Continue);
            this.pendingRequestHandler.PickupResponse(this.CMTRoom.Ack, req.Header.MessageID);
        }

        public void SendNeedAckWithCallback(string userID, int informationType, byte[] binaryInformation, ResultHandler resultHandler, object param)
        {
            if (!this.userManager.IsUserOnLine(userID))
            {
                throw new Exception(string.Format(ResourceStringLoader.LoadResourceString(37952), userID));
            }

            Message req = this.serializer.CreateMessage<BinaryInformationContract>(ResourceStringLoader.LoadResourceString(31190), this.CMTRoom.InformationNeedAck, new BinaryInformationContract(informationType, binaryInformation), userID);
            // The callback is registered before the message is sent, so an ack that arrives at
            // once already has an entry to match.
            this.pendingRequestHandler.RegisterCallback(this.CMTRoom.Ack, req.Header.MessageID, new PendingCallback(this.OnSendResult), new CallbackState<ResultHandler>(resultHandler, param));
            this.sender.SendMessage(false, req, userID, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Reports success as ex being null. The ack message itself is not inspected, and a null
        /// handler skips the call.
        /// </summary>
        private void OnSendResult(Exception ex, Message response, object param)
        {
            CallbackState<ResultHandler> state = (CallbackState<ResultHandler>)param;
            if (state.GetHandler() == null)
            {
                return;
            }
            state.GetHandler()(ex == null, state.GetState());
        }

        public bool Send(string userID, int informationType, byte[] binaryInformation, bool isPost, ActionTypeOnChannelIsBusy action)
        {
            // isPost selects both the message type and the sender's post flag.
            int messageType = isPost ? this.CMTRoom.InformationByPost : this.CMTRoom.InformationBySend;
            Message msg = this.serializer.CreateMessage<BinaryInformationContract>(ResourceStringLoader.LoadResourceString(31190), messageType, new BinaryInformationContract(informationType, binaryInformation), userID);
            return this.sender.SendMessage(isPost, msg, userID, action);
        }

        public bool SendInformation(string userID, int informationType, byte[] binaryInformation, string bsIP, string dataServerCharset, int waitingDataServerResponseTime, bool strongCharset)
        {
            // Unlike the other sends, the first CreateMessage argument is the caller's
            // dataServerCharset. Delivery goes through PostInformation with the caller's bsIP,
            // wait time and strongCharset, and its result is returned.
            Message info = this.serializer.CreateMessage<BinaryInformationContract>(dataServerCharset, this.CMTRoom.InformationBySend, new BinaryInformationContract(informationType, binaryInformation), userID);
            return this.sender.PostInformation(info, userID, bsIP, waitingDataServerResponseTime, strongCharset);
        }

        public byte[] RequestResponse(string userID, int requestType, byte[] binaryRequest)
        {
            // Has the same online precondition as SendNeedAck: an offline user throws before
            // anything is sent.
            if (!this.userManager.IsUserOnLine(userID))
            {
                throw new Exception(string.Format(ResourceStringLoader.LoadResourceString(37952), userID));
            }

            Message req = this.serializer.CreateMessage<BinaryInformationContract>(ResourceStringLoader.LoadResourceString(31190), this.CMTRoom.Request, new BinaryInformationContract(requestType, binaryRequest), userID);
            this.sender.SendMessage(false, req, userID, ActionTypeOnChannelIsBusy.Continue);

            // Looks up the Response that matches the request's MessageID.
            Message res = this.pendingRequestHandler.PickupResponse(this.CMTRoom.Response, req.Header.MessageID);
            BinaryInformationContract contract = this.serializer.UnpackContent<BinaryInformationContract>(res);
            // A null contract becomes a ResponseException that names the user and the request
            // type.
            if (contract == null)
            {
                string msg = string.Format(ResourceStringLoader.LoadResourceString(38040), userID, requestType);
                throw new ResponseException(msg);
            }

            return contract.Content;
        }

        public void RequestResponseAsync(string userID, int requestType, byte[] binaryRequest, CallbackHandler callbackHandler, object param)
        {
            if (!this.userManager.IsUserOnLine(userID))
            {
                throw new Exception(string.Format(ResourceStringLoader.LoadResourceString(37952), userID));
            }

            Message req = this.serializer.CreateMessage<BinaryInformationContract>(ResourceStringLoader.LoadResourceString(31190), this.CMTRoom.Request, new BinaryInformationContract(requestType, binaryRequest), userID);
            // Registered before sending, as in SendNeedAckWithCallback; OnSendRequestResult
            // unpacks the response later.
            this.pendingRequestHandler.RegisterCallback(this.CMTRoom.Response, req.Header.MessageID, new PendingCallback(this.OnSendRequestResult), new CallbackState<CallbackHandler>(callbackHandler, param));
            this.sender.SendMessage(false, req, userID, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Turns a delivery error, or a response with a null contract, into an exception for the
        /// handler. Only a usable contract yields its content; otherwise res stays null.
        /// </summary>
        private void OnSendRequestResult(Exception ex, Message response, object param)
        {
            CallbackState<CallbackHandler> state = (CallbackState<CallbackHandler>)param;
            byte[] res = null;
            if (ex == null)
            {
                BinaryInformationContract contract = this.serializer.UnpackContent<BinaryInformationContract>(response);
                if (contract == null)
                {
                    ex = new ResponseException(ResourceStringLoader.LoadResourceString(38172));
                }
                else
                {
                    res = contract.Content;
                }
            }

            if (state.GetHandler() == null)
            {
                return;
            }
            state.GetHandler()(ex, res, state.GetState());
        }

        public DateTime? GetClientTime(string userID)
        {
            // Returns null for an offline user instead of throwing, unlike the other request
            // methods.
            if (!this.userManager.IsUserOnLine(userID))
            {
                return null;
            }

            // The request has no body. The reply arrives as GetClientTimeResponse, which
            // ProcessMessage always pushes to the pending handler.
            Message req = this.serializer.CreateMessage<GroupListRequest>(ResourceStringLoader.LoadResourceString(31190), this.CMTRoom.GetClientTimeRequest, null, userID);
            this.sender.SendMessage(false, req, userID, ActionTypeOnChannelIsBusy.Continue);
            Message res = this.pendingRequestHandler.PickupResponse(this.CMTRoom.GetClientTimeResponse, req.Header.MessageID);
            ResGetTimeContract content = this.serializer.UnpackContent<ResGetTimeContract>(res);
            return content.Time;
        }

        /// <summary>
        /// Fragments are sent as BlobInformation, which HandleMessage on the receiving router
        /// passes to HandleInformation once the blob is complete.
        /// </summary>
        public void SendBlobInformation(string userID, int informationType, byte[] binaryInformation, int fragmentLength)
        {
            this.SendFragments(userID, informationType, binaryInformation, fragmentLength, this.CMTRoom.BlobInformation, null);
        }

        /// <summary>
        /// Null or empty content, a null user, or a user that connectionManager reports offline
        /// returns without sending or throwing; only a zero fragment length throws.
        /// </summary>
        public void SendFragments(string userID, int informationType, byte[] binaryInformation, int fragmentLength, int messageType, int? messageID = null)
        {
            if (binaryInformation == null || binaryInformation.Length == 0 || userID == null)
            {
                return;
            }

            if (!this.connectionManager.IsUserOnLine(userID))
            {
                return;
            }

            if (fragmentLength == 0)
            {
                throw new ArgumentException(ResourceStringLoader.LoadResourceString(36202));
            }

            // One id per blob, shared by every fragment of this call.
            int id = Interlocked.Increment(ref this.blobIdSeed);
            // Ceiling division: 2500 bytes at 1200 per fragment gives 2 full fragments plus a
            // remainder of 100, so count becomes 3.
            int count = binaryInformation.Length / fragmentLength;
            if (binaryInformation.Length % fragmentLength > 0)
            {
                count++;
            }

            //把一次发送内容分割为多个碎片发送。
            for (int i = 0; i < count; i++)
            {
                byte[] temp = null;
                // Every fragment but the last is full length, and the last takes what remains:
                // 2500 - 2*1200 = 100 bytes in the example.
                if (i < count - 1)
                {
                    temp = new byte[fragmentLength];
                }
                else
                {
                    temp = new byte[binaryInformation.Length - i * fragmentLength];
                }

                Buffer.BlockCopy(binaryInformation, i * fragmentLength, temp, 0, temp.Length);

                // Each fragment carries the blob id, the information type, its index and a flag
                // that is set only on the last one.
                BlobFragmentContract fragment = new BlobFragmentContract(id, informationType, i, temp, i == count - 1);
                Message req = this.serializer.CreateMessage<BlobFragmentContract>(ResourceStringLoader.LoadResourceString(31190), messageType, fragment, userID);
                // When a message id is supplied, only the final fragment gets it; earlier
                // fragments keep the ids that CreateMessage assigned.
                if (i == count - 1 && messageID.HasValue)
                {
                    req.Header.MessageID = messageID.Value;
                }

                // Fragments are sent in index order, none as posts, and sending continues when the
                // channel is busy.
                this.sender.SendMessage(false, req, userID, ActionTypeOnChannelIsBusy.Continue);
            }
        }
        #endregion
        #endregion
    }
}
