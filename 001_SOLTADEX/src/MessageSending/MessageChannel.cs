namespace MessageSending
{
    using SOLTADEX.Communication.Basic;
    using System.Collections.Generic;
    using System.Net;

    internal interface MessageChannel
    {
        bool IsEnabled { get; set; }

        ResponseModels.Message ProcessMessage(ResponseModels.Message message);

        /// <summary>
        /// These overloads differ only by target: none, one user id, several user ids, or an
        /// endpoint.
        /// </summary>
        bool SendMessage(bool synchronous, ResponseModels.Message message, ActionTypeOnChannelIsBusy action);

        bool SendMessage(bool synchronous, ResponseModels.Message message, string targetUserId, ActionTypeOnChannelIsBusy action);

        /// <summary>
        /// The multi-target overload returns nothing, so success is not reported for each
        /// recipient.
        /// </summary>
        void SendMessage(bool synchronous, ResponseModels.Message message, IEnumerable<string> targetUserIds, ActionTypeOnChannelIsBusy action);

        bool SendMessage(bool synchronous, ResponseModels.Message message, IPEndPoint target, ActionTypeOnChannelIsBusy action);

        bool SendFile(ResponseModels.Message message, string sourceId, string targetId, int code, bool enabled);
    }
}
