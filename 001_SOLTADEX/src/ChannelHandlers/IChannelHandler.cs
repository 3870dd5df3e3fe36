using System;
using System.Net;
using System.Runtime.CompilerServices;
using SOLTADEX.Communication.Basic;
using PeerSessions2;
using ResponseModels;

namespace ChannelHandlers
{
    /// <summary>
    /// Disposable, so whoever creates a handler must dispose it.
    /// </summary>
    internal interface IChannelHandler : IChannelConnection, IDisposable
    {
        [SpecialName]
        string GetRemoteName();

        [SpecialName]
        void SetRemoteName(string p0);

        bool IsReachable(IPEndPoint p0);

        bool SendToEndpoint(IPEndPoint p0, Message p1, ActionTypeOnChannelIsBusy p2);

        bool SendToEndpointWithBusyAction(IPEndPoint p0, Message p1, ActionTypeOnChannelIsBusy p2);

        /// <summary>
        /// The extra string, int and bool arguments are positional; keep their order when
        /// forwarding.
        /// </summary>
        bool SendToEndpointWithOptions(IPEndPoint p0, Message p1, string p2, int p3, bool p4);

        int GetPeerStatus(IPEndPoint p0, string p1);
    }
}
