/*
 * Lets the user drag out an isosceles triangle whose base lies at the lower of the two drag points
 * and whose apex sits above the base midpoint. GetTriangle builds the three vertices for both the
 * preview in Draw and the final shape in OnMouseUp. OnMouseUp adds a TriangleView with the tool's
 * line and fill settings once every side is long enough.
 */
namespace TriangleOutline
{
    /// <summary>
    /// 三角形
    /// </summary>
    internal class TriangleShape : Tools.ShapeTool
    {
        /// <summary>
        /// 三角形
        /// </summary>
        /// <param name="page"></param>
        /// <param name="paint"></param>
        public TriangleShape(SOLTADEX.Paint.IPage page, SOLTADEX.Paint.IPaintPanel paint)
            : base(page, paint)
        {
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="render"></param>
        public override void Draw(SOLTADEX.Passive.ISysRender render)
        {
            // Unlike the square, the outline is previewed from press to release (isPressed is
            // true while the button is held), not only once the cursor has moved.
            if (!isPressed)
            {
                return;
            }
            System.Drawing.Point[] triangle = GetTriangle(startPoint, endPoint);
            render.DrawPolygon(LineColor, triangle, LineWidth, LineDash);
        }

        /// <summary>
        /// 截获鼠标指针
        /// </summary>
        /// <param name="point"></param>
        public override void OnMouseUp(System.Drawing.Point point)
        {
            base.OnMouseUp(point);

            System.Drawing.Point[] originalTriangle = GetTriangle(startPoint, point);

            // Each side is measured as the sum of its horizontal and vertical offsets and must
            // reach 6. A shorter side returns without adding a view, refreshing the panel or
            // resetting the points. For a drag from (10,10) to (14,11), the vertices are (10,11),
            // (14,11) and (12,10), so this first side measures 2+1=3 and the triangle is dropped.
            int widthLength1 = System.Math.Abs(originalTriangle[0].X - originalTriangle[2].X) + System.Math.Abs(originalTriangle[0].Y - originalTriangle[2].Y);
            if (widthLength1 < 6)
            {
                return;
            }
            int widthLength2 = System.Math.Abs(originalTriangle[2].X - originalTriangle[1].X) + System.Math.Abs(originalTriangle[2].Y - originalTriangle[1].Y);
            if (widthLength2 < 6)
            {
                return;
            }

            int lengthWidth = System.Math.Abs(originalTriangle[0].X - originalTriangle[1].X) + System.Math.Abs(originalTriangle[0].Y - originalTriangle[1].Y);
            if (lengthWidth < 6)
            {
                return;
            }

            SOLTADEX.Paint.TriangleView view = new SOLTADEX.Paint.TriangleView(originalTriangle);
            view.LineColor = LineColor;
            view.LineWidth = LineWidth;
            view.FilledColor = FilledColor;
            view.LineDash = LineDash;
            page.NewView(view);
            paintPanel.Refresh();
            ResetPoints();
        }

        System.Drawing.Point[] GetTriangle(System.Drawing.Point point1, System.Drawing.Point point2)
        {
            // tipY takes the smaller Y (higher on screen) for the apex and raiseY the larger one
            // for the base. For example, points (10,50) and (30,20) give (10,50), (30,50) and apex
            // (20,20).
            int tipY = point1.Y;
            tipY = point2.Y < tipY ? point2.Y : tipY;
            int raiseY = point1.Y;
            raiseY = point2.Y < raiseY ? raiseY : point2.Y;

            System.Drawing.Point[] newTriangle = new System.Drawing.Point[3];
            newTriangle[0] = new System.Drawing.Point(point1.X, raiseY);
            newTriangle[1] = new System.Drawing.Point(point2.X, raiseY);

            // Integer division drops the fraction when the X sum is odd, so (11+20)/2 gives apex X
            // 15.
            newTriangle[2] = new System.Drawing.Point((point1.X + point2.X) / 2, tipY);

            return newTriangle;
        }
    }
}
