/*
 * Lets the user drag out a square: Draw previews the outline from the start point to the current
 * end point while a drag is in progress, and OnMouseUp turns the released square into a SquareView
 * carrying the tool's line and fill settings.
 */
namespace SquareOutline
{
    /// <summary>
    /// 方块
    /// </summary>
    internal class SquareShape : Tools.ShapeTool
    {
        /// <summary>
        /// 方块
        /// </summary>
        /// <param name="page"></param>
        /// <param name="paint"></param>
        public SquareShape(SOLTADEX.Paint.IPage page, SOLTADEX.Paint.IPaintPanel paint)
            : base(page, paint)
        {
        }


        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="render"></param>
        public override void Draw(SOLTADEX.Passive.ISysRender render)
        {
            if (!isDragging)
            {
                return;
            }
            render.DrawRectangle(LineColor, ESBasic.Geometry.GeometryHelper.CreateSquare(startPoint, endPoint), LineWidth, LineDash);
        }

        /// <summary>
        /// 截获鼠标指针
        /// </summary>
        /// <param name="point"></param>
        public override void OnMouseUp(System.Drawing.Point point)
        {
            base.OnMouseUp(point);

            System.Drawing.Rectangle square = ESBasic.Geometry.GeometryHelper.CreateSquare(startPoint, point);
            // A square narrower or shorter than 10 pixels is treated as a click: the panel is
            // redrawn to clear the preview, nothing is added, and the points are not reset on this
            // path.
            if (square.Width < 10 || square.Height < 10)
            {
                paintPanel.Refresh();
                return;
            }

            // The view takes the square's top-left corner, with square.Width as its single side
            // length.
            SOLTADEX.Paint.SquareView view = new SOLTADEX.Paint.SquareView(new System.Drawing.Point(square.Left, square.Top), square.Width);
            view.LineColor = LineColor;
            view.LineWidth = LineWidth;
            view.FilledColor = FilledColor;
            view.LineDash = LineDash;
            page.NewView(view);
            paintPanel.Refresh();
            ResetPoints();
        }
    }
}
