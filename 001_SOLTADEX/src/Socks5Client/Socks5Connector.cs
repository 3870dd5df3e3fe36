/*
 * Connects through a SOCKS5 proxy. It opens TCP to the proxy with a TcpConnector, sends the method
 * greeting and, when a user name is set and the proxy asks for it, does username/password
 * authentication. It then sends a CONNECT request for an IPv4 destination and reads the reply,
 * including the bound address, which it discards. The returned stream is ready for traffic to the
 * destination. The TcpConnector is returned through the out parameter so the caller holds it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Resources;
using TcpTransport;

namespace Socks5Client
{
    /// <summary>
    /// Socks5代理服务器
    /// Socks5 Proxy
    /// </summary>
    internal class Socks5Connector
    {
        /// <summary>
        /// 代理服务器地址
        /// Host
        /// </summary>
        public string Host
        { get; set; }

        /// <summary>
        /// 端口号
        /// Port
        /// </summary>
        public int Port
        { get; set; }

        /// <summary>
        /// 用户名
        /// User Name
        /// </summary>
        public string UserName
        { get; set; }

        /// <summary>
        /// 密码
        /// Password
        /// </summary>
        public string Password
        { get; set; }

        /// <summary>
        /// 通过代理连接到给出的目标IP地址。返回的是一个已经连接了目标地址的NetworkStream。
        /// </summary>
        /// <param name="destAddress">服务端的IP地址</param>
        /// <param name="port">服务端地址的端口号</param>
        /// <param name="timeout">超时时间</param>
        /// <param name="sendBufferSize">发送缓冲区大小</param>
        /// <param name="connector">过程中的TcpConnector</param>
        /// <returns></returns>
        internal NetworkStream Connect(string destAddress, int port, int timeout, int sendBufferSize, out TcpConnector connector)
        {
            connector = new TcpConnector(Host, Port);
            connector.SetConnectTimeout(timeout);
            connector.SendBufferSize = sendBufferSize;
            var networkStream = connector.OpenStream();
            // The greeting is version 5, a method count, then the methods. Without a user name
            // only method 0 (no authentication) is offered. With one, methods 0 and 2
            // (username/password) are offered.
            byte[] buffer = string.IsNullOrEmpty(UserName) ? new byte[] {5, 1, 0} : new byte[] {5, 2, 0, 2};
            networkStream.Write(buffer, 0, buffer.Length);
            var byteBuffer = new byte[2];
            // One Read call may return fewer than two bytes, and that case throws instead of
            // reading again.
            int readCount = networkStream.Read(byteBuffer, 0, byteBuffer.Length);
            if (readCount < 2)
            {
                throw new Exception(ResourceDecoder.ReadEmbeddedString(32876));
            }
            // Reply byte 1 is the method the proxy chose. If it picks 2 and a user name is set,
            // authentication follows. Any other value but 0 throws, including 2 when no user name
            // is set.
            if (byteBuffer[1] == 2 && !string.IsNullOrEmpty(UserName))
            {
                var user = Encoding.UTF8.GetBytes(UserName);
                var pass = Encoding.UTF8.GetBytes(Password ?? string.Empty);
                // Layout is version 1, user length, user bytes, password length, password bytes.
                // For user "ab" and password "xyz" this gives 3+2+3 = 8 bytes:
                // 1,2,'a','b',3,'x','y','z'.
                var auth = new byte[3 + user.Length + pass.Length];
                auth[0] = 1;
                auth[1] = (byte)user.Length;
                Array.Copy(user, 0, auth, 2, user.Length);
                auth[2 + user.Length] = (byte)pass.Length;
                Array.Copy(pass, 0, auth, 3 + user.Length, pass.Length);
                networkStream.Write(auth, 0, auth.Length);
                readCount = networkStream.Read(byteBuffer, 0, byteBuffer.Length);
                // Status byte 0 means authentication succeeded.
                if (readCount < 2 || byteBuffer[1] != 0)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(32876));
                }
            }
            else if (byteBuffer[1] != 0)
            {
                throw new Exception(ResourceDecoder.ReadEmbeddedString(32876));
            }
            // The 10-byte request is version 5, command 1 (CONNECT), reserved 0, address type 1
            // (IPv4), four address bytes and two port bytes.
            var buffer2 = new byte[10];
            buffer2[0] = 5;
            buffer2[1] = 1;
            buffer2[2] = 0;
            buffer2[3] = 1;
            Array.Copy(IPAddress.Parse(destAddress).GetAddressBytes(), 0, buffer2, 4, 4);
            // HostToNetworkOrder followed by GetBytes gives the 32-bit port in big-endian order on
            // any host, and bytes 2 and 3 hold the 16-bit port. For 8080 the bytes are 00 00 1F
            // 90, and 1F 90 is copied.
            Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(port)), 2, buffer2, 8, 2);
            networkStream.Write(buffer2, 0, buffer2.Length);

            var buffer11 = new byte[512];
            //为通过代理服务器与远程目标主机连接而回复的字节数
            ReadExact(networkStream, buffer11, 4);
            // The reply starts with version, status, reserved and address type. Any status other
            // than 0 means the proxy refused the connection.
            if (buffer11[1] != 0)
            {
                throw new Exception(ResourceDecoder.ReadEmbeddedString(32978));
            }
            int addressLength;
            // The bound address length depends on the type: 1 is IPv4 (4 bytes), 4 is IPv6 (16
            // bytes), and 3 is a domain name preceded by one length byte.
            if (buffer11[3] == 1)
            {
                addressLength = 4;
            }
            else if (buffer11[3] == 4)
            {
                addressLength = 16;
            }
            else if (buffer11[3] == 3)
            {
                ReadExact(networkStream, buffer11, 1);
                addressLength = buffer11[0];
            }
            else
            {
                throw new Exception(ResourceDecoder.ReadEmbeddedString(32978));
            }
            // Reads and discards the address and the 2-byte port so the next byte read is relayed
            // data. At most 255+2 bytes are read, which fits the 512-byte buffer.
            ReadExact(networkStream, buffer11, addressLength + 2);
            return networkStream;
        }

        private static void ReadExact(NetworkStream networkStream, byte[] buffer, int count)
        {
            // Keeps reading until count bytes have arrived. A read of zero or fewer bytes means
            // the stream ended, and it throws.
            int offset = 0;
            while (offset < count)
            {
                int num = networkStream.Read(buffer, offset, count - offset);
                if (num <= 0)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(32978));
                }
                offset += num;
            }
        }
    }
}
