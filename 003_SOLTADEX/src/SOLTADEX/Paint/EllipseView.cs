/*
 * An ellipse view that fills the inherited bounds rectangle, outlined with the shared pen and
 * optionally filled.
 */
namespace SOLTADEX.Paint
{
    using SOLTADEX.Passive;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class EllipseView : BaseRectangleView
    {
        public EllipseView()
        {
        }

        public EllipseView(Rectangle rect)
        {
            base._Bounds = rect;
        }

        public override void Draw(ISysRender g)
        {
            // Nothing is drawn unless width and height both exceed 1 and width is at most 1000;
            // e.g. a box 1 high or 1200 wide is skipped entirely.
            if (((base._Bounds.Width > 1) && (base._Bounds.Height > 1)) && (base._Bounds.Width <= 1000))
            {
                g.DrawEllipse(SoltadexRenderer.ConstructPen(this.LineColor, this.LineWidth, this.LineDash, this.LineArrowStyle), base._Bounds.X, base._Bounds.Y, base._Bounds.Width, base._Bounds.Height);
                if (this.Filled)
                {
                    // The fill is drawn after the outline with the same rectangle, so it paints
                    // over the inner half of the stroke.
                    g.FillEllipse(new SolidBrush(this.FilledColor), base._Bounds.X, base._Bounds.Y, base._Bounds.Width, base._Bounds.Height);
                }
            }
        }

        public override ViewType ViewType =>
            ViewType.Ellipse;
    }
}
