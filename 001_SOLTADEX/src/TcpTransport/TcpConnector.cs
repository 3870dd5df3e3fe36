/*
 * Opens a TCP connection on demand instead of at construction, so the object can exist while the
 * server is unreachable and the open can be tried later. OpenStream resolves a host name to an
 * address and checks that the OS supports its address family. It creates the TcpClient, bound to a
 * local endpoint if one was given, and applies the buffer sizes. It then connects through
 * ConnectWorker with a time limit, stores the local endpoint actually used, and enables TCP
 * keep-alive before returning the stream. Settings take effect only if made before OpenStream, and
 * Dispose closes whatever client was created.
 */
namespace TcpTransport
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using TimedConnect;
    using NetworkHelper = NetworkUtilities.Win32NetTool;

    /// <summary>
    /// 是TcpClient的封装。用于解决初始化时远程Server无法访问的情形。
    /// </summary>
    internal sealed partial class TcpConnector : IDisposable
    {
        private TcpClient tcpClient;
        private string host;
        private int remotePort;
        private int localPort;
        private string localAddress;
        /// <summary>
        /// Both buffer sizes start at 0 and are applied exactly as stored in OpenStream.
        /// </summary>
        private int sendBufferSize;
        private int receiveBufferSize;
        /// <summary>
        /// Milliseconds; passed to ConnectWorker, which uses it as the Thread.Join limit.
        /// </summary>
        private int connectTimeout = 15000;

        /// <summary>
        /// Local port 0 and no local address let the OS choose the local endpoint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TcpConnector(string strRemoteIPAddress, int int_RemotePort) : this(strRemoteIPAddress, int_RemotePort, 0, null)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TcpConnector(string strRemoteIPAddress, int int_RemotePort, int int_LocalPort) : this(strRemoteIPAddress, int_RemotePort, int_LocalPort, null)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TcpConnector(string strRemoteIPAddress, int int_RemotePort, int int_LocalPort, string strLocalAddress)
        {
            this.host = strRemoteIPAddress;
            this.remotePort = int_RemotePort;
            this.localPort = int_LocalPort;
            this.localAddress = strLocalAddress;
        }

        public string Host
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.host; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.host = value; }
        }

        public int RemotePort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.remotePort; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.remotePort = value; }
        }

        public int LocalPort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.localPort; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.localPort = value; }
        }

        public string LocalAddress
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.localAddress; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.localAddress = value; }
        }

        public int SendBufferSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.sendBufferSize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.sendBufferSize = value; }
        }

        public int ReceiveBufferSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.receiveBufferSize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.receiveBufferSize = value; }
        }

        /// <summary>Caps the connect at the given milliseconds (15000 unless set).</summary>
        public void SetConnectTimeout(int timeout)
        {
            this.connectTimeout = timeout;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NetworkStream OpenStream()
        {
            try
            {
                // Anything the helper does not accept is treated as a host name and resolved
                // through DNS.
                if (!NetworkHelper.MatchesPattern(this.host))
                {
                    IPHostEntry hostEntry = Dns.GetHostEntry(this.host);
                    if (hostEntry.AddressList.Length > 0)
                    {
                        // Only the first resolved address is used, and it overwrites host. If the
                        // list is empty, host keeps the name and the Parse below throws.
                        this.host = hostEntry.AddressList[0].ToString();
                    }
                }

                IPAddress address = IPAddress.Parse(this.host);
                if (address.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    if (!Socket.OSSupportsIPv6)
                    {
                        throw new NotSupportedException("9w4UQMgVnEwu1+7wQvHdxDdjWY/G2gz5ERL/TW8JAWai/cvE7jLwlsdb2KTJ1uYv");
                    }
                }
                else if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    if (!Socket.OSSupportsIPv4)
                    {
                        throw new NotSupportedException("DWQ38QJ5/OH/QKMPRpk5oFlf9mKJTc6uxLPtg/7u2LGXP/mC");
                    }
                }

                // With no local port and no local address the client is created unbound for the
                // target's family, and the OS picks the local endpoint when it connects.
                if (this.localPort <= 0 && this.localAddress == null)
                {
                    this.tcpClient = new TcpClient(address.AddressFamily);
                }
                else
                {
                    if (this.localAddress == null)
                    {
                        // The first local address of the target's family is used; indexing throws
                        // if the machine has none.
                        List<string> localAddresses = NetworkHelper.GetLocalAddressesByFamily(address.AddressFamily);
                        this.localAddress = localAddresses[0];
                    }
                    // A local address given with port 0 binds to that address and lets the OS
                    // choose the port.
                    this.tcpClient = new TcpClient(new IPEndPoint(IPAddress.Parse(this.localAddress), this.localPort));
                }
                this.tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
                this.tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.sendBufferSize);
                this.tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.receiveBufferSize);

                // The connect is capped (15000 ms unless set) instead of waiting for the OS connect timeout.
                ConnectWorker worker = new ConnectWorker(this.tcpClient, this.host, this.remotePort, this.connectTimeout);
                // Returns the same client once connected, or throws a TimeoutException or the
                // connect error, which the catch below handles.
                this.tcpClient = worker.Connect();
                // Records the endpoint actually bound, so a local port of 0 becomes the port the
                // OS assigned.
                this.localPort = ((IPEndPoint)this.tcpClient.Client.LocalEndPoint).Port;
                this.localAddress = ((IPEndPoint)this.tcpClient.Client.LocalEndPoint).Address.ToString();

                // 1 turns keep-alive on, the first probe is sent after 1000 ms idle, and further
                // probes follow every 1000 ms.
                byte[] keepAliveOptions = CreateKeepAliveOptions(1, 1000, 1000);
                this.tcpClient.Client.IOControl(IOControlCode.KeepAliveValues, keepAliveOptions, null);
                return this.tcpClient.GetStream();
            }
            catch (Exception exception)
            {
                // Closes the socket on any failure, timeout included; tcpClient still refers to
                // the closed client afterwards.
                if (this.tcpClient != null)
                {
                    this.tcpClient.Close();
                }
                throw exception;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] CreateKeepAliveOptions(int onOff, int keepAliveTime, int keepAliveInterval)
        {
            // Three 4-byte ints in machine byte order at offsets 0, 4 and 8. On little-endian, (1,
            // 1000, 1000) gives 01 00 00 00 E8 03 00 00 E8 03 00 00.
            byte[] options = new byte[12];
            BitConverter.GetBytes(onOff).CopyTo(options, 0);
            BitConverter.GetBytes(keepAliveTime).CopyTo(options, 4);
            BitConverter.GetBytes(keepAliveInterval).CopyTo(options, 8);
            return options;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Does nothing if OpenStream never created a client.
            if (this.tcpClient != null)
            {
                this.tcpClient.Close();
            }
        }
    }
}
