using System.Collections.Concurrent;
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

        [Fact]
        public void ChatSessionManager_SubscribesAListenerBeforeAnyJoinHandlerIsAdded()
        {
            ChatService.ChatSessionManager manager = new ChatService.ChatSessionManager();
            Assert.Equal(new List<string> { "aa01" }, manager.SubscribeUser("aa01", "bb02", ChatType.Audio));
        }

        [Fact]
        public void Server_RelaysAGroupBroadcastToTheGroupsOtherMembers()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            MultimediaClient a = BehindTheGate.Connect(server, "aa01", new BehindTheGate.Router());
            MultimediaClient b = BehindTheGate.Connect(server, "bb02", new BehindTheGate.Router());
            try
            {
                GroupMessaging.GroupChatClient groupA = (GroupMessaging.GroupChatClient)a.GetBroadcaster();
                GroupMessaging.GroupChatClient groupB = (GroupMessaging.GroupChatClient)b.GetBroadcaster();
                groupA.JoinGroup("room");
                groupA.GetGroupMembersFromServer("room");
                groupB.JoinGroup("room");
                Assert.Equal(new List<string> { "aa01", "bb02" }, groupB.GetGroupMembersFromServer("room"));

                BlockingCollection<string> received = new BlockingCollection<string>();
                b.AddDeviceCommandHandler((source, deviceType, notifyType, content) => received.Add(source + " " + deviceType + " " + notifyType + " " + content.Length));
                a.SendNotify("room", MultimediaDeviceType.Camera, 7, new byte[3], false);
                string notify;
                Assert.True(received.TryTake(out notify, 5000));
                Assert.Equal("aa01 Camera 7 3", notify);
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
