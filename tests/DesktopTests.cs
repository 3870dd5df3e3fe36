using System.Drawing;
using System.Threading;
using SOLTADEX.Passive;
using SOLTADEX.Passive.RemoteDesktop;
using SOLTADEX.Server;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class DesktopTests
    {
        /// <summary>
        /// B's access controller, switched by the test; it tells when it was asked.
        /// </summary>
        private class Switch : IAccessController
        {
            public volatile bool Allow = true;
            public AutoResetEvent Asked = new AutoResetEvent(false);

            public bool AllowAccess(string guestID, MultimediaDeviceType type)
            {
                bool allow = this.Allow;
                this.Asked.Set();
                return allow;
            }
        }

        [Fact]
        public void Guest_WatchesTheOwnersScreen_AndMovesItsMouseOnlyWhileTheAccessControllerAllows()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            Switch access = new Switch();
            Multimedia.MultimediaSession b = BehindTheGate.StartSession(server, "B", s => { s.AccessController = access; s.DesktopZoomCoef = 0.25f; s.MaxDesktopFrameRate = 10; });
            Multimedia.MultimediaSession a = BehindTheGate.StartSession(server, "A", null);
            DynamicDesktopConnector connector = new DynamicDesktopConnector();
            // A form of a known colour on B's screen, at (200, 100) and 400x300.
            System.Windows.Forms.Form form = new System.Windows.Forms.Form { BackColor = Color.FromArgb(220, 40, 160), FormBorderStyle = System.Windows.Forms.FormBorderStyle.None, StartPosition = System.Windows.Forms.FormStartPosition.Manual, Bounds = new Rectangle(200, 100, 400, 300) };
            ManualResetEvent shown = new ManualResetEvent(false);
            form.Shown += (s, e) => shown.Set();
            new Thread(() => System.Windows.Forms.Application.Run(form)) { IsBackground = true }.Start();
            try
            {
                Assert.True(shown.WaitOne(5000));
                b.AllowControlDesktop = true;
                ConnectResult result = ConnectResult.ExceptionOccured;
                ManualResetEvent ended = new ManualResetEvent(false);
                connector.ConnectEnded += r => { result = r; ended.Set(); };
                connector.SetManager(a);
                connector.BeginConnect("B");
                Assert.True(ended.WaitOne(10000));
                Assert.Equal(ConnectResult.Succeed, result);
                Assert.True(connector.OwnerAllowControl);

                Bitmap image = null;
                for (int i = 0; i < 100 && image == null; i++)
                {
                    Thread.Sleep(100);
                    image = connector.GetCurrentImage();
                }
                Size screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
                Assert.NotNull(image);
                Assert.Equal(new Size(screen.Width / 4, screen.Height / 4), image.Size);

                connector.SendMouseMove(new Point(10, 20));
                for (int i = 0; i < 50 && System.Windows.Forms.Cursor.Position != new Point(40, 80); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(new Point(40, 80), System.Windows.Forms.Cursor.Position);

                access.Allow = false;
                access.Asked.Reset();
                connector.SendMouseMove(new Point(30, 30));
                Assert.True(access.Asked.WaitOne(5000));
                Thread.Sleep(200);
                Assert.Equal(new Point(40, 80), System.Windows.Forms.Cursor.Position);

                // A's zoom change to the whole screen, whose frames pass 1 MB: A's image takes B's new size, with B's form where it stands and in its colour.
                access.Allow = true;
                connector.ChangeOwnerDesktopZoomCoef(1);
                System.Func<Color, bool> formColour = c => System.Math.Abs(c.R - 220) + System.Math.Abs(c.G - 40) + System.Math.Abs(c.B - 160) <= 8;
                for (int i = 0; i < 100 && (image == null || image.Size != screen || !formColour(image.GetPixel(400, 250))); i++)
                {
                    Thread.Sleep(100);
                    image = connector.GetCurrentImage();
                }
                Assert.Equal(screen, image.Size);
                Assert.True(formColour(image.GetPixel(400, 250)), image.GetPixel(400, 250).ToString());
                Assert.True(server.IsUserOnLine("B"));
            }
            finally
            {
                form.Invoke((System.Action)form.Close);
                connector.Dispose();
                a.Dispose();
                b.Dispose();
                server.Close();
            }
        }
    }
}
