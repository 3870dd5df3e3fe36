using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;
using SOLTADEX.Server;
using Xunit;

namespace SOLTADEX.Tests
{
    // B's camera is the native stand-in's (stubs/NativeMedia), the machine's only one: it offers 640x480,
    // 320x240 and 1280x720, and its frames have a white bar, 8 pixels wide, sweeping over a gradient
    // whose red at (x, y) is (x + y) / 2.
    [Collection("Server")]
    public class CameraTests
    {
        // A panel with no size yet, as 005's WpfCameraPanel before its first picture; it counts the frames drawn.
        private class UnsizedPanel : ICameraPanel
        {
            public int Drawn;
            public event ESBasic.CbGeneric PanelSizeChanged { add { } remove { } }
            public Size PanelSize { get { return Size.Empty; } }
            public System.IntPtr GetWindowHandle() { return System.IntPtr.Zero; }
            public void PrepairRendering(bool useGpu) { }
            public Rectangle Translate4GpuRender(Rectangle rect) { return rect; }
            public void DrawImage(byte[] rgba, Size imgSize, Rectangle dest, VideoParameters para) { Interlocked.Increment(ref this.Drawn); }
        }

        [Fact]
        public void DynamicCameraConnector_ShowsTheOwnersCameraThroughTheServer_AndAConnectToAnOfflineUserFails()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            Multimedia.MultimediaSession b = BehindTheGate.StartSession(server, "bb02", s => s.CameraVideoSize = new Size(480, 360));
            Multimedia.MultimediaSession a = BehindTheGate.StartSession(server, "aa01", null);
            DynamicCameraConnector connector = new DynamicCameraConnector();
            DynamicCameraConnector offline = new DynamicCameraConnector() { WaitOwnerOnlineSpanInSecs = 1 };
            DynamicCameraConnector listener = new DynamicCameraConnector() { JustListen = true };
            UnsizedPanel panel = new UnsizedPanel();
            try
            {
                // A listen-only connector hands on the frames as they came, undecoded.
                Assert.NotEmpty(ReceiveFrames(listener, a, "bb02", 1, true)[0]);
                listener.Disconnect();
                connector.SetViewer(panel);
                List<byte[]> frames = ReceiveFrames(connector, a, "bb02", 2, false);
                // 480x360 is not offered: the camera gives the nearest size, the smaller on a tie.
                Assert.Equal(new Size(320, 240), connector.VideoSize);
                Assert.Equal(new Size(320, 240), b.CameraVideoSize);
                int bar = BarOf(frames[0], connector.VideoSize), nextBar = BarOf(frames[1], connector.VideoSize);
                Assert.True(bar >= 0 && nextBar >= 0 && nextBar != bar);
                for (int x = 0; x < 320; x += 50)
                {
                    if (x < bar || x >= bar + 8) Assert.InRange(frames[0][(100 * 320 + x) * 4 + 2] - (x + 100) / 2, -4, 4);
                }
                // B sets no frame rate: its camera still sends several frames a second.
                int before = panel.Drawn;
                Thread.Sleep(2000);
                Assert.True(panel.Drawn - before >= 5, "frames in 2 s: " + (panel.Drawn - before));
                Assert.Equal(new[] { "aa01" }, b.GetGuests(MultimediaDeviceType.Camera));

                // B's video off stops the frames at A; on again, they come again.
                b.OutputVideo = false;
                Assert.True(SpinWait.SpinUntil(() => !connector.OwnerOutput, 5000));
                Thread.Sleep(500);
                int drawn = panel.Drawn;
                Thread.Sleep(1000);
                Assert.Equal(drawn, panel.Drawn);
                b.OutputVideo = true;
                Assert.True(SpinWait.SpinUntil(() => panel.Drawn > drawn, 5000));

                ManualResetEvent failed = new ManualResetEvent(false);
                b.DeviceErrorOccurred += (type, index, message) => { if (type == MultimediaDeviceType.Camera && index == 1) failed.Set(); };
                b.ChangeCameraDeviceAsyn(1);
                Assert.True(failed.WaitOne(10000));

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
                listener.Dispose();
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
