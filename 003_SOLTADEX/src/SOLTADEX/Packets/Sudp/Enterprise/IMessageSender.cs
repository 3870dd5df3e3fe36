using System.Net;
using ChannelRequests;
using SOLTADEX.Communication.Basic;

namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// Posts messages to users without waiting for an answer.
    /// </summary>
    internal interface IMessageSender
    {
        /// <summary>
        /// Posts the message to its header's DestUserID.
        /// </summary>
        void PostMessage(Message message, ActionTypeOnChannelIsBusy action);

        /// <summary>
        /// Posts the message to the user at the given endpoint.
        /// </summary>
        void PostMessage(Message message, IPEndPoint ipe, ActionTypeOnChannelIsBusy action);
    }
}
