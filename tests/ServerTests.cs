using System.IO;
using System.Net;
using System.Net.Sockets;
using ChannelRequests;
using SOLTADEX.Communication.Plus.Application.Basic;
using SOLTADEX.Packets.Sudp.Enterprise;
using SOLTADEX.Server;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class ServerTests
    {
        [Fact]
        public void DefaultUserVerifier_AppliesTheIDLengthLimitAndTheAuthorizedUser()
        {
            SOLTADEX.Server.DefaultUserVerifier verifier = new SOLTADEX.Server.DefaultUserVerifier();
            try
            {
                GlobalUtil.SetMaxLengthOfUserID(4);
                GlobalUtil.SetAuthorizedUser(null, null);
                Assert.True(verifier.VerifyUser("aa01", "x"));
                Assert.False(verifier.VerifyUser("aa012", "x"));
                Assert.False(verifier.VerifyUser("", "x"));

                GlobalUtil.SetAuthorizedUser("aa01", "pw");
                Assert.True(verifier.VerifyUser("aa01", "pw"));
                Assert.False(verifier.VerifyUser("aa01", "wrong"));
                Assert.False(verifier.VerifyUser("bb02", "pw"));
            }
            finally
            {
                GlobalUtil.SetAuthorizedUser(null, null);
                GlobalUtil.SetMaxLengthOfUserID(20);
            }
        }

        [Fact]
        public void UserRegistry_RefusesAUserIDAlreadyOnline_AndKeepsNoMappingForTheRefusedEndPoint()
        {
            PeerSessions.UserRegistry registry = new PeerSessions.UserRegistry();
            PeerModels.PeerInfo first = new PeerModels.PeerInfo { UserID = "aa01" }, again = new PeerModels.PeerInfo { UserID = "aa01" };
            first.SetEndPoint(new IPEndPoint(IPAddress.Loopback, 5000));
            again.SetEndPoint(new IPEndPoint(IPAddress.Loopback, 5001));
            registry.AddUser(first);
            Assert.ThrowsAny<System.ArgumentException>(() => registry.AddUser(again));
            Assert.False(registry.ContainsEndPoint(again.GetEndPoint()));
            Assert.Null(registry.GetUserByEndPoint(again.GetEndPoint()));
            Assert.Same(first, registry.GetUser("aa01"));
        }

        [Fact]
        public void Server_ListensAndRefusesALogonWithoutTheLicensedSystemToken()
        {
            IMultimediaServer server = MultimediaServerFactory.CreateMultimediaServer(0, new SOLTADEX.Server.DefaultUserVerifier(), false, null);
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", server.Port))
                {
                    BasicMessageTypeRoom types = new BasicMessageTypeRoom();
                    types.Initialize();
                    MessageBuilder builder = new MessageBuilder();
                    byte[] logon = builder.BuildNotifySudpPacket<ReqLogonContract>("aa01", types.Logon, new ReqLogonContract("pw", "aa01", "token"), "").ToStream();
                    client.GetStream().Write(logon, 0, logon.Length);

                    Message answer = Message.Read(new BinaryReader(client.GetStream()), 1 << 20);
                    Assert.Equal(types.Logon, answer.Header.MessageType);
                    Assert.Equal(LogonResult.Failed, builder.GetContractFromPacket<ResLogonContract>(answer).LogonResult);
                    Assert.False(server.IsUserOnLine("aa01"));
                    Assert.Empty(server.GetOnlineUserList());
                }
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void Server_AnswersNothingBeforeLogonAndDropsAConnectionThatSendsAnOversizedMessage()
        {
            IMultimediaServer server = MultimediaServerFactory.CreateMultimediaServer(0, new SOLTADEX.Server.DefaultUserVerifier(), false, null);
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", server.Port))
                {
                    BasicMessageTypeRoom types = new BasicMessageTypeRoom();
                    types.Initialize();
                    byte[] query = new MessageBuilder().BuildNotifySudpPacket<ResUsersContract>("aa01", types.GetAllOnlineUsers, null, "").ToStream();
                    client.GetStream().Write(query, 0, query.Length);

                    byte[] oversized = new Message(new MessageHeader(types.HeartBeat, 0, "aa01", ""), null).ToStream();
                    System.BitConverter.GetBytes(GlobalUtil.MaxLengthOfMessage + 1).CopyTo(oversized, oversized.Length - 4);
                    client.GetStream().Write(oversized, 0, oversized.Length);

                    client.ReceiveTimeout = 5000;
                    Assert.Equal(0, client.GetStream().Read(new byte[16], 0, 16));
                }
            }
            finally
            {
                server.Close();
            }
        }
    }
}
