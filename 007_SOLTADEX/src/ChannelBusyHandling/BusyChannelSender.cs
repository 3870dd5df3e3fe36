using System;
using System.Net;
using SOLTADEX.Communication.Basic;

namespace ChannelBusyHandling
{
    internal class BusyChannelSender : UdpChannelBase, IMessageSender,
        IEndPointStatus, ResetRequest,
        IDisposable, IBusyChannelSender
    {
        /// <summary>
        /// 一个用于表示当前的连接端，是否是可用的状态，当该属性为True的时候，可以调用该连接端的方法操作，当连接端掉线或是未连接时，该属性为FALSE。
        /// </summary>
        public bool IsEndPointAvailable(IPEndPoint endPoint)
        {
            // Returns false when no inner sender is present, so under the Discard rule both send
            // paths then drop the message.
            if (GetInnerSender() == null)
            {
                return false;
            }

            // GetInnerSender is called a second time here, so the null check above only holds if
            // it returns the same object both times.
            return GetInnerSender().IsEndPointAvailable(endPoint);
        }

        protected override UdpSocket CreateSession()
        {
            // Binds to the local endpoint when one is set; otherwise the socket takes no explicit
            // local endpoint.
            return GetLocalEndPoint() == null
                ? new UdpSocket(socketOptions)
                : new UdpSocket(GetLocalEndPoint(), socketOptions);
        }

        public bool TrySend(IPEndPoint endPoint, Message message, ActionTypeOnChannelIsBusy busyAction)
        {
            // The message is dropped only when the endpoint is unavailable and the rule is Discard;
            // an available endpoint is always sent to.
            if (!IsEndPointAvailable(endPoint) && busyAction == ActionTypeOnChannelIsBusy.Discard)
            {
                return false;
            }

            SendMessage(message, endPoint);
            return true;
        }

        public bool SendOrQueue(IPEndPoint endPoint, Message message, ActionTypeOnChannelIsBusy busyAction)
        {
            if (!IsEndPointAvailable(endPoint) && busyAction == ActionTypeOnChannelIsBusy.Discard)
            {
                return false;
            }

            // Same rule as TrySend, but the message is queued instead of sent at once.
            QueueMessage(message, endPoint);
            return true;
        }

        public int GetStatus(IPEndPoint endPoint, String text)
        {
            return 0;
        }


        public bool SendOrQueue(IPEndPoint endPoint, Message message, String text, int number, bool flag)
        {
            // The text, number and flag arguments are ignored; this overload always uses the
            // Discard rule.
            return SendOrQueue(endPoint, message, ActionTypeOnChannelIsBusy.Discard);
        }
    }
}
