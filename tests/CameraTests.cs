using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;
using SOLTADEX.Server;
using Xunit;

namespace SOLTADEX.Tests
{
    // B's camera is the native stand-in's (stubs/NativeMedia): frames with a white bar, 8 pixels wide, sweeping over a gradient.
    [Collection("Server")]
    public class CameraTests
    {
        [Fact]
        public void DynamicCameraConnector_ShowsTheOwnersCameraThroughTheServer_AndAConnectToAnOfflineUserFails()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            Multimedia.MultimediaSession b = BehindTheGate.StartSession(server, "bb02", s => { s.MaxCameraFrameRate = 5; s.CameraVideoSize = new Size(640, 480); });
            Multimedia.MultimediaSession a = BehindTheGate.StartSession(server, "aa01", null);
            DynamicCameraConnector connector = new DynamicCameraConnector();
            DynamicCameraConnector offline = new DynamicCameraConnector() { WaitOwnerOnlineSpanInSecs = 1 };
            try
            {
                List<byte[]> frames = ReceiveFrames(connector, a, "bb02", 2, false);
                Assert.Equal(new Size(640, 480), connector.VideoSize);
                int bar = BarOf(frames[0], connector.VideoSize), nextBar = BarOf(frames[1], connector.VideoSize);
                Assert.True(bar >= 0 && nextBar >= 0 && nextBar != bar);
                Assert.Equal(new[] { "aa01" }, b.GetGuests(MultimediaDeviceType.Camera));

                connector.Disconnect();
                Assert.True(SpinWait.SpinUntil(() => b.GetGuests(MultimediaDeviceType.Camera).Count == 0, 5000));

                ManualResetEvent ended = new ManualResetEvent(false);
                ConnectResult result = ConnectResult.Succeed;
                offline.ConnectEnded += r => { result = r; ended.Set(); };
                offline.SetManager(a);
                offline.BeginConnect("cc03");
                Assert.True(ended.WaitOne(10000));
                Assert.Equal(ConnectResult.TargetUserOffline, result);
            }
            finally
            {
                connector.Dispose();
                offline.Dispose();
                a.Dispose();
                b.Dispose();
                server.Close();
            }
        }

        /// <summary>
        /// Connects the connector of manager to owner's camera and takes the first count frames, decoded
        /// or as they came.
        /// </summary>
        internal static List<byte[]> ReceiveFrames(DynamicCameraConnector connector, Multimedia.MultimediaSession manager, string owner, int count, bool encoded)
        {
            List<byte[]> frames = new List<byte[]>();
            ManualResetEvent received = new ManualResetEvent(false);
            ConnectResult? result = null;
            connector.ConnectEnded += r => result = r;
            ESBasic.CbGeneric<byte[]> take = frame => { lock (frames) { if (frames.Count < count) frames.Add(frame); if (frames.Count == count) received.Set(); } };
            if (encoded) connector.FrameEncodedReceived += take; else connector.NewFrameReceived += take;
            connector.SetManager(manager);
            connector.BeginConnect(owner);
            Assert.True(received.WaitOne(15000), "frames: " + frames.Count + ", connect: " + result);
            Assert.Equal(ConnectResult.Succeed, result);
            return frames;
        }

        /// <summary>
        /// The column where the stand-in's white bar crosses a frame of the size from top to bottom, or -1.
        /// </summary>
        private static int BarOf(byte[] frame, Size size)
        {
            if (frame == null || frame.Length != size.Width * size.Height * 4) return -1;
            for (int x = 0; x < size.Width; x++)
            {
                bool white = true;
                foreach (int y in new[] { 0, size.Height / 2, size.Height - 1 })
                {
                    for (int c = 0; c < 3; c++) white &= frame[(y * size.Width + x) * 4 + c] >= 224;
                }
                if (white) return x;
            }
            return -1;
        }
    }
}
