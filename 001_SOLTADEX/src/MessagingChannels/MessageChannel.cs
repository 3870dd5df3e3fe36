/*
 * Wraps a channel sender and a contract dispatcher to send binary messages to a target ID, split
 * large blobs into numbered fragments, and run blocking or callback-based request/response
 * exchanges. Each send builds a message through contractDispatcher, stamped with selfID and a
 * message type taken from customMsgTR, and then hands it to channelSender. The route is server,
 * automatic or P2P, chosen from the target ID and a BusyAction mode. Every send path reads
 * customMsgTR, contractDispatcher and channelSender, so MessageTypeRoom, Dispatcher and Sender
 * need to be set before sending, and Initialize supplies selfID. Blob replies stored through
 * AddQuestionID are polled by WaitParticularBlob, keyed by the message ID of the last query
 * fragment.
 */
using System;
using System.Threading;
using SOLTADEX.Communication.Basic;
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Communication.Plus.Application;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;


namespace MessagingChannels
{
    /// <summary>
    /// 消息通道：发送信息、分片发送数据块、请求/回复。
    /// </summary>
    internal class MessageChannel : ChannelBase
    {
        /// <summary>
        /// Holds blobs keyed by message ID. AddQuestionID writes them and WaitParticularBlob polls
        /// for them; nothing in this class removes an entry, so a key stays present after its blob
        /// is read.
        /// </summary>
        ObjectManager<int, byte[]> connectedIDs = new ObjectManager<int, byte[]>();//全部的id集合

        /// <summary>
        /// 是否已初始化
        /// </summary>
        private bool canTestMessage = false;

        private string selfID;

        CustomizeMessageTypeRoom customMsgTR;//自定义信息类型

        Transport5.ContractDispatcher contractDispatcher;

        Channels2.ChannelSender channelSender;

        /// <summary>
        /// Counter shared by every SendFragments call. Interlocked.Increment gives all fragments of
        /// one call the same ID and gives concurrent calls different IDs.
        /// </summary>
        private int fragmentMessageID;

        /// <summary>
        /// 记录查询返回的数据块
        /// </summary>
        /// <param name="id"></param>
        /// <param name="quest"></param>
        internal void AddQuestionID(int id, byte[] quest)
        {
            // The id is expected to be the message ID that SendFragments returned for a query,
            // because that is the key WaitParticularBlob waits on.
            this.connectedIDs.Add(id, quest);
        }

        /// <summary>
        /// 获取是否已初始化
        /// </summary>
        public bool IsReady
        {
            get { return this.canTestMessage; }
        }

        /// <summary>
        /// 设置当前用户ID，并标记为已初始化
        /// </summary>
        /// <param name="selfID"></param>
        public void Initialize(string selfID)
        {
            // selfID becomes the sender ID on every message created afterwards.
            this.selfID = selfID;
            this.canTestMessage = true;
        }

        public CustomizeMessageTypeRoom MessageTypeRoom
        {
            get { return this.customMsgTR; }
            set { this.customMsgTR = value; }
        }

        public Transport5.ContractDispatcher Dispatcher
        {
            set { this.contractDispatcher = value; }
        }

        public Channels2.ChannelSender Sender
        {
            set { this.channelSender = value; }
        }

        /// <summary>
        /// 发送信息
        /// </summary>
        public bool Send(string srvID, int msgID, byte[] msg, bool post, ActionTypeOnChannelIsBusy actionType)
        {
            // Defaults the routing mode to Auto.
            return this.Send(srvID, msgID, msg, post, actionType, BusyAction.Auto);
        }

        /// <summary>
        /// 发送信息，按指定模式选择通道
        /// </summary>
        public bool Send(string srvID, int msgID, byte[] msg, bool post, ActionTypeOnChannelIsBusy actionType, BusyAction mode)
        {
            // A null target is replaced with the embedded string that the check below compares
            // against, so a null srvID always goes through SendByServer.
            if (srvID == null)
            {
                srvID = Resources.ResourceDecoder.ReadEmbeddedString(10772);
            }

            // post selects between two message-type codes and is also passed on to the sender
            // unchanged.
            int messageType = post ? this.customMsgTR.InformationByPost : this.customMsgTR.InformationBySend;
            ChannelRequests.Message message = this.contractDispatcher.CreateMessage<BinaryInformationContract>(this.selfID, messageType, new BinaryInformationContract(msgID, msg), srvID);
            // Routing order: the server ID or TransferByServer goes to the server; Auto lets
            // channelSender.Send choose; any other mode, such as P2POnly, uses P2P at High
            // priority. For example, Send("u1", 5, data, false, Continue, BusyAction.P2POnly) ends
            // in SendByP2PChannel.
            if (srvID == Resources.ResourceDecoder.ReadEmbeddedString(10772) || mode == BusyAction.TransferByServer)
            {
                return this.channelSender.SendByServer(message, post, actionType);
            }

            if (mode == BusyAction.Auto)
            {
                return this.channelSender.Send(message, post, actionType);
            }

            return this.channelSender.SendByP2PChannel(message, Peers.ChannelPriority.High, post, srvID, actionType);
        }

