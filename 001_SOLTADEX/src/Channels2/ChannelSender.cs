using SOLTADEX.Communication.Basic;
using Peers;
using ResponseCaching;
using ResponseDelegates;
using ResponseModels;
using System.Runtime.CompilerServices;
using Transport4;

namespace Channels2
{
    internal interface ChannelSender
    {
        /// <summary>
        /// Nullable, so callers must handle null as a third state besides true and false.
        /// </summary>
        bool? Connected { get; }

        bool IsP2PChannelExist(string p0);

        /// <summary>
        /// Send and SendWithBusyAction have identical signatures, so the compiler cannot catch one
        /// being called for the other.
        /// </summary>
        bool Send(Message p0, bool p1, ActionTypeOnChannelIsBusy p2);

        bool SendWithBusyAction(Message p0, bool p1, ActionTypeOnChannelIsBusy p2);

        bool SendWithContext(Message p0, ChannelPriority p1, bool p2, string p3, ActionTypeOnChannelIsBusy p4);

        Message ResolveChannel(Message p0, int? p1);

        /// <summary>
        /// The void overload returns nothing, so any result must come back through the
        /// CompletionHandler with the state object.
        /// </summary>
        void ResolveChannel(Message p0, int p1, CompletionHandler p2, object p3);

        /// <summary>
        /// The timeout-style argument is nullable here but a plain int in the callback overload.
        /// </summary>
        Message QueryDirect(Message p0, int? p1);

        void QueryDirect(Message p0, int p1, CompletionHandler p2, object p3);

        [SpecialName]
        TransportChannel GetChannelState();

        [SpecialName]
        void SetChannelState(TransportChannel p0);

        [SpecialName]
        ResponseStore GetNotifier();

        [SpecialName]
        void SetNotifier(ResponseStore p0);
    }
}
