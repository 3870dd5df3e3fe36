using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using SOLTADEX.Passive;
using SOLTADEX.Server;
using SOLTADEX.Service4Web;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class WebBridgeTests
    {
        // The hidden packet terminator (27304) and reply separator (27454), as the stand-in gives them.
        private const string End = "27304";

        [Fact]
        public void PageStartsTheManagerThroughTheBridge_AfterAMalformedPacketIsDroppedUnanswered_AndSetsNoParametersBeforeLogon()
        {
            int port = FreePort();
            using (ISoltadexService4Web bridge = BehindTheGate.StartBridge(port))
            using (TcpClient page = new TcpClient("127.0.0.1", port))
            {
                LogonSOLTADEXContract logon = new LogonSOLTADEXContract("alice", "pw", "127.0.0.1", 4530) { CameraVideoWidth = 320, CameraVideoHeight = 240, MaxCameraFrameRate = 10, DesktopZoomCoef = 1 };
                byte[] packets = Encoding.UTF8.GetBytes("1$not json" + End + "1$" + JsonConvert.SerializeObject(logon) + End);
                page.GetStream().Write(packets, 0, packets.Length);

                // The manager's own answer: Initialize stops at its licence check.
                string cause = Assert.ThrowsAny<Exception>(() => MultimediaManagerFactory.GetSingleton(true).Initialize("alice", "pw", "127.0.0.1", 4530)).Message;
                BaseResult expected = new BaseResult() { ResultCode = 1, FailCause = cause, OwnerID = "alice" };
                Assert.Equal("1" + "27454" + JsonConvert.SerializeObject(expected) + End, ReadPacket(page));

                // The logon failed, so the manager has no user to set parameters for.
                Send(page, "2$" + JsonConvert.SerializeObject(new SetMultimediaManagerParametersContract()));
                string answer = ReadPacket(page);
                Assert.StartsWith("2" + "27454", answer);
                BaseResult refused = JsonConvert.DeserializeObject<BaseResult>(answer.Substring(6, answer.Length - 6 - End.Length));
                Assert.Equal(1, refused.ResultCode);
                Assert.Null(refused.OwnerID);
            }
        }

        [Fact]
        public void ApplicationAnswersThePagesOwnMessage_AndHearsTheLogonEndWhenThePageLeaves()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            // The process's manager as the page's logon leaves it behind the gates.
            BehindTheGate.Share(BehindTheGate.StartSession(server, "aa01", null));
            try
            {
                int port = FreePort();
                using (ISoltadexService4Web bridge = BehindTheGate.StartBridge(port))
                {
                    string heard = null, loggedOut = null;
                    ManualResetEvent left = new ManualResetEvent(false);
                    bridge.JsMessageReceived += (requestIndex, message) => { heard = message; bridge.SendMessageToJs(requestIndex, "pong"); };
                    bridge.LogoutSoltadexServer += userID => { loggedOut = userID; left.Set(); };
                    using (TcpClient page = new TcpClient("127.0.0.1", port))
                    {
                        Send(page, "7$ping");
                        Assert.Equal("7" + "27454" + "pong" + End, ReadPacket(page));
                        // The bridge drops the terminator's last character only (see README).
                        Assert.Equal("ping2730", heard);
                    }
                    Assert.True(left.WaitOne(5000));
                    Assert.Equal("aa01", loggedOut);
                }
            }
            finally
            {
                server.Close();
            }
        }

        internal static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static void Send(TcpClient client, string packet)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(packet + End);
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        private static string ReadPacket(TcpClient client)
        {
            client.ReceiveTimeout = 5000;
            StringBuilder text = new StringBuilder();
            while (!text.ToString().EndsWith(End))
            {
                int b = client.GetStream().ReadByte();
                Assert.NotEqual(-1, b);
                text.Append((char)b);
            }
            return text.ToString();
        }
    }
}