        /// <summary>
        /// 通过P2P通道发送信息
        /// </summary>
        public bool SendByP2PChannel(string srvID, int msgID, byte[] msg, Peers.ChannelPriority priority, bool post, ActionTypeOnChannelIsBusy actionType)
        {
            // Skips the route selection in Send and always uses the P2P path with the caller's
            // priority.
            int messageType = post ? this.customMsgTR.InformationByPost : this.customMsgTR.InformationBySend;
            ChannelRequests.Message message = this.contractDispatcher.CreateMessage<BinaryInformationContract>(this.selfID, messageType, new BinaryInformationContract(msgID, msg), srvID);
            return this.channelSender.SendByP2PChannel(message, priority, post, srvID, actionType);
        }

        public void SendOneway(string srvID, int msgID, byte[] msg)
        {
            // Always uses the InformationBySend type and returns nothing, so the caller gets no
            // success result.
            ChannelRequests.Message message = this.contractDispatcher.CreateMessage<BinaryInformationContract>(this.selfID, this.customMsgTR.InformationBySend, new BinaryInformationContract(msgID, msg), srvID);
            this.channelSender.SendOneway(message, null);
        }

        /// <summary>
        /// 发送信息并阻塞等待对方确认
        /// </summary>
        public void SendCertainly(string srvID, int msgID, byte[] msg)
        {
            if (srvID == null)
            {
                srvID = Resources.ResourceDecoder.ReadEmbeddedString(10772);
            }

            // Uses the NeedAck type and blocks inside channelSender.Query until a message of the
            // Ack type returns; the reply content is discarded.
            ChannelRequests.Message message = this.contractDispatcher.CreateMessage<BinaryInformationContract>(this.selfID, this.customMsgTR.InformationNeedAck, new BinaryInformationContract(msgID, msg), srvID);
            this.channelSender.Query(message, this.customMsgTR.Ack);
        }

        /// <summary>
        /// 发送信息，收到确认后回调
        /// </summary>
        public void SendCertainly(string srvID, int msgID, byte[] msg, ResultHandler callback, object state)
        {
            if (srvID == null)
            {
                srvID = Resources.ResourceDecoder.ReadEmbeddedString(10772);
            }

            ChannelRequests.Message message = this.contractDispatcher.CreateMessage<BinaryInformationContract>(this.selfID, this.customMsgTR.InformationNeedAck, new BinaryInformationContract(msgID, msg), srvID);
            // Packs the caller's callback and state into one object so OnAckReceived can recover
            // both from the single state argument.
            this.channelSender.Query(message, this.customMsgTR.Ack, new Callbacks.CompletionHandler(this.OnAckReceived), new CallbackState<ResultHandler>(callback, state));
        }

        /// <summary>
        /// Reports success as ex == null, ignores the response body, and silently skips a null
        /// callback.
        /// </summary>
        private void OnAckReceived(Exception ex, ChannelRequests.Message response, object obj)
        {
            CallbackState<ResultHandler> stateOjb = (CallbackState<ResultHandler>)obj;
            if (stateOjb.GetCallback() != null)
            {
                stateOjb.GetCallback()(ex == null, stateOjb.GetState());
            }
        }

        /// <summary>
        /// 分片发送数据块
        /// </summary>
        public void SendBlob(string srvID, int msgID, byte[] msg, int fragmentSize)
        {
            // Defaults the routing mode to Auto.
            this.SendBlob(srvID, msgID, msg, fragmentSize, BusyAction.Auto);
        }

        /// <summary>
        /// 分片发送数据块，按指定模式选择通道
        /// </summary>
        public void SendBlob(string srvID, int msgID, byte[] msg, int fragmentSize, BusyAction mode)
        {
            this.SendFragments(srvID, msgID, msg, fragmentSize, mode, this.customMsgTR.BlobInformation);
        }

