/*
 * Sends messages over UDP to one server endpoint, and decides which local address and port to bind
 * to. The server endpoint must be set after construction and before binding, because BindUdpClient
 * reads it and resolves a host name through DNS. Messages committed through CommitMessageToServer
 * go to that endpoint and may be dropped while the channel reports busy.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Ab6j58F181xdymlAXl6;
using SOLTADEX.Communication.Basic;
using Communication.Udp;

namespace App.Networking
{
	/// <summary>
	/// 用服务器模式创建的客户端UDP频道对象
	/// </summary>
	internal class ServerMessageSender : UdpEngineBase, A6dooAFIOlof8FAxDrd.IMessageSender, AujIZoF0ld5n13sZjrn.IEndPointHolder,
		IDisposable, lY6PZKe8CvspGLktVe.IEngine, T1mYY0FPT0PhFsvSNag.IMessageCommitter
	{
        const int DefaultLimit = 100;

        public ServerMessageSender()
		{
            //the server IPEndpoint is set after constructed.
			this.autoDetectLocalIp = false;
		}

        /// <summary>
        /// 服务端的IP地址和监听端口。
        /// 客户端不需用监听端口（不用绑定端口），但UDP协议要求端口号一定要有。
        /// </summary>
        private AgileIPEndPoint serverIPEndPoint;
        public AgileIPEndPoint ServerIPEndPoint
        {
            get { return this.serverIPEndPoint; }
            set { this.serverIPEndPoint = value; }
        }

        public bool ChannelIsBusy
        {
            get
            {
                // With no client yet, for example before binding, the channel counts as not busy,
                // so commits are not discarded.
                if (this.EnhancedUdpClient == null)
                {

                    return false;
                }

                return this.EnhancedUdpClient.ChannelIsBusy(this.serverIPEndPoint.IPEndPoint);
            }
        }


        protected override BoundUdpClient BindUdpClient()
        {
            // Text that is not an IP address is treated as a host name.
            if (!y0ZBIYFxWgbKfguSTVa.NetworkHelper.IsIPAddress(this.serverIPEndPoint.IPAddress))
            {
                IPHostEntry hostInfo = Dns.GetHostEntry(this.serverIPEndPoint.IPAddress);
                if (hostInfo.AddressList.Length > 0)
                {
					// Only the first resolved address is used and the port is kept; if DNS returns
					// none, the original value stays.
					this.serverIPEndPoint = new AgileIPEndPoint(hostInfo.AddressList[0].ToString(), this.serverIPEndPoint.Port);
                }
            }

            IPAddress serverAddress = IPAddress.Parse(this.serverIPEndPoint.IPAddress);

            // Chooses the binding from the configured local settings. For example, a port of 0
            // with no address gives a client of the server's address family.
            if (this.port <= 0 && this.IPAddress == null)
            {
                return new BoundUdpClient(serverAddress.AddressFamily);
            }
            else if (this.port <= 0)
            {
                // A port of 0 lets the system pick a local port on the configured address.
                return new BoundUdpClient(IPAddress, 0);
            }
            else if (this.IPAddress == null)
            {
                List<string> list = y0ZBIYFxWgbKfguSTVa.NetworkHelper.GetLocalIPAddresses(serverAddress.AddressFamily);
                // The chosen address is stored in IPAddress, so later binds skip this lookup.
                IPAddress = list[0];

                return new BoundUdpClient(IPAddress, port);
            }
            else
            {
                return new BoundUdpClient(IPAddress, port);
            }

        }


        public void CommitMessageToServer(ax.Message messageString, bool isSynchronous, ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
        {
            // Only the Discard action drops a message while busy; any other action still sends it.
            if (this.ChannelIsBusy && actionTypeOnChannelIsBusy == ActionTypeOnChannelIsBusy.Discard)
            {
                return;
            }

            if (isSynchronous)
            {
                this.PostMessage(messageString, this.serverIPEndPoint.IPEndPoint);
            }
            else
            {
                this.SendMessage(messageString, this.serverIPEndPoint.IPEndPoint);
            }
        }
	}
}
