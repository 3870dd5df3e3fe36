using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Reflection;
using SOLTADEX.Contracts;
using SOLTADEX.Paint;
using SOLTADEX.Passive;
using SOLTADEX.Passive.WhiteBoard;
using SOLTADEX.Server;
using Signaling;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class WhiteBoardServerTests
    {
        [Fact]
        public void Server_KeepsAGroupsWhiteboard_SoWhatADrawsAndOpensReachesBAndALaterUser()
        {
            IMultimediaServer server = BehindTheGate.StartServer();
            string root = Path.Combine(Path.GetTempPath(), "wb" + System.Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root + "room");
            ((MultimediaServerHost.MultimediaServer)server).CoursewaresRootPath = root;
            Board a = new Board(server, "aa01", root), b = new Board(server, "bb02", root), c = null;
            try
            {
                Page pageA = ((Work)a.Connector.CurrentWork).CurrentPage;
                string rectangle = pageA.NewView(new RectangleView(new Rectangle(10, 20, 30, 40)));
                string ellipse = pageA.NewView(new EllipseView(new Rectangle(50, 60, 70, 80)));
                Assert.True(b.WaitFor(() => b.Page.GetView(ellipse) != null));
                Assert.Equal(new Rectangle(10, 20, 30, 40), b.Page.GetView(rectangle).Bounds);
                Assert.Equal(new Rectangle(50, 60, 70, 80), b.Page.GetView(ellipse).Bounds);
                pageA.RemoveView(rectangle);
                Assert.True(b.WaitFor(() => b.Page.GetView(rectangle) == null));

                // A opens a courseware page: an image in the group's courseware folder.
                new Bitmap(40, 30).Save(root + "room" + Path.DirectorySeparatorChar + "page.png", System.Drawing.Imaging.ImageFormat.Png);
                BlockingCollection<string> loaded = new BlockingCollection<string>();
                a.Client.AddCoursewareProgressHandler((group, total, completed) => loaded.Add(group + " " + total + " " + completed));
                a.Connector.CurrentWork.SetTag(1, new CurrentCoursewareFileInfo("page.png", "aa01").ToTagString());
                Assert.True(b.WaitFor(() => b.Page.BackImage != null));
                Assert.Equal(new Size(40, 30), b.Page.BackImage.Size);
                string notice = null;
                while (notice != "room 2 2" && loaded.TryTake(out notice, 5000)) { }
                Assert.Equal("room 2 2", notice);

                c = new Board(server, "cc03", root);
                Assert.NotNull(c.Page.GetView(ellipse));
                Assert.Null(c.Page.GetView(rectangle));

                // A reply that comes after LoadContent gave up is not taken for the next request's.
                WBOutter outter = (WBOutter)typeof(DynamicWhiteBoardConnector).GetField("currentDisplayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c.Connector);
                outter.Timeout4LoadContent = 0;
                int getWork = c.Client.GetInfoTypes().GetWhiteboardWork;
                Assert.Throws<System.TimeoutException>(() => outter.LoadContent(getWork));
                Assert.True(((System.Threading.ManualResetEvent)typeof(WBOutter).GetField("mreResp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(outter)).WaitOne(5000));
                Assert.Throws<System.TimeoutException>(() => outter.LoadContent(getWork));
            }
            finally
            {
                a.Close();
                b.Close();
                if (c != null)
                {
                    c.Close();
                }
                server.Close();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// A user's whiteboard connector on the board "room", over a manager started behind the gates.
        /// </summary>
        internal class Board : IWhiteBoardPanel
        {
            public Board(IMultimediaServer server, string userID, string root)
            {
                this.session = BehindTheGate.StartSession(server, userID, s => s.CoursewaresRootPath = root);
                this.Client = this.session.GetDeviceClient(MultimediaDeviceType.WhiteBoard);
                this.Connector = new DynamicWhiteBoardConnector(this);
                this.Connector.SetMultimediaManager(this.session);
                BlockingCollection<ConnectResult> ended = new BlockingCollection<ConnectResult>();
                this.Connector.ConnectEnded += (owner, result) => ended.Add(result);
                this.Connector.BeginConnect("room");
                ConnectResult connected;
                Assert.True(ended.TryTake(out connected, 10000));
                Assert.Equal(ConnectResult.Succeed, connected);
            }

            private Multimedia.MultimediaSession session;

            public MultimediaClient Client { get; private set; }

            public DynamicWhiteBoardConnector Connector { get; private set; }

            public Page Page { get { return ((Work)this.Connector.CurrentWork).CurrentPage; } }

            public bool WaitFor(System.Func<bool> done)
            {
                for (int i = 0; i < 100 && !done(); i++)
                {
                    System.Threading.Thread.Sleep(50);
                }
                return done();
            }

            public void Close()
            {
                this.Connector.Dispose();
                this.session.Dispose();
            }

            /// <summary>
            /// Ties the work's events to the connector's WBOutter as its event bridge does with the
            /// real method prefix, a hidden string (28276) that the stand-in leaves as its number.
            /// </summary>
            public void SetWork4CoursewarePanel(string roomID, Work work)
            {
                WBOutter outter = (WBOutter)typeof(DynamicWhiteBoardConnector).GetField("currentDisplayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this.Connector);
                work.ViewAdded += outter.OnViewAdded;
                work.ViewRemoved += outter.OnViewRemoved;
                work.TagChanged += outter.OnTagChanged;
            }

            public WorkSpaceDevice WorkSpaceDevice { get { return null; } }
            public bool IsDisposed { get { return false; } }
            public void ChangeWhiteBoardState(Page page, bool enabled) { }
            public void RefreshWhiteboard() { }
            public void Initialize4CoursewarePanel() { }
            public void DisplayErrorMessage(string msg) { }
        }
    }
}
