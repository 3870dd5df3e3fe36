using System;
using System.Threading;
using DeviceRouting;
using ESBasic;
using Infrastructure;
using Multimedia;
using SOLTADEX.Engine.Audio;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Audio;
using SOLTADEX.Server;
using Signaling;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class MicrophoneTests
    {
        // A microphone owner that is a client alone: it takes the connect and says its microphone sends.
        private class MicrophoneOwner : BehindTheGate.Router, DeviceCommandRouter
        {
            public new byte[] ReceiveMediaData(string userID, MultimediaDeviceType deviceType, int commandType, byte[] command)
            {
                return ObjectSerializer.DefaultSerializer().Serialize(new MicResponseContract { OutputAudio = true });
            }
        }

        private static MicrophoneConnector Connect(MultimediaSession manager, string ownerID, CbGeneric<ConnectResult> ended)
        {
            MicrophoneConnector connector = new MicrophoneConnector();
            connector.SetManager(manager);
            connector.ConnectEnded += ended;
            connector.BeginConnect(ownerID);
            return connector;
        }

        [Fact]
        public void BsMicrophoneIsHeardAndPlayedByATheLouderSpeakerIsNamedAndAnOfflineOwnerIsReported()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            AudioMixedStrategy strategy = AdvancedOptions.GetInstance().AudioMixedStrategy;
            MultimediaSession a = null, b = null;
            MultimediaClient c = null;
            try
            {
                a = BehindTheGate.StartSession(server, "aa01", null);
                b = BehindTheGate.StartSession(server, "bb02", null);
                c = BehindTheGate.Connect(server, "cc03", new MicrophoneOwner());
                a.Advanced.AudioMixedStrategy = AudioMixedStrategy.DecibelTop1;
                string louder = null;
                ManualResetEvent heard = new ManualResetEvent(false), played = new ManualResetEvent(false), named = new ManualResetEvent(false), captured = new ManualResetEvent(false);
                new VideoChatRoom.WPF.MaxVioceSpeaker(a).MaxVoiceUserChanged += id => { louder = id; named.Set(); };
                a.AudioPlayed += pcm => { if (BitConverter.ToInt16(pcm, 2) != 0) played.Set(); };
                b.AudioCaptured += pcm => captured.Set();

                // B's tone (the native stand-in's microphone) is captured by B and reaches A's connector and A's speaker.
                MicrophoneConnector fromB = Connect(a, "bb02", null);
                fromB.AudioDataReceived += pcm => heard.Set();
                Assert.True(heard.WaitOne(5000) && played.WaitOne(5000) && captured.WaitOne(5000));
                Assert.Contains("aa01", b.GetGuests(MultimediaDeviceType.Microphone));

                // C speaks three times as loud as B, and A's mix names C.
                ManualResetEvent connectedC = new ManualResetEvent(false);
                Connect(a, "cc03", r => { if (r == ConnectResult.Succeed) connectedC.Set(); });
                Assert.True(connectedC.WaitOne(5000));
                byte[] pcmC = new byte[640];
                for (int i = 0; i < 320; i++)
                {
                    BitConverter.GetBytes((short)(24000 * Math.Sin(2 * Math.PI * 440 * i / 16000))).CopyTo(pcmC, i * 2);
                }
                byte[] package = ObjectSerializer.DefaultSerializer().Serialize(new AudioFrameBufferContract(new SOLTADEX.Linux.AudioFactory().CreateEncoder(16000, 8).Encode(pcmC)));
                for (int i = 0; i < 100 && !named.WaitOne(20); i++)
                {
                    c.SendAudioFrame("aa01", package);
                }
                Assert.Equal("cc03", louder);

                // A asks B's microphone to stop sending; B answers with its new state.
                ManualResetEvent changed = new ManualResetEvent(false);
                fromB.OwnerOutputChanged += () => changed.Set();
                fromB.ChangeOwnerOutput(false);
                Assert.True(changed.WaitOne(5000));
                Assert.False(fromB.OwnerOutput || b.OutputAudio);

                ConnectResult offline = ConnectResult.Succeed;
                ManualResetEvent ended = new ManualResetEvent(false);
                Connect(a, "dd04", r => { offline = r; ended.Set(); });
                Assert.True(ended.WaitOne(5000));
                Assert.Equal(ConnectResult.TargetUserOffline, offline);
            }
            finally
            {
                AdvancedOptions.GetInstance().AudioMixedStrategy = strategy;
                if (c != null) c.Close();
                if (b != null) b.Dispose();
                if (a != null) a.Dispose();
                server.Close();
            }
        }
    }
}
