using System.Reflection;
using System.Threading;
using CPF.Drawing;
using BitmapConversion;
using SOLTADEX.Passive;
using SOLTADEX.Server;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class CpfPanelTests
    {
        [Fact]
        public void BitmapFactory_CreateBitmap_ReadsAFrameOfFourBytesAPixel()
        {
            byte[] frame = { 1, 2, 3, 255, 10, 20, 30, 128 };
            Bitmap bitmap = BitmapFactory.CreateBitmap(frame, 2, 1);
            Assert.Equal(2, bitmap.Width);
            Assert.Equal(1, bitmap.Height);
            byte a, r, g, b;
            using (BitmapLock bits = bitmap.Lock())
            {
                bits.GetPixel(1, 0, out a, out r, out g, out b);
            }
            Assert.Equal(new byte[] { 128, 30, 20, 10 }, new[] { a, r, g, b });
        }

        [Fact]
        public void CameraConnector_ShownInAWindow_DrawsTheFramesOfTheOwnersCameraOnItsPanel()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            Multimedia.MultimediaSession b = BehindTheGate.StartSession(server, "bb02", null);
            Multimedia.MultimediaSession a = BehindTheGate.StartSession(server, "aa01", null);
            SOLTADEX.Linux.CameraConnector connector = new SOLTADEX.Linux.CameraConnector();
            CPF.Controls.Window window = new CPF.Controls.Window { Width = 320, Height = 240 };
            window.Children.Add(connector);
            try
            {
                window.Show();
                connector.Core.SetManager(a);
                ConnectResult result = ConnectResult.Timeout;
                byte[] frame = null;
                Bitmap shown = null;
                ManualResetEvent ended = new ManualResetEvent(false), got = new ManualResetEvent(false);
                connector.ConnectEnded += (owner, r) => { result = r; ended.Set(); };
                connector.Core.NewFrameReceived += data =>
                {
                    // The panel draws each frame before this handler sees it.
                    if (frame == null)
                    {
                        shown = (Bitmap)typeof(SOLTADEX.Linux.CameraPanel).GetField("frame", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(connector.VideoPanel);
                        frame = data;
                        got.Set();
                    }
                };
                connector.BeginConnect("bb02");

                Assert.True(ended.WaitOne(10000));
                Assert.Equal(ConnectResult.Succeed, result);
                Assert.True(got.WaitOne(10000));
                System.Drawing.Size size = connector.Core.VideoSize;
                Assert.Equal(new[] { size.Width, size.Height }, new[] { shown.Width, shown.Height });
                byte pa, pr, pg, pb;
                int last = size.Width * size.Height - 1;
                using (BitmapLock bits = shown.Lock())
                {
                    bits.GetPixel(last % size.Width, last / size.Width, out pa, out pr, out pg, out pb);
                }
                Assert.Equal(new[] { frame[last * 4 + 3], frame[last * 4 + 2], frame[last * 4 + 1], frame[last * 4] }, new[] { pa, pr, pg, pb });
            }
            finally
            {
                connector.Disconnect();
                a.Dispose();
                b.Dispose();
                server.Close();
            }
        }

        [Fact]
        public void DesktopConnector_ShownInAWindow_DrawsTheOwnersScreenOnItsInnerPanel()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            Multimedia.MultimediaSession b = BehindTheGate.StartSession(server, "bb02", s => s.DesktopZoomCoef = 0.25f);
            Multimedia.MultimediaSession a = BehindTheGate.StartSession(server, "aa01", null);
            SOLTADEX.Linux.DesktopConnector connector = new SOLTADEX.Linux.DesktopConnector();
            CPF.Controls.Window window = new CPF.Controls.Window { Width = 320, Height = 240 };
            window.Children.Add(connector);
            try
            {
                window.Show();
                connector.Core.SetManager(a);
                ConnectResult result = ConnectResult.Timeout;
                ManualResetEvent ended = new ManualResetEvent(false);
                connector.ConnectEnded += (owner, r) => { result = r; ended.Set(); };
                connector.BeginConnect("bb02");
                Assert.True(ended.WaitOne(10000));
                Assert.Equal(ConnectResult.Succeed, result);

                FieldInfo bmp = typeof(SOLTADEX.Linux.DesktopInnerPanel).GetField("bmp", BindingFlags.Instance | BindingFlags.NonPublic);
                Bitmap shown = null;
                for (int i = 0; i < 100 && shown == null; i++)
                {
                    Thread.Sleep(100);
                    shown = (Bitmap)bmp.GetValue(connector.VideoPanel.GetInnerPanel());
                }
                System.Drawing.Size screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
                Assert.NotNull(shown);
                Assert.Equal(new[] { screen.Width / 4, screen.Height / 4 }, new[] { shown.Width, shown.Height });
                byte pa, pr, pg, pb;
                using (BitmapLock bits = shown.Lock())
                {
                    bits.GetPixel(shown.Width / 2, shown.Height / 2, out pa, out pr, out pg, out pb);
                }
                System.Drawing.Color pixel = connector.Core.GetCurrentImage().GetPixel(shown.Width / 2, shown.Height / 2);
                Assert.Equal(new[] { pixel.A, pixel.R, pixel.G, pixel.B }, new[] { pa, pr, pg, pb });
            }
            finally
            {
                connector.Disconnect();
                a.Dispose();
                b.Dispose();
                server.Close();
            }
        }

        [Fact]
        public void WhiteBoardConnector_ShownInAWindow_ShowsTheShapeAnotherMemberDraws()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wb" + System.Guid.NewGuid().ToString("N")) + System.IO.Path.DirectorySeparatorChar;
            WhiteBoardServerTests.Board a = new WhiteBoardServerTests.Board(server, "aa01", root);
            Multimedia.MultimediaSession b = BehindTheGate.StartSession(server, "bb02", s => s.CoursewaresRootPath = root);
            BehindTheGate.Share(b);
            SOLTADEX.Linux.WhiteBoardConnector connector = new SOLTADEX.Linux.WhiteBoardConnector();
            try
            {
                ShowAndConnect(connector, b, "room");

                string id = a.Page.NewView(new SOLTADEX.Paint.RectangleView(new System.Drawing.Rectangle(10, 20, 30, 40)));
                SOLTADEX.Paint.ViewCanvas canvas = connector.whiteBoardPresenter.GetCanvas();
                Assert.True(a.WaitFor(() => canvas.CurrentPage.GetView(id) != null));
                Assert.Equal(new System.Drawing.Rectangle(10, 20, 30, 40), canvas.CurrentPage.GetView(id).Bounds);
                Assert.True(connector.whiteBoardPresenter.IsEnabled);

                // A zoom entry tagged 1.5 shows the page at 1.5 times, also where the culture writes 1,5.
                CPF.UIElement zoom = (CPF.UIElement)((CPF.Controls.ContextMenu)typeof(App.Canvas.CanvasEditorPage).GetField("ExtraMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(connector.whiteBoardPresenter)).Items[0];
                zoom.Tag = "1.5";
                System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try { zoom.RaiseEvent(new CPF.Input.MouseButtonEventArgs(), App.Localization.ResourceStringLoader.LoadResourceString(4468)); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
                Assert.Equal(1.5f, ((SOLTADEX.Paint.CoordinateTransformatter)typeof(SOLTADEX.Paint.ViewCanvas).GetField("coordinateTransformatter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(canvas)).Scale);
            }
            finally
            {
                connector.Disconnect();
                a.Close();
                b.Dispose();
                server.Close();
                System.IO.Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Shows the whiteboard connector in a CPF window on the manager and connects it to the board.
        /// </summary>
        internal static void ShowAndConnect(SOLTADEX.Linux.WhiteBoardConnector connector, Multimedia.MultimediaSession manager, string boardID)
        {
            CPF.Controls.Window window = new CPF.Controls.Window { Width = 320, Height = 240 };
            window.Children.Add(connector);
            window.Show();
            connector.ParentWindow = window;
            connector.SetMultimediaManager(manager);
            ConnectResult result = ConnectResult.Timeout;
            ManualResetEvent ended = new ManualResetEvent(false);
            connector.ConnectEnded += (owner, r) => { result = r; ended.Set(); };
            connector.BeginConnect(boardID);
            Assert.True(ended.WaitOne(10000));
            Assert.Equal(ConnectResult.Succeed, result);
        }
    }
}
