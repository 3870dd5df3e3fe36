using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SOLTADEX.Extension.PullStream;
using Xunit;

namespace SOLTADEX.Tests
{
    // The stream server is the test itself, speaking the stand-in puller's plain packet format (stubs/StreamPuller).
    public class CameraAddOnTests
    {
        [Fact]
        public void PullStreamCapturer_HandsOnTheStreamsFramesAndPcm()
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            PullStreamCaptureFactory factory = new PullStreamCaptureFactory("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, "room1");
            using (TcpClient source = server.AcceptTcpClient())
            {
                SOLTADEX.Passive.Core.IVideoCapturer video = factory.CreateVideoCapturer(0);
                SOLTADEX.Passive.Audio.IAudioCapturer audio = factory.CreateAudioCapturer(0);
                Assert.True(video.IsEncodedVideoData);
                Assert.False(audio.IsEncodedAudioData);

                byte[] frame = null, pcm = null;
                bool keyFrame = false;
                AutoResetEvent arrived = new AutoResetEvent(false);
                video.VideoCaptured += (data, key) => { frame = data; keyFrame = key; arrived.Set(); };
                audio.AudioCaptured += data => { pcm = data; arrived.Set(); };
                video.StartVideo();

                BinaryWriter writer = new BinaryWriter(source.GetStream());
                writer.Write((byte)1); writer.Write(12); writer.Write(320); writer.Write(240); writer.Write((byte)1); writer.Write(new byte[] { 0, 0, 1 });
                writer.Flush();
                Assert.True(arrived.WaitOne(5000));
                Assert.Equal(new byte[] { 0, 0, 1 }, frame);
                Assert.True(keyFrame);
                Assert.Equal(new Size(320, 240), video.VideoSizeRevised);

                writer.Write((byte)2); writer.Write(4); writer.Write(new byte[] { 1, 2, 3, 4 });
                writer.Flush();
                Assert.True(arrived.WaitOne(5000));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, pcm);

                video.StopVideo();
                Assert.False(audio.IsAudioCapturing);
                Assert.Equal(Size.Empty, video.VideoSizeRevised);
                video.Dispose();
            }
            server.Stop();
        }
    }
}
