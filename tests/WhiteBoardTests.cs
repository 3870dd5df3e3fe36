using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SOLTADEX.Paint;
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
    }
}
