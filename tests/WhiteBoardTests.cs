using System.Drawing;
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
    }
}
