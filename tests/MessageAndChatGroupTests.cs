using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Multimedia;
using SOLTADEX.Contracts;
using SOLTADEX.Passive.Audio;
using SOLTADEX.Passive.MultiChat;
using SOLTADEX.Passive.ShortMessages;
using SOLTADEX.Server;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class MessageAndChatGroupTests
    {
        [Fact]
        public void AudioMessageFromAUserOrTheServerReachesItsReceiver_OneToAUserNotOnlineIsReported_AndAChatGroupKeepsItsMembersThroughJoinAndExit()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            MultimediaSession a = BehindTheGate.StartSession(server, "aa01", null);
            MultimediaSession b = BehindTheGate.StartSession(server, "bb02", null);
            try
            {
                BlockingCollection<AudioMessage> received = new BlockingCollection<AudioMessage>();
                b.AudioMessageController.AudioMessageReceived += received.Add;
                a.AudioMessageController.Initialize();
                a.AudioMessageController.StartCapture();
                Thread.Sleep(500);
                AudioMessage sent = a.AudioMessageController.StopCapture();
                Assert.NotEmpty(sent.AudioList);
                a.AudioMessageController.Send(sent, "bb02");
                AudioMessage message;
                Assert.True(received.TryTake(out message, 5000));
                Assert.Equal("aa01", message.CreatorID);
                Assert.Equal(sent.AudioList, message.AudioList);

                // The server sends one too; one sent to a user who is not online is told to the server's program.
                server.SendAudioMessage("bb02", sent);
                Assert.True(received.TryTake(out message, 5000));
                Assert.Equal(sent.AudioList, message.AudioList);
                BlockingCollection<string> failed = new BlockingCollection<string>();
                server.AudioMessagePostFailed += (sender, target, undelivered) => failed.Add(sender + " " + target + " " + undelivered.ID);
                a.AudioMessageController.Send(sent, "zz09");
                string failure;
                Assert.True(failed.TryTake(out failure, 5000));
                Assert.Equal("aa01 zz09 " + sent.ID, failure);
                // While a's microphone call keeps the engine capturing, a message holds only what follows StartCapture.
                MicrophoneConnector fromB = new MicrophoneConnector();
                fromB.SetManager(a);
                fromB.BeginConnect("bb02");
                Thread.Sleep(1000);
                a.AudioMessageController.StartCapture();
                Assert.InRange(a.AudioMessageController.StopCapture().AudioList.Count, 0, 4);

                IChatGroup groupA = a.ChatGroupEntrance.Join(ChatType.Audio, "g1");
                IChatGroup groupB = b.ChatGroupEntrance.Join(ChatType.Audio, "g1");
                Assert.Equal(new[] { "aa01" }, groupB.GetOtherMembers().Select(m => m.MemberID));
                Assert.True(SpinWait.SpinUntil(() => groupA.GetMember("bb02") != null, 5000));
                // Joining again returns the group already joined, without asking the server.
                Assert.Same(groupA, a.ChatGroupEntrance.Join(ChatType.Audio, "g1"));

                BlockingCollection<string> exited = new BlockingCollection<string>();
                groupA.SomeoneExit += exited.Add;
                b.ChatGroupEntrance.Exit(ChatType.Audio, "g1");
                string memberID;
                Assert.True(exited.TryTake(out memberID, 5000));
                Assert.Equal("bb02", memberID);
                Assert.Empty(groupA.GetOtherMembers());
            }
            finally
            {
                a.Dispose();
                b.Dispose();
                server.Close();
            }
        }
    }
}
