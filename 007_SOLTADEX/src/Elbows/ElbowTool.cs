/*
 * Elbow connector tool: while the button is held it previews a three-segment stepped line between
 * the press point and the pointer. On release it adds an ElbowView between the press and release
 * points to the page, then zeroes the points.
 */
using System.Drawing;
using SOLTADEX.Paint;
using Tools;

namespace Elbows
{
    internal class ElbowTool : ShapeTool
    {
        public ElbowTool(SOLTADEX.Paint.IPage page, SOLTADEX.Paint.IPaintPanel pp)
            : base(page, pp)
        {

        }


        #region 重载的虚函数

        public override void OnMouseUp(Point p)
        {
            base.OnMouseUp(p);

            // No size check here, so a click without movement still adds a view.
            ElbowView viewer = new ElbowView(startPoint, p);                               
            viewer.LineWidth = this.LineWidth;
            viewer.LineDash = this.LineDash;
            viewer.LineColor = this.LineColor;
            page.NewView(viewer);
               
            paintPanel.Refresh();
            ResetPoints();
        }


        #endregion


        public override void Draw(SOLTADEX.Passive.ISysRender curGraphic)
        {
            while (isPressed)
            {
                // The bend sits at the midpoint x; e.g. start (10,20), end (50,80) gives x = 30: a
                // vertical from (30,20) to (30,80), then horizontal segments out to (50,80) and
                // (10,20).
                int x = (startPoint.X + endPoint.X) / 2;

                curGraphic.DrawLine(this.LineColor, LineWidth, new Point(x, startPoint.Y), new Point(x, endPoint.Y), false, SOLTADEX.Passive.LineArrowStyle.None);

                curGraphic.DrawLine(this.LineColor, LineWidth, new Point(x, endPoint.Y), endPoint, false, SOLTADEX.Passive.LineArrowStyle.None);
                curGraphic.DrawLine(this.LineColor, LineWidth, new Point(x, startPoint.Y), startPoint, false, SOLTADEX.Passive.LineArrowStyle.None);


                break;
            }

        }
    }
}
