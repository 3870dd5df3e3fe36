/*
 * Routes each incoming message one of three ways. Types registered as response types go straight
 * to the ResponseStore. Other messages are handled inline when isActive is false, or otherwise
 * queued for a background AgileCycleEngine that drains one message per cycle. Handling picks the
 * first handler whose CanProcess accepts the type, and in queued mode any non-null reply is sent
 * through the channel set by SetChannel. Setters belong before Start2, since SetIsActive refuses a
 * mode change afterwards, and a suspended dispatcher stops 15 minutes after construction.
 */
using System;
using System.Collections.Generic;
using ESBasic.Collections;
using ESBasic.Loggers;
using ESBasic.Threading.Engines;
using SOLTADEX.Communication.Basic;
using ChannelRequests;
using Channels2;
using Handlers2;
using Responses;

namespace MessageRelay
{
    /// <summary>
    /// 队列化的消息泵.
    /// </summary>
    internal sealed class MessageDispatcher : IMessageHandler, IEngineActor, IDisposable
    {
        #region #CrT字段

        /// <summary>
        /// 线程主体.
        /// </summary>
        AgileCycleEngine cycle;
        /// <summary>
        /// Set by Start2 whether or not an engine was created. From then on, SetIsActive rejects
        /// any change of mode.
        /// </summary>
        bool isStarted = false;
        /// <summary>
        /// Filled by ProcessMessage and emptied by EngineAction. Both the enqueue and the dequeue
        /// lock msgLocker.
        /// </summary>
        Queue<Message> inboundMsgQueue = new Queue<Message>();
        object msgLocker = new object();
        private IList<IMessageHandler> mProcessors = new List<IMessageHandler>();
        private ResponseStore responseStore = null;
        private DispersiveKeyScope responseTypeScope = new DispersiveKeyScope();
        private IAgileLogger logger = new EmptyAgileLogger();
        private bool isActive = true;
        private ChannelSender channel;
        /// <summary>
        /// Expiry in ShouldStop is measured from this construction time, not from the moment
        /// isSuspended is set.
        /// </summary>
        private DateTime createTime = DateTime.Now;
        private bool isSuspended = false;
        /// <summary>
        /// Caches a reached expiry so that later checks skip the clock.
        /// </summary>
        private bool isExpired = false;

        #endregion //CrT字段

        #region #CrT构造函数

        public MessageDispatcher(IEnumerable<IMessageHandler> processors, ResponseStore store)
        {
            // Copies the handlers into a new list, so later changes to the caller's collection are
            // not seen. SetHandlers, by contrast, keeps the very list it is given.
            this.mProcessors = new List<IMessageHandler>(processors);
            this.responseStore = store;
        }

        #endregion //CrT构造函数

        #region #CrT属性

        #region #QMB Processors
        /// <summary>
        /// 消息处理器列表。
        /// </summary>
        public void SetHandlers(IList<IMessageHandler> processors)
        {
            this.mProcessors = processors;
        }

        #endregion //QMB Processors

        #region #QMB ResponseStore
        /// <summary>
        /// 应答消息的存放处。
        /// </summary>
        public void SetResponseStore(ResponseStore store)
        {
            this.responseStore = store;
        }

        #endregion //QMB ResponseStore

        #region #QMB MessageTypeScope
        /// <summary>
        /// 属于应答的消息类型的集合。
        /// </summary>
        public DispersiveKeyScope GetMessageTypeScope()
        {
            return this.responseTypeScope;
        }

        /// <summary>
        /// 设置属于应答的消息类型的集合。为 null 时使用空集合。
        /// </summary>
        public void SetMessageTypeScope(DispersiveKeyScope scope)
        {
            this.responseTypeScope = scope ?? new DispersiveKeyScope();
        }

        #endregion //QMB MessageTypeScope

        #region #QMB Logger
        /// <summary>
        /// 日志记录器。
        /// </summary>
        public void SetLogger(IAgileLogger value)
        {
            if (value != null)
            {
                // A null logger is ignored, leaving the previous one in place (an EmptyAgileLogger
                // by default).
                this.logger = value;
            }
        }

        #endregion //QMB Logger

        #region #QMB IsActive
        /// <summary>
        /// 是否以队列方式异步处理消息。默认为 true。
        /// </summary>
        public bool GetIsActive()
        {
            return this.isActive;
        }

        /// <summary>
        /// 设置是否以队列方式异步处理消息。启动后不能再修改。
        /// </summary>
        public void SetIsActive(bool value)
        {
            // Only a change is refused. After Start2 with isActive true, SetIsActive(true) passes,
            // while SetIsActive(false) throws.
            if (this.isStarted && value != this.isActive)
            {
                throw new Exception(Resources.ResourceDecoder.ReadEmbeddedString(25010));
            }

            this.isActive = value;
        }

        #endregion //QMB IsActive

        #region #QMB Channel
        /// <summary>
        /// 发送应答消息的通道。
        /// </summary>
        public void SetChannel(ChannelSender sender)
        {
            this.channel = sender;
        }

        #endregion //QMB Channel

        #region #QMB IsSuspended
        /// <summary>
        /// 为 true 时，自创建起 15 分钟后停止处理队列。
        /// </summary>
        public bool GetIsSuspended()
        {
            return this.isSuspended;
        }

