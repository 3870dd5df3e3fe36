using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using SOLTADEX.Extension.Hikvision;
using SOLTADEX.Extension.PullStream;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;
using SOLTADEX.Server;
using Xunit;

namespace SOLTADEX.Tests
{
    // The IP camera is the device SDK's stand-in (stubs/HikvisionSDK); the stream server is the test itself, speaking the stand-in puller's plain packet format (stubs/StreamPuller).
    [Collection("Server")]
    public class CameraAddOnTests
    {
        [Fact]
        public void CameraConnector_ShowsTheOwnersCameraFedByAHikvisionOrAPullStreamSourceHandedToTheManager()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            TcpListener source = new TcpListener(IPAddress.Loopback, 0);
            source.Start();
            CapturerFactory hikvision = new CapturerFactory("127.0.0.1", 8000, "admin", "12345");
            PullStreamCaptureFactory pullStream = new PullStreamCaptureFactory("127.0.0.1", ((IPEndPoint)source.LocalEndpoint).Port, "room1");
            Multimedia.MultimediaSession b = BehindTheGate.StartSession(server, "bb02", s => s.VideoCapturerFactory = hikvision);
            Multimedia.MultimediaSession c = BehindTheGate.StartSession(server, "cc03", s => s.VideoCapturerFactory = pullStream);
            Multimedia.MultimediaSession a = BehindTheGate.StartSession(server, "aa01", null);
            SOLTADEX.Linux.CameraConnector toB = new SOLTADEX.Linux.CameraConnector();
            CPF.Controls.Window window = new CPF.Controls.Window { Width = 320, Height = 240 };
            window.Children.Add(toB);
            DynamicCameraConnector toC = new DynamicCameraConnector();
            using (TcpClient stream = source.AcceptTcpClient())
            {
                try
                {
                    window.Show();
                    CameraTests.ReceiveFrames(toB.Core, a, "bb02", 1, false);
                    CPF.Drawing.Bitmap shown = (CPF.Drawing.Bitmap)typeof(SOLTADEX.Linux.CameraPanel).GetField("frame", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(toB.VideoPanel);
                    Assert.Equal(new[] { 640, 360 }, new[] { shown.Width, shown.Height });

                    BinaryWriter writer = new BinaryWriter(stream.GetStream());
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        for (int i = 0; i < 100 && toC.GetReceivedFrameCount() == 0; i++, Thread.Sleep(100))
                        {
                            writer.Write((byte)1); writer.Write(13); writer.Write(320); writer.Write(240); writer.Write((byte)1); writer.Write(new byte[] { 0, 0, 1, 0x65 });
                        }
                    });
                    Assert.Equal(new byte[] { 0, 0, 1, 0x65 }, CameraTests.ReceiveFrames(toC, a, "cc03", 1, true)[0]);
                }
                finally
                {
                    toB.Core.Dispose();
                    toC.Dispose();
                    a.Dispose();
                    b.Dispose();
                    c.Dispose();
                    server.Close();
                    source.Stop();
                }
            }
        }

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

        [Fact]
        public void HikvisionCapturer_DeliversTheCamerasVideoAndAudioInBlocks()
        {
            Assert.Equal("NET_DVR_Login_V40 failed, error code= 7", Assert.ThrowsAny<Exception>(() => new CapturerFactory("192.0.2.1", 8000, "admin", "12345")).Message);

            CapturerFactory factory = new CapturerFactory("127.0.0.1", 8000, "admin", "12345");
            SOLTADEX.Passive.Core.IVideoCapturer video = factory.CreateVideoCapturer(0);
            SOLTADEX.Passive.Audio.IAudioCapturer audio = factory.CreateAudioCapturer(0);
            Assert.Same(video, audio);
            Assert.Equal(new Size(640, 360), video.VideoSizeRevised);

            byte[] firstFrame = null, block = null;
            bool firstIsKey = false;
            ManualResetEvent gotFrame = new ManualResetEvent(false), gotAudio = new ManualResetEvent(false);
            video.VideoCaptured += (data, key) => { if (firstFrame == null) { firstFrame = data; firstIsKey = key; gotFrame.Set(); } };
            audio.AudioCaptured += data => { block = data; gotAudio.Set(); };
            video.StartVideo();
            Assert.True(gotFrame.WaitOne(5000) && gotAudio.WaitOne(5000));
            video.StopVideo();
            ((IDisposable)video).Dispose();

            Assert.True(firstIsKey);
            Assert.Equal(320, block.Length);
        }

        [Fact]
        public void GetH246FromPS_TakesThePayloadOfVideoAndAudioPackets()
        {
            byte[] h264 = null;
            bool isVideo, isAudio;
            Assert.True(Utils.GetH246FromPS(new byte[] { 0, 0, 1, 0xE0, 0, 9, 0x80, 0x80, 2, 0xAA, 0xBB, 0, 0, 0, 1, 0x65 }, ref h264, out isVideo, out isAudio));
            Assert.True(isVideo && !isAudio);
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x65 }, h264);

            Assert.True(Utils.GetH246FromPS(new byte[] { 0, 0, 1, 0xC0, 0, 5, 0x80, 0x80, 0, 7, 8 }, ref h264, out isVideo, out isAudio));
            Assert.True(isAudio && !isVideo);
            Assert.Equal(new byte[] { 7, 8 }, h264);

            Assert.False(Utils.GetH246FromPS(new byte[] { 0, 0, 1, 0xBA, 0x44 }, ref h264, out isVideo, out isAudio));
            Assert.Null(h264);
            Assert.False(Utils.GetH246FromPS(null, ref h264, out isVideo, out isAudio));
        }
    }
}
