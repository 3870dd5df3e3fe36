/*
 * Sends messages over UDP to one proxy endpoint held in proxyInformation, which SetEndPoint
 * replaces and GetEndPoint returns. CreateTransport resolves that endpoint to an IP address, using
 * a DNS lookup for a host name, and chooses the local binding from localPort and the local IP
 * address. IsConnected asks the socket client whether it is bound to the proxy endpoint, and
 * TrySend combines that check with the busy action.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SOLTADEX.Communication.Basic;
using ChannelRequests;
using App.Networking;
using NetworkTools;
using dILNmTR1tZpwCcsrZkW;
using t7Z6MRQ7XORabZs7Ag9;
using lcSAgZRrZnCAjnoCPVJ;
using a9UwwLhOEmScHgxR7pH;
using TMI8IFRDZ5wjpBP7KiH;

namespace Networking4
{
    internal class IpChannel : IMessageSender, IProxySetting, IProxyIdentifiable, IChannelConnection, IDisposable, IChannelEvents
    {
        private AgileIPE proxyInformation;

        public AgileIPE GetEndPoint()
        {
            return this.proxyInformation;
        }

        public void SetEndPoint(AgileIPE a)
        {
            this.proxyInformation = a;
        }

        public bool IsConnected()
        {
            if (null == this.SocketClient)
            {
                return false;
            }

            return this.SocketClient.IsBound(
                this.proxyInformation.IPEndPoint);
        }

        protected override UdpTransport2 CreateTransport()
        {
            // An address that does not match the helper's pattern is treated as a host name, and
            // the first DNS result replaces the endpoint while keeping its port. If DNS returns no
            // addresses the name stays, and IPAddress.Parse below throws FormatException.
            if (!NetworkHelper.IsMatchingPattern(this.proxyInformation.IPAddress))
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(this.proxyInformation.IPAddress);
                if (hostEntry.AddressList.Length != 0)
                {
                    this.proxyInformation = new AgileIPE(hostEntry.AddressList[0].ToString(), proxyInformation.Port);
                }
            }

            IPAddress address = IPAddress.Parse(this.proxyInformation.IPAddress);

            // No port and no local address binds by address family only. No port with a local
            // address binds that address to port 0, so the system picks the port. A port with no
            // local address first adopts the first local address of the remote family, and an
            // empty list makes the indexer throw.
            if (this.localPort <= 0 && null == this.GetLocalIPAddress())
            {
                return new UdpTransport2(address.AddressFamily);
            }

            if (this.localPort <= 0)
            {
                return new UdpTransport2(this.GetLocalIPAddress(), 0);
            }

            if (null == this.GetLocalIPAddress())
            {
                List<string> localAddresses = NetworkHelper.GetLocalIPAddressesByFamily(address.AddressFamily);
                this.SetLocalIPAddress(localAddresses[0]);
            }

            return new UdpTransport2(this.GetLocalIPAddress(), this.localPort);
        }

        public bool TrySend(Message entity, 
            bool needWaitOnBusy, ActionTypeOnChannelIsBusy action)
        {
            // Returns false without sending only when the channel is not connected and the busy action
            // is Discard.
            if (!this.IsConnected() && action == ActionTypeOnChannelIsBusy.Discard)
            {
                return false;
            }

            if (needWaitOnBusy)
            {
                this.SendMessageAndWait(entity, 
                    this.proxyInformation.IPEndPoint);
            }
            else
            {
                this.SendMessage(entity, 
                    this.proxyInformation.IPEndPoint);
            }

            return true;
        }

        public int GetRetryCount()
        {
            return 0;
        }
    }
}
