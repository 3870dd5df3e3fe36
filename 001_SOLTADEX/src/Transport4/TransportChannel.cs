using MessageRouting;
using Messaging;
using Networking.ChannelSessions;
using SOLTADEX.Communication.Basic;
using Peers;
using ResponseModels;
using System.Runtime.CompilerServices;

namespace Transport4
{
    /// <summary>
    /// ChannelSender reads and replaces this through GetChannelState and SetChannelState.
    /// </summary>
    internal interface TransportChannel
    {
        [SpecialName]
        void SetSessionOptions(IMessageFilter p0);

        [SpecialName]
        IChannelSession GetTransport();

        [SpecialName]
        void SetTransport(IChannelSession p0);

        [SpecialName]
        void SetSessionHandler(IPeerChannel p0);

        /// <summary>
        /// Nullable like ChannelSender.Connected; null is a state callers must handle.
        /// </summary>
        bool? Connected { get; }

        bool IsP2PChannelExist(string p0);

        /// <summary>
        /// Takes two bools where ChannelSender.Send takes one; check argument order when
        /// forwarding.
        /// </summary>
        bool SendMessage(Message p0, bool p1, bool p2, ActionTypeOnChannelIsBusy p3);

        bool SendWithContext(Message p0, ChannelPriority p1, bool p2, string p3, ActionTypeOnChannelIsBusy p4);
    }
}
