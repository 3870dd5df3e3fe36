namespace Messaging
{
    using SOLTADEX.Communication.Basic;
    using System;

    internal interface IPeerChannel : IDisposable
    {
        /// <summary>
        /// The busy action decides what happens when the channel is occupied.
        /// </summary>
        bool SendMessage(string targetUserId, ResponseModels.Message message, bool synchronous, ActionTypeOnChannelIsBusy action);

        bool IsP2PChannelExist(string userId);
    }
}
