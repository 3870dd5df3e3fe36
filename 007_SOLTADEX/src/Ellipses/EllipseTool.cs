/*
 * Ellipse tool: a held drag previews an ellipse in the rectangle spanned by the press point and
 * the pointer. A release commits an EllipseView with the tool's colours, width and dash only when
 * that rectangle is at least 10 by 10.
 */
using System.Drawing;
using SOLTADEX.Paint;
using Tools;

namespace Ellipses
{
    internal class EllipseTool : ShapeTool
    {
        public EllipseTool(SOLTADEX.Paint.IPage page, SOLTADEX.Paint.IPaintPanel pp)
            : base(page, pp)
        {

        }

        #region 重载的虚函数

        public override void OnMouseDown(Point p)
        {
            base.OnMouseDown(p);
        }

        public override void OnMouseUp(Point p)
        {
            base.OnMouseUp(p);
            Rectangle rect = ESBasic.Geometry.GeometryHelper.CreateRectangle(startPoint, p);                
            // Smaller drags, such as an 8 by 40 one, add nothing; the else branch's refresh
            // repaints without the preview, because the base release already cleared isPressed.
            if (rect.Width >= 10 && rect.Height >= 10)
            {
                EllipseView viewer = new EllipseView(rect);
                viewer.LineWidth = this.LineWidth;

                viewer.FilledColor = this.FilledColor;

                viewer.LineDash = this.LineDash;
                viewer.LineColor = this.LineColor;

                page.NewView(viewer);
                    
                paintPanel.Refresh();
                ResetPoints();
            }
            else
            {
                paintPanel.Refresh();
            }

        }

        #endregion


        public override void Draw(SOLTADEX.Passive.ISysRender curGraphic)
        {
            while (isPressed)
            {
                curGraphic.DrawEllipse(this.LineColor, ESBasic.Geometry.GeometryHelper.CreateRectangle(startPoint, endPoint), LineWidth, LineDash);

                break;
            }

        }
    }
}
