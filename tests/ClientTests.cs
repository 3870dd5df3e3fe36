using System;
using System.Text;
using System.Threading;
using Infrastructure;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using SOLTADEX.Server;
using Signaling;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class ClientTests
    {
        [Fact]
        public void TwoClients_QueryEachOtherAndSendAMessageThroughTheServer_WhichAnswersAndKnowsWhoIsOnline()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            BehindTheGate.Router routerB = new BehindTheGate.Router();
            MultimediaClient a = BehindTheGate.Connect(server, "aa01", new BehindTheGate.Router());
            MultimediaClient b = BehindTheGate.Connect(server, "bb02", routerB);
            try
            {
                byte[] answer = a.QueryDevice("bb02", MultimediaDeviceType.Camera, 5, new byte[2]);
                Assert.Equal("ReceiveMediaData aa01 Camera 5 2", Encoding.UTF8.GetString(answer));

                a.SendCustomMessage("bb02", "hello");
                Assert.True(routerB.WaitFor("RaiseChatMessage aa01 hello"));

                byte[] config = a.GetChannelClient().GetMessenger().Query(a.GetInfoTypes().GetConfiguration, null);
                Assert.Equal(ESBasic.Security.SecurityHelper.MD5String("aa01"), ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEXConfigurationContract>(config, 0).Code);

                Assert.True(a.IsUserOnline2("bb02"));
                Assert.False(a.IsUserOnline2("zz99"));
            }
            finally
            {
                a.Close();
                b.Close();
                server.Close();
            }
        }

        [Fact]
        public void AClientThatReconnects_LogsOnAgainAfterItsConnectionBreaks()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            MultimediaClient a = new MultimediaClient(true, "aa01", "pw", "127.0.0.1", server.Port, new BehindTheGate.Router(), ChannelMode.P2PDisabled, new ESBasic.Loggers.EmptyAgileLogger(), false, true, false, AdvancedOptions.GetInstance());
            try
            {
                ManualResetEvent interrupted = new ManualResetEvent(false);
                ManualResetEvent rebuilt = new ManualResetEvent(false);
                a.ConnectionInterrupted += client => interrupted.Set();
                a.ConnectionRebuildSucceed += client => rebuilt.Set();
                a.CloseConnection(true);
                Assert.True(interrupted.WaitOne(5000));
                Assert.True(rebuilt.WaitOne(10000));
                Assert.True(a.Connected);
                Assert.True(server.IsUserOnLine("aa01"));
            }
            finally
            {
                a.Close();
                server.Close();
            }
        }

        [Fact]
        public void Initialize_StopsAtTheLicenceCheck_AndTheServerRefusesTheLogonWithoutALicence()
        {
            IMultimediaServer server = MultimediaServerFactory.CreateMultimediaServer(0, new SOLTADEX.Server.DefaultUserVerifier(), false, null);
            try
            {
                IMultimediaManager manager = MultimediaManagerFactory.GetSingleton(true);
                Assert.Throws<Exception>(() => manager.Initialize("aa01", "pw", "127.0.0.1", server.Port));
                Assert.False(manager.Available);

                Exception refused = Assert.ThrowsAny<Exception>(() => BehindTheGate.Connect(server, "aa01", new BehindTheGate.Router()));
                Assert.Contains("Logon refused", refused.Message);
                Assert.False(server.IsUserOnLine("aa01"));
            }
            finally
            {
                server.Close();
            }
        }
    }
}
