/*
 * A straight line segment between two points, with an optional arrow style. Hit testing uses the
 * path that GetEredPenGraphicsPath builds, and Move and Resize rebuild that path after changing an
 * endpoint. When the line is selected, an 8×8 square at each endpoint is its resize handle;
 * HotPointTest reports these as values 0 and 1. Resize and DrawOnResizing use that value to pick
 * the endpoint to move. The DrawOn… methods preview on copies of the points and leave the stored
 * line unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SOLTADEX.Engine.Paint.Common;
namespace SOLTADEX.Engine.Paint.Views
{
    /// <summary>
    /// 直线
    /// </summary>
    [Serializable]
    public class LineView : BaseView
    {
        #region variables
        private Point fromPt=new Point();
        private Point toPt = new Point();
        /// <summary>
        /// Starts from the base class default; the property below sets it without redrawing or
        /// rebuilding the path.
        /// </summary>
        private LineArrowStyle m_LineArrowStyle=BaseView.DefaultLineArrowStyle;
        #endregion
        #region constructors
        /// <summary>
        /// 直线
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        public LineView(Point pt1, Point pt2)
        {
            fromPt = pt1;
            toPt = pt2;
            // Builds the base path from the two points just stored, so hit testing works from
            // construction.
            this.GetEredPenGraphicsPath();
        }
        /// <summary>
        /// 直线
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="_lineArrowStyle"></param>
        public LineView(Point pt1, Point pt2, LineArrowStyle _lineArrowStyle)
        {
            fromPt = pt1;
            toPt = pt2;
            this.GetEredPenGraphicsPath();
            // The arrow style is set after the path is built, so the path does not depend on it.
            this.LineArrowStyle = _lineArrowStyle;
        }
        #endregion
        #region Properties
        /// <summary>
        /// 箭头样式
        /// </summary>
        [System.ComponentModel.Category("属性")]
        [System.ComponentModel.DisplayName("箭头")]
        public LineArrowStyle LineArrowStyle
        {
            set
            {
                this.m_LineArrowStyle = value;
            }
            get
            {
                return m_LineArrowStyle;
            }
        }
        /// <summary>
        /// 四角坐标形成的矩形的范围
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                //不考虑箭头的情况
                Rectangle bounds = new Rectangle();

                // Pads the box 5 px on each side: from (10,20) to (40,5) gives X=5, Y=0, Width=40,
                // Height=25.
                bounds.X = Math.Min(this.fromPt.X, this.toPt.X) - 5;
                bounds.Y = Math.Min(this.fromPt.Y, this.toPt.Y) - 5;
                bounds.Width = Math.Abs(this.fromPt.X - this.toPt.X) + 10;
                bounds.Height = Math.Abs(this.fromPt.Y - this.toPt.Y) + 10;
                return bounds;
            }
        }
        /// <summary>
        /// 绘图中心
        /// </summary>
        public override Point Center
        {
            get
            {
                // Integer midpoint, e.g. (3,0) and (8,0) give (5,0).
                return new Point((fromPt.X + toPt.X) / 2, (fromPt.Y + toPt.Y) / 2);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// 点击
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public override bool Contains(Point pt)
        {
            //当isSpring为true时，不应该有可以点中的界面,除非是已选对象
            if (this.IsSpringEvent)
            {
                // In spring mode only an already selected line can be hit.
                if (!this.IsSelected)
                    return false;
            }
            //如果点击在矩形框内
            //2007-3-31 增加条件，如果该项被选中且画笔已被加粗
            Color saveColor =this.ColorOfView;
            this.ColorOfView = this.ColorOfView;
            // Hit testing depends on the base path covering the pixel, so a click must land on the
            // drawn stroke area, not just inside the padded bounds.
            GraphicsPath path = this.GetEredPenGraphicsPath(); 
            this.ColorOfView = saveColor;
            if (path != null)
            {
                return path.IsVisible(pt);
            }
            // With no path available the line cannot be hit.
            return false;
        }
        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="g"></param>
        public override void Draw(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
 
            //如果不是选中项，则用普通笔绘图
            g.DrawLine(this.PenOfView, this.fromPt, this.toPt);
            //如果有箭头，画箭头
            if (this.LineArrowStyle != LineArrowStyle.None)
            {
                GraphicsPath path;
                // Both solid styles draw the same two-stroke head through DrawArrowHead, in the
                // tracker colour when selected and otherwise in the view colour.
                if (this.LineArrowStyle == LineArrowStyle.SolidEndOutset || this.LineArrowStyle == LineArrowStyle.SolidEndInset)
                {
                    path = LineArrowStyle.CreateArrowCap(13);
                    Brush brush;
                    if (IsSelected)
                    {
                        brush = new SolidBrush(DefaultTrackerColor);
                    }
                    else
                        brush = new SolidBrush(ColorOfView);
                    DrawArrowHead(g, new Pen(brush), fromPt, toPt, true);
                    brush.Dispose();
                }
                if (this.LineArrowStyle == LineArrowStyle.OpenEnd)
                {
                    // The open style draws the 18-unit cap path with PenEredOfView when selected
                    // and PenOfView otherwise.
                    path = LineArrowStyle.CreateArrowCap(18);
                    g.DrawPath(this.IsSelected ? this.PenEredOfView : this.PenOfView, path);
                }
            }
            if (this.IsSelected)
            {
                if (!IsSpringEvent)
                {
                    //绘制2个实心的矩形
                    Brush brush;
                    if (IsSelected)
                    {
                        brush = new SolidBrush(DefaultTrackerColor);
                    }
                    else
                        brush = new SolidBrush(this.ColorOfView);
                    // Each handle is an 8×8 square centred on its endpoint.
                    g.FillRectangle(brush, GetStartOrEndPointRect(fromPt));
                    g.FillRectangle(brush, GetStartOrEndPointRect(toPt));
                    brush.Dispose();
                }
            }
        }
        /// <summary>
        /// 填补其他未改色的漏洞
        /// </summary>
        /// <param name="graph"></param>
        /// <param name="pen"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="IsBig"></param>
        private void DrawArrowHead(Graphics graph, Pen pen, Point p1, Point p2, bool IsBig)
        {
            // Arrow direction is the unit vector from p1 to p2. When dx is 0 it is set to (-1, 0)
            // whatever dy is.
            int dx = p2.X - p1.X, dy = p2.Y - p1.Y;
            double factor = 0.15;
            double cosY, sinY;
            if (dx == 0)
            {
                cosY = -1;

                sinY = 0;
            }
            else
            {
                cosY = dx / Math.Sqrt((double)dx * dx + dy * dy);
                sinY = dy / Math.Sqrt((double)dx * dx + dy * dy);
            }
            int trieWidth = 60;
            // factor becomes 60/600 = 0.1, so each side point is 0.1 × 60 = 6 px from the tip.
            factor = (double)trieWidth / 600;
            Point p;
            if (IsBig)
            {
                // The tip lies 60 px past p2 along the direction, e.g. p2=(100,50) on a horizontal
                // line (cos 1, sin 0) gives a tip at (160,50).
                p = new Point((int)(p2.X + Math.Round(trieWidth * cosY)),
                 (int)(p2.Y + Math.Round(trieWidth * sinY)));
            }
            else
            {
                p = p1;
            }
            // The two side points are 6 px either side of the tip, at right angles to the line:
            // for that tip (160,56) and (160,44), joined to it by two short strokes.
            Point pl = new Point((int)(p.X - factor * trieWidth * sinY),
                (int)(p.Y + factor * trieWidth * cosY));
            Point pr = new Point((int)(p.X + factor * trieWidth * sinY),
                (int)(p.Y - factor * trieWidth * cosY));
            graph.DrawLine(pen, p, pl);

            graph.DrawLine(pen, p, pr);

        }
        #endregion
        #region BaseView methods
        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public override void Move(int deltX, int deltY)
        {
            // Both endpoints move by the same amount, then the path is rebuilt so hit testing
            // follows the new position.
            fromPt.Offset(deltX, deltY);
            toPt.Offset(deltX, deltY);
            //重设GraphicsPath
            this.GetEredPenGraphicsPath();
            base.Move(deltX, deltY);
        }
        /// <summary>
        /// 拖动时绘图
        /// </summary>
        /// <param name="g"></param>
        public override void DrawOnMoving(Graphics g, Point start, Point ptNow)
        {
            int deltaX;
            int deltaY;
            deltaX = ptNow.X - start.X;
            deltaY = ptNow.Y - start.Y;
            Point newFromPt = fromPt;
            newFromPt.Offset(deltaX, deltaY);
            Point newToPt = toPt;
            newToPt.Offset(deltaX, deltaY);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawLine(this.PenOfView, newFromPt, newToPt);
            // During a move preview the handles are drawn whenever spring mode is off, whether or
            // not the line is selected.
            if (!IsSpringEvent)
            {
                //绘制2个实心的矩形
                Brush brush;
                if (IsSelected)
                {
                    brush = new SolidBrush(DefaultTrackerColor);
                }
                else
                    brush = new SolidBrush(this.ColorOfView);
                g.FillRectangle(brush, GetStartOrEndPointRect(newFromPt));
                g.FillRectangle(brush, GetStartOrEndPointRect(newToPt));
                brush.Dispose();
            }
        }

        /// <summary>
        /// 热点测试
        /// </summary>
        /// <param name="pt">点击的位置</param>
        public override IResizeAction HotPointTest(Point pt)
        {
            // Like the rectangle views, only a selected line exposes handles; the start handle is
            // checked before the end handle, so where they overlap the start wins.
            if (!IsSelected) return null;
            //2007-3-20 修改，保持与Rectangle保持一致，里面的点击是要求在图像内
            if (GetStartOrEndPointRect(fromPt).Contains(pt))
                return (ResizeActionType)0;
            else
                if (GetStartOrEndPointRect(toPt).Contains(pt))
                    return (ResizeActionType)1;
            return null;
        }
        /// <summary>
        /// 拖动时绘图
        /// </summary>
        /// <param name="g"></param>
        public override void DrawOnResizing(IResizeAction action, Graphics g, Point ptNow)
        {
            Point newFromPt = this.fromPt;
            Point newToPt = this.toPt;
            // Value 0 moves the start point; any other value moves the end point.
            if (action.Value == 0)
            {
                newFromPt = ptNow;
            }
            else
            {
                newToPt = ptNow;
            }
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawLine(this.PenOfView, newFromPt, newToPt);
            if (!IsSpringEvent)
            {
                //绘制2个实心的矩形
                Brush brush;
                if (IsSelected)
                {
                    brush = new SolidBrush(DefaultTrackerColor);
                }
                else
                    brush = new SolidBrush(this.ColorOfView);
                g.FillRectangle(brush, GetStartOrEndPointRect(newFromPt));
                g.FillRectangle(brush, GetStartOrEndPointRect(newToPt));
                brush.Dispose();
            }
        }

        /// <summary>
        /// 缩放
        /// </summary>
        /// <param name="HotIndex"></param>
        /// <param name="ptNow"></param>
        public override void Resize(IResizeAction action, Point ptNow)
        {
            // Same rule as DrawOnResizing: 0 replaces the start point, anything else the end
            // point; the base path is then rebuilt.
            if (action.Value == 0)
            {
                this.fromPt = ptNow;
            }
            else
            {
                this.toPt = ptNow;
            }
            //重设GraphicsPath
            this.GetEredPenGraphicsPath();
        }
        /// <summary>
        /// 获取起点或终点的矩形框，仅在选中时显示
        /// </summary>
        /// <returns></returns>
        private Rectangle GetStartOrEndPointRect(Point pt)
        {
            // Example: point (50,50) gives the square from (46,46) to (54,54).
            Rectangle result = new Rectangle(pt.X - 4, pt.Y - 4, 8, 8);
            return result;
        }
        #endregion
    }
}
