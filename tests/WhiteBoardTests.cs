using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ESBasic;
using SOLTADEX.Paint;
using SOLTADEX.Passive;
using Xunit;

namespace SOLTADEX.Tests
{
    public class WhiteBoardTests
    {
        [Fact]
        public void CoordinateTransformatter_UndoesScaleThenScroll()
        {
            CoordinateTransformatter transformatter = new CoordinateTransformatter();
            transformatter.Scale = 2;
            transformatter.HScrollValue = 30;
            transformatter.VScrollValue = 10;
            Assert.Equal(new Point(70, 40), transformatter.Translate(new Point(200, 100)));
            Assert.Equal(new Rectangle(70, 40, 50, 25), transformatter.Translate(new Rectangle(200, 100, 100, 50)));

            transformatter.HScrollValue = 0;
            Assert.Equal(new Point(100, 40), transformatter.Translate(new Point(200, 100)));
        }

        [Fact]
        public void Work_ViewAddedOnAPage_ReachesAnotherWorkThroughItsContract()
        {
            Work local = new Work();
            Page page = local.NewPage();
            AddViewContract sent = null;
            local.ViewAdded += (pageID, view) => sent = new AddViewContract { PageID = pageID, View = view };
            string viewID = page.NewView(new RectangleView(new Rectangle(10, 20, 30, 40)));
            Assert.NotNull(viewID);
            Assert.NotNull(sent);

            AddViewContract received;
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, sent);
                stream.Position = 0;
                received = (AddViewContract)new BinaryFormatter().Deserialize(stream);
            }

            Work remote = new Work();
            remote.NewPage();
            remote.OnViewAdded(received.PageID, received.View);
            IView added = remote.GetPage(0).GetView(viewID);
            Assert.NotNull(added);
            Assert.Equal(new Rectangle(10, 20, 30, 40), added.Bounds);
            Assert.IsType<RectangleView>(added);
            Assert.NotNull(added.HotPointTest(new Point(40, 60)));
        }

        [Fact]
        public void Work_RemovingAPageBeforeTheCurrentOne_HereOrFromAnotherUser_KeepsTheCurrentPageAndTellsItsNewIndex()
        {
            Work work = new Work();
            Page first = work.NewPage(), second = work.NewPage(), current = work.NewPage();
            work.NewPage();
            work.SetCurrentPage(2);
            List<int> changed = new List<int>();
            work.CurrentPageIndexChanged += (index, spring) => changed.Add(index);

            work.RemovePage(first.PageID);
            Assert.Same(current, work.CurrentPage);
            Assert.Equal(new[] { 1 }, changed);
            work.OnPageRemoved(second.PageID);
            Assert.Same(current, work.CurrentPage);
            Assert.Equal(new[] { 1, 0 }, changed);
        }

        [Fact]
        public void ViewCanvas_DragWithTheRectangleTool_AddsARectangleToThePage()
        {
            DragPanel panel = new DragPanel();
            ViewCanvas canvas = new ViewCanvas(panel);
            Page page = new Work().NewPage();
            canvas.SetPage(page);
            canvas.SetCurrentViewType(ViewType.Rectangle);

            panel.Drag(new Point(10, 10), new Point(60, 40));

            IView view = Assert.Single(page.GetAllViews());
            Assert.IsType<RectangleView>(view);
            Assert.Equal(new Rectangle(10, 10, 50, 30), view.Bounds);
        }

        [Fact]
        public void Page_ShownOnACanvas_CanStillBeCopiedForSending()
        {
            Page page = new Work().NewPage();
            new ViewCanvas(new DragPanel()).SetPage(page);
            page.NewView(new RectangleView(new Rectangle(10, 20, 30, 40)));

            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, page.CopyAndClearEventHandler());
                stream.Position = 0;
                Assert.Equal(1, ((Page)new BinaryFormatter().Deserialize(stream)).ViewCount);
            }
        }

        /// <summary>A paint panel that only passes a mouse drag on and keeps what is set.</summary>
        private class DragPanel : IPaintPanel
        {
            public event CbGeneric<ISysRender> Paint;
            public event CbGeneric<bool, Point> MouseDown;
            public event CbGeneric<bool, Point> MouseUp;
            public event CbGeneric<Point, bool> MouseMove2;
            public event CbGeneric<int, bool> PreviewKeyDown;
            public event CbGeneric<int> MouseWheel;
            public event CbGeneric SizeChanged;

            public void Drag(Point from, Point to)
            {
                MouseDown(true, from);
                MouseMove2(to, true);
                MouseUp(true, to);
            }

            public int Width { get { return 800; } }
            public int Height { get { return 600; } }
            public Rectangle Bounds { get { return new Rectangle(0, 0, 800, 600); } }
            public bool IsDisposed { get { return false; } }
            public Color BackColor { get; set; }
            public Point AutoScrollPosition { get; set; }
            public Size AutoScrollMinSize { get; set; }
            public SoltadexMatrix Matrix { get; set; } = new SoltadexMatrix();
            public object ParentWindow { get; set; }
            public void ActionOnUI(CbGeneric foo) { foo(); }
            public Point GetCursorPosition() { return Point.Empty; }
            public void SetCursor(SoltadexCursor cursor) { }
            public bool IsCtrlDown() { return false; }
            public ITextEditForm CreateTextEditForm(string text, TextFont font) { return null; }
            public Point PointToScreen(Point p) { return p; }
            public Point PointToClient(Point p) { return p; }
            public void Refresh() { }
            public void ShowMessageBox(string text) { }
            public bool Focus() { return true; }
        }
    }
}
