using System.Collections.Generic;
using SOLTADEX.Contracts;
using SOLTADEX.Server;
using Signaling;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class ChatServerTests
    {
        [Fact]
        public void Server_AnswersTheClientAndKeepsAChatGroup_AndTellsAMemberOfAnotherOnesExit()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            BehindTheGate.Router routerA = new BehindTheGate.Router();
            MultimediaClient a = BehindTheGate.Connect(server, "aa01", routerA);
            MultimediaClient b = BehindTheGate.Connect(server, "bb02", new BehindTheGate.Router());
            try
            {
                Assert.False(a.GetAuthorization().Camera);
                Assert.Equal(new List<string> { "aa01" }, a.JoinChatGroup("g1", ChatType.Audio));
                Assert.Equal(new List<string> { "aa01", "bb02" }, b.JoinChatGroup("g1", ChatType.Audio));
                Assert.True(routerA.WaitFor("StartChatGroup bb02 g1 Audio"));
                Assert.Equal(new List<string> { "aa01", "bb02" }, a.GetChatGroupMembers("g1", ChatType.Audio));

                b.ExitChatGroup("g1", ChatType.Audio);
                Assert.True(routerA.WaitFor("EnterChatGroup bb02 g1 Audio"));
                Assert.Equal(new List<string> { "aa01" }, server.GetMultiChatMembers(ChatType.Audio, "g1"));
            }
            finally
            {
                a.Close();
                b.Close();
                server.Close();
            }
        }
    }
}
