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

        /// <summary>
        /// Sends information from the server to the user.
        /// </summary>
        void Send(string userID, int informationType, byte[] data, bool post, ActionTypeOnChannelIsBusy action);

        /// <summary>
        /// Sends information to the user on behalf of sourceUserID, whom the user sees as its
        /// sender; false when it could not be sent.
        /// </summary>
        bool SendInformation(string userID, int informationType, byte[] data, string tag, string sourceUserID, int unCompletedCount, bool discardable);
    }
}
