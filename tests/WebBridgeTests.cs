using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using SOLTADEX.Passive;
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
        public void PageStartsTheManagerThroughTheBridge_AfterAMalformedPacketIsDroppedUnanswered()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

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
            }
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
