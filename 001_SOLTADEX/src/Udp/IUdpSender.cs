using ResponseModels;
using System;
using System.Net;

namespace Udp
{
    /// <summary>
    /// Includes IDisposable, so owners must dispose implementations.
    /// </summary>
    internal interface IUdpSender : Networking.ChannelSessions.IChannelSession, PeerSessions2.IChannelConnection, IDisposable, SessionHosting.IChannelEvents
    {
        void SendMessage(Message p0, IPEndPoint p1);

        void SendPacketAsync(Message p0, IPEndPoint p1);
    }
}
