/*
 * Wraps a TransportChannel and a ResponseStore, both given through setters, and forwards every
 * send to the transport channel with fixed flag combinations. The synchronous request and respond
 * methods send first and then block on the response store, keyed by the message's MessageID. The
 * callback variants do the reverse: they register a callback under that MessageID and then send.
 * SetInnerChannel must be called before any member is used, since each one dereferences
 * innerChannel. SetResponseStore must come before the await and callback methods.
 */
using Peers;
using Callbacks;

namespace ChannelAdapters
{
    /// <summary>
    /// 将发送操作转交给内部通道的代理通道。
    /// </summary>
    internal sealed class ProxyChannel : Channels2.ChannelSender
    {
        #region #CrT属性

        #region ResponseStore
        /// <summary>
        /// Holds replies matched by MessageID. Only the await and callback methods use it; the
        /// plain send methods never touch it.
        /// </summary>
        Responses.ResponseStore responseStore;
        /// <summary>
        /// 应答消息的存放处。
        /// </summary>
        public void SetResponseStore(Responses.ResponseStore value)
        {
            responseStore = value;
        }

        public Responses.ResponseStore GetResponseStore()
        {
            return responseStore;
        }
        #endregion //ResponseStore

        #region InnerChannel
        /// <summary>
        /// Every operation delegates to this channel. It stays null until SetInnerChannel is
        /// called, so any member used before that throws NullReferenceException.
        /// </summary>
        Transport4.TransportChannel innerChannel;
        /// <summary>
        /// 内部通道。
        /// </summary>
        public void SetInnerChannel(Transport4.TransportChannel value)
        {
            innerChannel = value;
        }

        public Transport4.TransportChannel GetInnerChannel()
        {
            return innerChannel;
        }
        #endregion //InnerChannel

        #region Connected
        /// <summary>
        /// 内部通道的连接状态。
        /// </summary>
        public bool? Connected
        {
            // Read from the inner channel on each access rather than cached, and the nullable
            // value is passed through unchanged.
            get { return this.innerChannel.Connected; }
        }

        #endregion //Connected

        #endregion //CrT属性

        #region #CrT构造函数
        /// <summary>
        /// 代理通道。
        /// </summary>
        public ProxyChannel()
        {
        }
        #endregion //CrT构造函数

        #region #CrT方法
        #region IsP2PChannelExist
        /// <summary>
        /// 是否存在该名称的P2P通道。
        /// </summary>
        /// <param name="p2pName">P2P名称。</param>
        /// <returns></returns>
        public bool IsP2PChannelExist(string p2pName)
        {
            return this.innerChannel.IsP2PChannelExist(p2pName);
        }

        #endregion IsP2PChannelExist

        #region Send
        /// <summary>
        /// 通过内部通道发送消息.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isQuene"></param>
        /// <param name="actionOnBusy"></param>
        /// <returns></returns>
        public bool Send(ChannelRequests.Message message, bool isQuene, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy actionOnBusy)
        {
            // The second argument, false, is the only difference from SendPriority, which passes
            // true. isQuene and actionOnBusy pass through unchanged.
            return this.innerChannel.SendMessage(message, false, isQuene, actionOnBusy);
        }

        #endregion Send

        #region SendPriority
        /// <summary>
        /// 通过内部通道发送消息（标志位为 true）。
        /// </summary>
        /// <param name="message">消息。</param>
        /// <param name="isQuene">是否排队发送。</param>
        /// <param name="actionOnBusy">如果当前TCP通道正忙，则进行的操作。</param>
        /// <returns>是否发送成功。</returns>
        public bool SendPriority(ChannelRequests.Message message, bool isQuene, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy actionOnBusy)
        {
            return this.innerChannel.SendMessage(message, true, isQuene, actionOnBusy);
        }
        #endregion //SendPriority