        public void SetIsSuspended(bool value)
        {
            this.isSuspended = value;
        }

        #endregion //QMB IsSuspended

        #endregion //CrT属性

        #region #CrT方法

        #region #QMB ShouldStop
        private bool ShouldStop()
        {
            if (!this.isSuspended)
            {
                return false;
            }

            if (this.isExpired)
            {
                return true;
            }

            // Example: suspended at 14.9 minutes after construction, this returns false; at 15
            // minutes or later, isExpired latches true. If suspension is switched on at 20
            // minutes, the very next check stops the engine.
            var span = System.DateTime.Now - this.createTime;
            this.isExpired = span.TotalMinutes >= 15;
            return this.isExpired;
        }

        #endregion //QMB ShouldStop

        #region #QMB Start
        /// <summary>
        /// 线程启动。
        /// </summary>
        public void Start2()
        {
            // In inline mode no engine is created, so nothing drains the queue and Dispose has
            // nothing to stop.
            if (this.isActive)
            {
                cycle = new AgileCycleEngine(this);
                cycle.DetectSpanInSecs = 0;
                cycle.Start();
            }

            this.isStarted = true;
        }

        #endregion //QMB Start

        #region #QMB RegisterMessageType
        /// <summary>
        /// 登记属于应答的消息类型。
        /// </summary>
        public void RegisterMessageType(int messageType)
        {
            this.responseTypeScope.Add(messageType);
        }

        #endregion //QMB RegisterMessageType

        #region #QMB ProcessMessage
        /// <summary>
        /// 应答消息交给应答存放处；否则在异步方式下放入队列，在同步方式下立即处理。
        /// </summary>
        /// <param name="reqMessage">收到的消息。</param>
        /// <returns>同步处理时的应答消息，否则为 null。</returns>
        public Message ProcessMessage(Message reqMessage)
        {
            // Response types are diverted before the mode check, so they reach the store in both
            // modes and never reach a handler.
            if (this.responseTypeScope.Contains(reqMessage.Header.MessageType))
            {
                this.responseStore.PushResponse(reqMessage);
                return null;
            }

            if (!this.isActive)
            {
                // In inline mode the handler's reply is returned to the caller rather than sent
                // through the channel.
                return this.HandleMessage(reqMessage);
            }

            lock (this.msgLocker)
            {
                inboundMsgQueue.Enqueue(reqMessage);
            }

            // Queued mode always returns null here; any reply goes out later from EngineAction.
            return null;
        }

        #endregion //QMB ProcessMessage

        #region HandleMessage
        private Message HandleMessage(Message reqMessage)
        {
            try
            {
                // The first handler that accepts the type wins even if it returns null; later
                // handlers are not tried.
                foreach (IMessageHandler c in mProcessors)
                {
                    if (!c.CanProcess(reqMessage.Header.MessageType))
                    {
                        continue;
                    }

                    Message resMessage = c.ProcessMessage(reqMessage);
                    return resMessage;
                }

                logger.Log("process message", String.Format("No IMessageProcessor available for MessageType:{0}.", reqMessage.Header.MessageType), "Send back null message.", ErrorLevel.High);
                return null;
            }
            catch (Exception ee)
            {
                // Handler exceptions are logged and turned into a null reply, so one failing
                // message does not end the engine cycle.
                logger.Log(ee, String.Format("On ProcessMessage, message: {0}", reqMessage.ToString()), ErrorLevel.High);
                return null;
            }
        }
        #endregion //HandleMessage

        #region #QMB CanProcess
        /// <summary>
        /// 是否可以处理这类消息
        /// </summary>
        /// <param name="messageType"></param>
        /// <returns></returns>
        public bool CanProcess(int messageType)
        {
            // Accepts every type; filtering by type happens per handler inside HandleMessage.
            return true;
        }

        #endregion  //QMB CanProcess

        #region #QMB EngineAction
        /// <summary>
        /// 引擎需要周期性执行的动作.
        /// 当返回 false 时, 引擎停止.
        /// </summary>
        /// <returns></returns>
        public bool EngineAction()
        {
            if (this.ShouldStop())
            {
                return false;
            }

            // The count is read without the lock, and only the dequeue below is locked. An idle
            // cycle sleeps 2 ms and then keeps the engine running.
            if (this.inboundMsgQueue.Count == 0)
            {
                System.Threading.Thread.Sleep(2);
                return true;
            }

            Message msg;
            lock (msgLocker)
            {
                msg = this.inboundMsgQueue.Dequeue();
            }

            Message resMessage = this.HandleMessage(msg);
            if (null != resMessage)
            {
                // Replies are sent with isQuene true. In queued mode, SetChannel must have been
                // called before any handler returns a reply.
                this.channel.Send(resMessage, true, ActionTypeOnChannelIsBusy.Continue);
            }

            // Returning true keeps the engine cycling; only ShouldStop returns false to end it.
            return true;
        }
        #endregion //QMB EngineAction

        #region #QMB Dispose
        /// <summary>
        /// 停止引擎。
        /// </summary>
        public void Dispose()
        {
            if (this.cycle != null)
            {
                this.cycle.StopAsyn();
            }
        }
        #endregion //QMB Dispose

        #endregion //CrT方法
    }
}
