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
                byte[] greeting = new byte[] {0x05, 0x01, 0x00};
                stream.Write(greeting, 0, greeting.Length);
            }

            {
                byte[] methodReply = new byte[2];
                int methodReplyLength = stream.Read(methodReply, 0, methodReply.Length);

                if (methodReplyLength < 2)
                {
                    throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(56296));
                }

                if (methodReply[1] != 0)
                {
                    throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(56296));
                }

                byte[] request = new byte[10];
                request[0] = (byte)(0x05);
                request[1] = (byte)(0x01);
                request[2] = (byte)(0x00);
                request[3] = (byte)(0x01);
                System.Array.Copy(IPAddress.Parse(targetIp).GetAddressBytes(), 0, request, 4, 4);
                System.Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(targetPort)), 2, request, 8, 2);
                stream.Write(request, 0, request.Length);
            }

            {
                byte[] reply = new byte[512];
                int replyLength = stream.Read(reply, 0, reply.Length);

                if (replyLength == 0)
                {
                    throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(56398));
                }

                if (reply[1] != 0)
                {
                    throw new System.Exception(App.Localization.ResourceStringLoader.LoadResourceString(56398));
                }

                return stream;
            }
        }
    }
}