        /// <summary>
        /// 将数据块按fragmentSize分片，每片作为独立的消息发送，返回最后一个消息的ID
        /// </summary>
        private int SendFragments(string srvID, int msgID, byte[] msg, int fragmentSize, BusyAction mode, int messageType)
        {
            // Rejects zero or negative sizes before the division and modulo below.
            if (fragmentSize <= 0)
            {
                throw new ArgumentException(Resources.ResourceDecoder.ReadEmbeddedString(14646));
            }

            if (srvID == null)
            {
                srvID = Resources.ResourceDecoder.ReadEmbeddedString(10772);
            }

            // Taken once per call, even for an empty blob, so every call consumes a new
            // fragment-group ID.
            int fragMsgID = Interlocked.Increment(ref this.fragmentMessageID);

            // A null or empty blob becomes a single final fragment with index 0 and no data. It
            // always goes through SendByServer whatever the mode, and its message ID is returned.
            if (msg == null || msg.Length == 0)
            {
                BlobFragmentContract endMsg = new BlobFragmentContract(fragMsgID, msgID, 0, null, true);
                ChannelRequests.Message endMesg = this.contractDispatcher.CreateMessage<BlobFragmentContract>(this.selfID, messageType, endMsg, srvID);
                if (!this.channelSender.SendByServer(endMesg, false, ActionTypeOnChannelIsBusy.Continue))
                {
                    throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(16740));
                }

                return endMesg.Header.MessageID;
            }

            // Ceiling division: 2500 bytes with fragmentSize 1200 gives 2 full fragments plus a
            // remainder of 100, so 3 fragments.
            int fragmentCount = msg.Length / fragmentSize;
            if (msg.Length % fragmentSize > 0)
            {
                fragmentCount++;
            }

            int lastMessageID = 0;
            for (int i = 0; i < fragmentCount; i++)
            {
                // Checked before each fragment unless the mode is P2POnly, so a server disconnect
                // partway through throws after earlier fragments have already gone out.
                if (!this.channelSender.Connected.Value && mode != BusyAction.P2POnly)
                {
                    throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(16806));
                }

                byte[] buf;
                // Only the final fragment is shorter: in the 2500-byte example it gets 2500 -
                // 2*1200 = 100 bytes.
                if (i < fragmentCount - 1)
                {
                    buf = new byte[fragmentSize];
                }
                else
                {
                    buf = new byte[msg.Length - (i * fragmentSize)];
                }
                System.Buffer.BlockCopy(msg, i * fragmentSize, buf, 0, buf.Length);
                // Carries the group ID, the caller's msgID, the fragment index and the data. The
                // last flag is true only for index fragmentCount - 1, which lets the receiver know
                // the sequence is complete.
                BlobFragmentContract fragShell = new BlobFragmentContract(fragMsgID, msgID, i, buf, i == fragmentCount - 1);
                ChannelRequests.Message message = this.contractDispatcher.CreateMessage<BlobFragmentContract>(this.selfID, messageType, fragShell, srvID);
                // Overwritten on each pass, so the method returns the message ID of the final
                // fragment.
                lastMessageID = message.Header.MessageID;

                bool success;
                // Same routing rules as Send, but every fragment uses post false and Continue when
                // the channel is busy.
                if (srvID == Resources.ResourceDecoder.ReadEmbeddedString(10772) || mode == BusyAction.TransferByServer)
                {
                    success = this.channelSender.SendByServer(message, false, ActionTypeOnChannelIsBusy.Continue);
                }
                else if (mode == BusyAction.Auto)
                {
                    success = this.channelSender.Send(message, false, ActionTypeOnChannelIsBusy.Continue);
                }
                else
                {
                    success = this.channelSender.SendByP2PChannel(message, Peers.ChannelPriority.High, false, srvID, ActionTypeOnChannelIsBusy.Continue);
                }

