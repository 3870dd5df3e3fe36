/*
 * Opens a TCP connection to a SOCKS5 proxy and asks it for a CONNECT tunnel to an IPv4 target. The
 * handshake runs in this order: method greeting, optional username/password subnegotiation,
 * connect request, then reading the proxy's bound address. ReadExact gives exact-length reads and
 * throws if the stream ends early. Any refusal by the proxy throws.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;

namespace Socks5Connector
{
    class Socks5Proxy
    {
        string proxyHost;

        public string ProxyHost
        {
            get
            {
                return proxyHost;
            }
            set
            {
                proxyHost = value;
            }
        }

        int proxyPort;

        public int ProxyPort
        {
            get
            {
                return proxyPort;
            }
            set
            {
                proxyPort = value;
            }
        }

        string username;

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
            }
        }

        string password;

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        internal NetworkStream ConnectThroughSocks5(string targetIp, int targetPort, int sendTimeout, int receiveTimeout, out Transport3.StreamOpener opener)
        {
            opener = new Transport3.StreamOpener(proxyHost, proxyPort);
            opener.SetSendTimeout(sendTimeout);
            opener.SetReceiveTimeout(receiveTimeout);
            NetworkStream stream = opener.Open();

            {
                // Sends version 5 offering one method, no authentication, or two methods, no
                // authentication and username/password, when a username is set.
                byte[] greeting = string.IsNullOrEmpty(username) ? new byte[] {0x05, 0x01, 0x00} : new byte[] {0x05, 0x02, 0x00, 0x02};
                stream.Write(greeting, 0, greeting.Length);
            }

            {
                byte[] methodReply = new byte[2];
                int methodReplyLength = stream.Read(methodReply, 0, methodReply.Length);

                if (methodReplyLength < 2)
                {
                    throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(56296));
                }

                // Username/password subnegotiation sends version 1, then each field prefixed by
                // its one-byte length. For user "ab" and password "c" the packet is 01 02 61 62 01
                // 63.
                if (methodReply[1] == 0x02 && !string.IsNullOrEmpty(username))
                {
                    byte[] userBytes = Encoding.UTF8.GetBytes(username);
                    byte[] passBytes = Encoding.UTF8.GetBytes(password ?? string.Empty);
                    byte[] auth = new byte[3 + userBytes.Length + passBytes.Length];
                    auth[0] = 0x01;
                    auth[1] = (byte)userBytes.Length;
                    System.Array.Copy(userBytes, 0, auth, 2, userBytes.Length);
                    auth[2 + userBytes.Length] = (byte)passBytes.Length;
                    System.Array.Copy(passBytes, 0, auth, 3 + userBytes.Length, passBytes.Length);
                    stream.Write(auth, 0, auth.Length);

                    byte[] authReply = new byte[2];
                    ReadExact(stream, authReply, 2, 56296);
                    // A nonzero status byte means the proxy rejected the credentials.
                    if (authReply[1] != 0)
                    {
                        throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(56296));
                    }
                }
                else if (methodReply[1] != 0)
                {
                    // Reached when the proxy picked neither no authentication nor, with a username
                    // set, username/password. This includes the proxy's no-acceptable-methods
                    // reply, 0xFF.
                    throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(56296));
                }

                // The CONNECT request is version 5, command 1 (connect), reserved 0, address type
                // 1 (IPv4), then four address bytes and two port bytes.
                byte[] request = new byte[10];
                request[0] = (byte)(0x05);
                request[1] = (byte)(0x01);
                request[2] = (byte)(0x00);
                request[3] = (byte)(0x01);
                System.Array.Copy(IPAddress.Parse(targetIp).GetAddressBytes(), 0, request, 4, 4);
                // HostToNetworkOrder makes the int big-endian in memory on either byte order, so
                // bytes 2 and 3 are the 16-bit port. Port 80 gives 00 00 00 50, and 00 50 is
                // copied.
                System.Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(targetPort)), 2, request, 8, 2);
                stream.Write(request, 0, request.Length);
            }

            {
                byte[] reply = new byte[512];
                // Reads the version, reply code, reserved byte and address type. Reply code 0
                // means success.
                ReadExact(stream, reply, 4, 56398);

                if (reply[1] != 0)
                {
                    throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(56398));
                }

                int addressLength;
                if (reply[3] == 0x01)
                {
                    addressLength = 4;
                }
                else if (reply[3] == 0x04)
                {
                    addressLength = 16;
                }
                else if (reply[3] == 0x03)
                {
                    // A domain-name address starts with its length byte, which is read into
                    // reply[0].
                    ReadExact(stream, reply, 1, 56398);
                    addressLength = reply[0];
                }
                else
                {
                    throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(56398));
                }
                // Reads the bound address plus its two-byte port and discards them, after which
                // the stream carries the tunnelled connection. The 512-byte buffer holds even the
                // longest domain, 255 + 2 bytes.
                ReadExact(stream, reply, addressLength + 2, 56398);

                return stream;
            }
        }

        /// <summary>
        /// Loops until exactly count bytes fill buffer from index 0. A read of zero means the
        /// stream ended early and throws with the text of messageId.
        /// </summary>
        private static void ReadExact(NetworkStream stream, byte[] buffer, int count, int messageId)
        {
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(messageId));
                }
                offset += read;
            }
        }
    }
}
