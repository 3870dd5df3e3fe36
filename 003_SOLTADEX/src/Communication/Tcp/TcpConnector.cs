/*
 * Opens a TCP connection to a configured server and returns its network stream. The server
 * address, local endpoint and buffer sizes are stored in fields, set through the constructors or
 * the Get/Set pairs, and read by Connect. Connect resolves a host name to an address and checks
 * that the OS supports its address family. It then creates the client, either unbound or bound to
 * a local endpoint, applies the socket options and connects. Finally it writes the local port and
 * IP actually used back into the fields. Dispose closes the client from the most recent Connect.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;

namespace Communication.Tcp
{

    /// <summary> 连接管理者 </summary>
    internal sealed class TcpConnector : IDisposable
    {
        /// <summary>
        /// Created by Connect and closed by Dispose or by Connect's own failure path.
        /// </summary>
        private TcpClient tcpClient;
        private int serverPort;
        /// <summary>
        /// A value of 0 or less lets the OS choose the port; Connect overwrites it with the port
        /// actually used.
        /// </summary>
        private int localPort;
        private string localIp;
        /// <summary>
        /// An empty default means the parameterless constructor needs SetServerIp before Connect
        /// can succeed.
        /// </summary>
        private string serverIp = "";
        /// <summary>
        /// Both buffer sizes are applied to the socket in Connect, so changes after connecting have
        /// no effect on an open connection.
        /// </summary>
        private int sendBufferSize = 8192;
        private int receiveBufferSize = 8192;

        public TcpConnector()
        {
        }

        /// <summary>
        /// Passing local port 0 and a null local IP makes Connect take the path where the OS picks
        /// both.
        /// </summary>
        public TcpConnector(string _serverIp, int _serverPort) : this(_serverIp, _serverPort, 0, null)
        {
        }

        public TcpConnector(string _serverIp, int _serverPort, int iniLocalPort) : this(_serverIp, _serverPort, iniLocalPort, null)
        {
        }

        public TcpConnector(string _serverIp, int _serverPort, int iniLocalPort, string localIP)
        {
            this.serverIp = _serverIp;
            this.serverPort = _serverPort;
            this.localPort = iniLocalPort;
            this.localIp = localIP;
        }

        // 远程服务器的ip(v4/v6)地址或主机名
        public string GetServerIp()
        {
            return this.serverIp;
        }

        // 设置远程服务器的ip(v4/v6)地址或主机名
        public void SetServerIp(string a)
        {
            this.serverIp = a;
        }

        // 远程服务器端口
        public int GetServerPort()
        {
            return this.serverPort;
        }

        // 设置远程服务器端口
        public void SetServerPort(int a)
        {
            this.serverPort = a;
        }

        // 本地连接端口；连接后返回实际使用的本地端口
        public int GetLocalPort()
        {
            return this.localPort;
        }

        // 设置本地连接端口，小于等于0则由系统动态分配端口
        public void SetLocalPort(int a)
        {
            this.localPort = a;
        }

        // 本地IP地址；连接后返回实际使用的ip地址
        public string GetLocalIp()
        {
            return this.localIp;
        }

        // 设置本地IP地址，若为null则自动选择
        public void SetLocalIp(string a)
        {
            this.localIp = a;
        }

        // 连接的socket的send buffer大小
        public int GetSendBufferSize()
        {
            return this.sendBufferSize;
        }

        // 设置连接的socket的send buffer大小
        public void SetSendBufferSize(int a)
        {
            this.sendBufferSize = a;
        }

        // 连接的socket的receive buffer大小
        public int GetReceiveBufferSize()
        {
            return this.receiveBufferSize;
        }

        // 设置连接的socket的receive buffer大小
        public void SetReceiveBufferSize(int a)
        {
            this.receiveBufferSize = a;
        }

        // 连接远程服务器并返回网络流
        public NetworkStream Connect()
        {
            try
            {
                // When NetworkHelper.vHNqUmFgW returns false, serverIp is treated as a host name
                // and replaced by the first resolved address. Later GetServerIp calls therefore
                // return that address, not the name. If DNS yields no addresses, the name is kept
                // and IPAddress.Parse below throws into the catch.
                if (!NetworkHelper.vHNqUmFgW(serverIp))
                {
                    var host = Dns.GetHostEntry(serverIp);
                    if (host.AddressList.Length > 0)
                    {
                        serverIp = host.AddressList[0].ToString();
                    }
                }
                var remoteIPAddress = IPAddress.Parse(serverIp);
                // Both checks run before any socket exists, so an unsupported address family fails
                // without creating a client.
                if (remoteIPAddress.AddressFamily == AddressFamily.InterNetworkV6 && !Socket.OSSupportsIPv6)
                {
                    throw new NotSupportedException(TextCodec.eu("VABoAGUAIABJAFAAQQBkAGQAcgBlAHMAcwAgAFMAZQByAHYAZQByACAAbABpAHMAdABlAG4AZQBkACAAaQBzACAASQBQAHYANgAgACwAYgB1AHQAIABjAHUAcgByAGUAbgB0ACAATwBTACAAZABvAGUAcwBuACcAdAAgAFMAdQBwAHAAbwByAHQAIABJAFAAdgA2ACAAIQA="));
                }
                if (remoteIPAddress.AddressFamily == AddressFamily.InterNetwork && !Socket.SupportsIPv4)
                {
                    throw new NotSupportedException(TextCodec.eu("VABoAGUAIABJAFAAQQBkAGQAcgBlAHMAcwAgAFMAZQByAHYAZQByACAAbABpAHMAdABlAG4AZQBkACAAaQBzACAASQBQAHYANAAgACwAYgB1AHQAIABjAHUAcgByAGUAbgB0ACAATwBTACAAZABvAGUAcwBuACcAdAAgAFMAdQBwAHAAbwByAHQAIABJAFAAdgA0ACAAIQA="));
                }

                //根据远程服务器的地址族来创建本地client端。

                List<string> localIpList;
                // Setting only an IP still goes to the bound path, where port 0 lets the OS pick
                // the port.
                if (localPort <= 0 && localIp == null)//用户没有指定本地端口和ip,那么由操作系统自动分配
                {
                    tcpClient = new TcpClient(remoteIPAddress.AddressFamily);
                }
                else
                {
                    if (localIp == null)//用户没有指定ip，那么选择本机AddressFamily地址下的第一个ip
                    {
                        // Takes the first local address of the remote family and stores it in
                        // localIp, so later calls reuse it. An empty list throws here and is
                        // handled by the catch.
                        localIpList = NetworkHelper.FHhaLC1K9(remoteIPAddress.AddressFamily);
                        localIp = localIpList[0];
                    }
                    tcpClient = new TcpClient(new IPEndPoint(IPAddress.Parse(localIp), localPort));
                }
                // The options are set before connecting so that the configured buffer sizes apply
                // to the new connection.
                tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.sendBufferSize);
                tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.receiveBufferSize);

                //连接服务器
                tcpClient.Connect(serverIp, serverPort);
                // These values are read after Connect returns, because only then does
                // LocalEndPoint hold the OS-chosen values. Since localPort is now above 0, a
                // second Connect takes the bound path with this same port and IP.
                localPort = (tcpClient.Client.LocalEndPoint as IPEndPoint).Port;
                localIp = (tcpClient.Client.LocalEndPoint as IPEndPoint).Address.ToString();
                // The stream belongs to tcpClient, so Dispose closing the client also ends the
                // stream.
                var stream = tcpClient.GetStream();
                return stream;
            }
            catch (Exception ex)
            {
                // On any failure the client is closed before the exception is rethrown to the
                // caller.
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// Does nothing if Connect never created a client.
        /// </summary>
        public void Dispose()
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
            }
        }
    }
}