                // Any failed fragment aborts the whole blob with an exception; fragments already
                // sent are not recalled.
                if (!success)
                {
                    throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(16740));
                }
            }

            return lastMessageID;
        }

        /// <summary>
        /// 发送查询，一直等待对应的数据块到达，超时抛出异常
        /// </summary>
        public byte[] WaitParticularBlob(int msgID, byte[] query)
        {
            // The query goes to the server route in 1200-byte fragments of type BlobQuery. The
            // returned ID of the last fragment is the key whose reply must arrive through
            // AddQuestionID.
            int queryID = this.SendFragments(null, msgID, query, 1200, BusyAction.TransferByServer, this.customMsgTR.BlobQuery);

            DateTime begin = DateTime.Now;
            // Polls every 5 ms and measures elapsed wall-clock time against the sender's
            // configured TimeoutSec.
            while (!this.connectedIDs.Contains(queryID))
            {
                Thread.Sleep(5);
                TimeSpan ts = DateTime.Now - begin;
                if (ts.TotalSeconds >= this.channelSender.GetConfiguration().TimeoutSec)
                {
                    throw new TimeoutException(Resources.ResourceDecoder.ReadEmbeddedString(16892));
                }
            }

            // Read after Contains succeeds; the entry stays in the manager.
            byte[] buf = this.connectedIDs.Get(queryID);
            return buf;
        }

        /// <summary>
        /// 阻塞调用的接口
        /// </summary>
        public byte[] Query(string srvID, int msgID, byte[] query)
        {
            if (srvID == null)
            {
                srvID = Resources.ResourceDecoder.ReadEmbeddedString(10772);
            }

            ChannelRequests.Message request = this.contractDispatcher.CreateMessage<BinaryInformationContract>(this.selfID, this.customMsgTR.Request, new BinaryInformationContract(msgID, query), srvID);
            // Blocks until a message of the Response type answers the Request.
            ChannelRequests.Message response = this.channelSender.Query(request, this.customMsgTR.Response);
            BinaryInformationContract c = this.contractDispatcher.ParseContract<BinaryInformationContract>(response);

            // A reply that does not parse as BinaryInformationContract becomes a ChannelException
            // whose message is formatted with srvID and msgID.
            if (c == null)
            {
                string error = string.Format(Resources.ResourceDecoder.ReadEmbeddedString(16484), srvID, msgID);
                throw new ChannelException(error);
            }

            return c.Content;
        }

        /// <summary>
        /// 异步调用的接口
        /// </summary>
        public void Query(string srvID, int msgID, byte[] query, CallbackHandler callback, object state)
        {
            if (srvID == null)
            {
                srvID = Resources.ResourceDecoder.ReadEmbeddedString(10772);
            }

            ChannelRequests.Message request = this.contractDispatcher.CreateMessage<BinaryInformationContract>(this.selfID, this.customMsgTR.Request, new BinaryInformationContract(msgID, query), srvID);
            // Non-blocking form of Query; the caller's callback and state travel in a
            // CallbackState to OnResponseReceived.
            this.channelSender.Query(request, this.customMsgTR.Response, new Callbacks.CompletionHandler(this.OnResponseReceived), new CallbackState<CallbackHandler>(callback, state));
        }

        /// <summary>
        /// Passes transport errors through as they are, turns an unparseable reply into a
        /// ChannelException, and leaves result null whenever ex is set.
        /// </summary>
        private void OnResponseReceived(Exception ex, ChannelRequests.Message response, object obj)
        {
            CallbackState<CallbackHandler> stateOjb = (CallbackState<CallbackHandler>)obj;
            byte[] result = null;
            if (ex == null)
            {
                BinaryInformationContract c = this.contractDispatcher.ParseContract<BinaryInformationContract>(response);
                if (c == null)
                {
                    ex = new ChannelException(Resources.ResourceDecoder.ReadEmbeddedString(16616));
                }
                else
                {
                    result = c.Content;
                }
            }

            if (stateOjb.GetCallback() != null)
            {
                stateOjb.GetCallback()(ex, result, stateOjb.GetState());
            }
        }

        /// <summary>
        /// 将数据块与标签一起序列化后分片发送
        /// </summary>
        internal void SendBlobWithTag(string srvID, int msgID, byte[] blob, string tag, int fragmentSize)
        {
            if (srvID == null)
            {
                srvID = Resources.ResourceDecoder.ReadEmbeddedString(10772);
            }

            // Blob and tag are serialized together with the default serializer. The resulting
            // bytes go out as BlobByRapidEngine fragments on the Auto route.
            BlobAndTagContract contract = new BlobAndTagContract(blob, tag);
            byte[] data = Infrastructure.ObjectSerializer.DefaultSerializer().Serialize<BlobAndTagContract>(contract);
            this.SendFragments(srvID, msgID, data, fragmentSize, BusyAction.Auto, this.customMsgTR.BlobByRapidEngine);
        }

        public void Send(int msgID, byte[] msg)
        {
            // A null target sends through the server route with post false and Continue.
            this.Send((string)null, msgID, msg);
        }

        public void Send(string srvID, int msgID, byte[] msg)
        {
            // Uses post false and Continue when busy, with Auto routing.
            this.Send(srvID, msgID, msg, false, ActionTypeOnChannelIsBusy.Continue);
        }

        public byte[] Query(int msgID, byte[] query)
        {
            // A null target makes the blocking query go to the server ID.
            return this.Query((string)null, msgID, query);
        }
    }
}