        #region SendToPeer
        /// <summary>
        /// 通过内部通道向指定的P2P目标发送消息。
        /// </summary>
        /// <param name="message">消息。</param>
        /// <param name="priority">通道优先级。</param>
        /// <param name="isQuene">是否排队发送。</param>
        /// <param name="p2pName">P2P名称。</param>
        /// <param name="actionOnBusy">如果当前TCP通道正忙，则进行的操作。</param>
        /// <returns>是否发送成功。</returns>
        public bool SendToPeer(ChannelRequests.Message message, ChannelPriority priority, bool isQuene, string p2pName, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy actionOnBusy)
        {
            // Unlike Send and SendPriority, this calls the transport's SendToPeer and passes the
            // caller's priority instead of a fixed flag.
            return this.innerChannel.SendToPeer(message, priority, isQuene, p2pName, actionOnBusy);
        }
        #endregion //SendToPeer

        #region RequestSync
        /// <summary>
        /// 发送请求消息，并等待应答。
        /// 可以实现实时消息发送。
        /// </summary>
        /// <param name="message">消息。</param>
        /// <param name="timeOutMiliS">超时毫秒数。</param>
        /// <returns>如果超时，则返回 null。</returns>
        public ChannelRequests.Message SendAndAwaitResponse(ChannelRequests.Message message, int? timeOutMiliS)
        {
            // Always sent with isQuene false and Continue on busy. The bool result of SendMessage
            // is discarded, so a failed send shows up to the caller only as a null return after
            // the wait.
            this.innerChannel.SendMessage(message, false, false, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);

            // A null timeout means the message is still sent, but no reply is awaited and null
            // comes back at once.
            if (!timeOutMiliS.HasValue)
            {
                return null;
            }

            // Waits up to timeOutMiliS for a reply stored under this request's MessageID.
            return responseStore.PickupResponse(timeOutMiliS.Value, message.Header.MessageID);
        }
        #endregion //RequestSync

        #region RespondSync
        /// <summary>
        /// 同步响应请求消息。
        /// </summary>
        /// <param name="message">消息。</param>
        /// <param name="timeOutMiliS">超时毫秒数。</param>
        /// <returns>如果超时，则返回 null。</returns>
        public ChannelRequests.Message RespondAndAwaitResponse(ChannelRequests.Message message, int? timeOutMiliS)
        {
            // Differs from SendAndAwaitResponse only in its flags: the second argument is true,
            // and isQuene is true instead of false.
            this.innerChannel.SendMessage(message, true, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);

            if (!timeOutMiliS.HasValue)
            {
                return null;
            }

            return responseStore.PickupResponse(timeOutMiliS.Value, message.Header.MessageID);
        }
        #endregion //RespondSync

        #region RequestAsync
        /// <summary>
        /// 异步发送请求消息。
        /// </summary>
        /// <param name="message">消息。</param>
        /// <param name="timeOutMiliS">超时毫秒数。</param>
        public void SendWithCallback(ChannelRequests.Message message, int timeOutMiliS, CompletionHandler callback, object userState)
        {
            // Registered before sending, so a reply that arrives as soon as the message goes out
            // can already be matched to this callback by MessageID.
            this.responseStore.RegisterCallback(timeOutMiliS, message.Header.MessageID, callback, userState);
            this.innerChannel.SendMessage(message, false, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
        }

        #endregion //RequestAsync

        #region RespondAsync
        /// <summary>
        /// 异步响应请求消息。
        /// </summary>
        /// <param name="message">消息。</param>
        /// <param name="timeOutMiliS">超时毫秒数。</param>
        public void RespondWithCallback(ChannelRequests.Message message, int timeOutMiliS, CompletionHandler callback, object userState)
        {
            this.responseStore.RegisterCallback(timeOutMiliS, message.Header.MessageID, callback, userState);
            // Same order as SendWithCallback (register, then send), but the second argument is
            // true instead of false.
            this.innerChannel.SendMessage(message, true, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
        }
        #endregion //RespondAsync

        #endregion //CrT方法
    }
}
