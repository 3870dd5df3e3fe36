/*
 * Triangle shape stored as a point array, with bounds and center recomputed from the points on
 * every read. Move shifts the points in place and recalculates the hot rects. HotPointTest turns
 * those hot rects into a PolygonResizeAction by corner index. The moving and resizing previews
 * draw shifted or rescaled copies of the points with the line color at alpha 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.ComponentModel;

using SOLTADEX.Passive;
using SOLTADEX.Pen;

namespace SOLTADEX.Paint
{
    [global::System.Serializable]
    public class TriangleView : BaseView
    {
        #region privates


        private System.Drawing.Point[] m_Points;

        [NonSerialized]
        private Rectangle[] m_HotRects = new Rectangle[3];

        [NonSerialized]
        private Rectangle hotPoint1;
        #endregion

        #region publics
        [Browsable(false)]
        public List<Point> Points
        {
            // The getter returns a list copy, so editing it leaves the shape alone. The setter
            // replaces the array without recalculating hot rects.
            get { return m_Points.ToList(); }
            set { m_Points = value.ToArray(); }
        }

        [Browsable(false)]
        public Rectangle[] HotPoints
        {
            get
            {
                return m_HotRects;
            }
        }

        //****************计算边界
        [Browsable(false)]
        public override Rectangle Bounds
        {
            get
            {
                return CalTotalRegion(m_Points);
            }
        }

        public override Point Center
        {
            get
            {
                return GetNewCenter(Bounds);
            }
        }

        public override ViewType ViewType
        {
            get { return ViewType.TriangleView; }
        }

        #endregion

        #region constructors
        public TriangleView()
        {
        }

        public TriangleView(Point[] _points)
        {
            // The caller's array is kept, not copied, so Move later shifts that same array.
            m_Points = _points;
            CalculateHotRects();
        }
        #endregion

        #region privates
        private Rectangle[] CalHotRects(Point[] points)
        {
            Rectangle[] rects = new Rectangle[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                // Each hot rect is a square of side 2*hotRectangleSize centered on its point.
                // Point (10,20) with size 3 gives Rectangle(7,17,6,6).
                rects[i] = new Rectangle(points[i].X - this.hotRectangleSize, points[i].Y - this.hotRectangleSize, this.hotRectangleSize * 2, this.hotRectangleSize * 2);
            }
            return rects;
        }
        #endregion

        public override void Draw(ISysRender g)
        {
            g.DrawPolygon(this.LineColor, this.LineWeight, this.BackColor, m_Points);
            DrawThroughView(g);
        }

        public override bool Contains(Point pt)
        {
            //获得三边方程
            Point point1 = new Point();
            Point point2 = new Point();
            Point point3 = new Point();

            // Only the first three points are used, so at least three must exist.
            point1 = m_Points[0];
            point2 = m_Points[1];
            point3 = m_Points[2];

            // Each d is a cross product that gives the side of pt relative to one edge. The long
            // casts keep the products from overflowing int.
            long d1 = (long)(pt.X - point2.X) * (point1.Y - point2.Y) - (long)(point1.X - point2.X) * (pt.Y - point2.Y);
            long d2 = (long)(pt.X - point3.X) * (point2.Y - point3.Y) - (long)(point2.X - point3.X) * (pt.Y - point3.Y);
            long d3 = (long)(pt.X - point1.X) * (point3.Y - point1.Y) - (long)(point3.X - point1.X) * (pt.Y - point1.Y);

            bool hasNegative = d1 < 0 || d2 < 0 || d3 < 0;
            bool hasPositive = d1 > 0 || d2 > 0 || d3 > 0;

            // pt is inside, or on an edge, when no two signs disagree; zeros are allowed. For
            // (0,0),(4,0),(0,4), pt (1,1) gives 4,8,4 and is inside, while pt (5,5) gives
            // 20,-24,20 and is outside.
            return !(hasNegative && hasPositive);
        }

        public override void DrawOnMoving(ISysRender g, Point start, Point ptNow)
        {
            // The copy is shifted by ptNow minus start, and m_Points is left untouched.
            Point[] points = new Point[m_Points.Length];
            for (int i = 0; i < m_Points.Length; i++)
            {
                points[i].X = m_Points[i].X + ptNow.X - start.X;
                points[i].Y = m_Points[i].Y + ptNow.Y - start.Y;
            }
            g.DrawPolygon(Color.FromArgb(100, this.LineColor), this.LineWeight, this.BackColor, points);
        }

        public override void DrawOnResizing(IResizeAction action, ISysRender g, Point ptNow)
        {
            Rectangle newBounds = new Rectangle();
            ResizeView view = new ResizeView();
            view.view = this;
            view.Resize(action, ptNow);
            newBounds = view.view.Bounds;

            // Zero width would divide by zero in the scaling below, so nothing is drawn.
            if (this.Bounds.Width == 0)
                return;

            Point[] points = new Point[m_Points.Length];
            for (int i = 0; i < m_Points.Length; i++)
            {
                // Each point keeps its relative place inside the bounds. With bounds (0,0,10,10)
                // and new bounds (0,0,20,20), point (5,10) maps to (10,20).
                points[i].X = (int)((m_Points[i].X - this.Bounds.X) / (float)this.Bounds.Width * newBounds.Width + newBounds.X);
                points[i].Y = (int)((m_Points[i].Y - this.Bounds.Y) / (float)this.Bounds.Height * newBounds.Height + newBounds.Y);
            }
            g.DrawPolygon(Color.FromArgb(100, this.LineColor), this.LineWeight, this.BackColor, points);
        }

        public override void Move(int deltX, int deltY)
        {
            for (int i = 0; i < m_Points.Length; i++)
            {
                m_Points[i].X = m_Points[i].X + deltX;
                m_Points[i].Y = m_Points[i].Y + deltY;
            }
            CalculateHotRects();
        }

        public override void Resize(IResizeAction action, Point ptNow)
        {
            ResizeView view = new ResizeView();
            view.view = this;
            view.Resize(action, ptNow);

            return;
        }

        /// <summary>
        /// 作用：计算坐标点是否处于图元所在的区域中
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public override IResizeAction HotPointTest(Point pt)
        {
            // Without HotRectangleTestFlag no corner can be grabbed. Otherwise the first hot rect
            // containing pt yields an action carrying that corner's index.
            if (HotRectangleTestFlag)
            {
                for (int i = 0; i < m_HotRects.Length; i++)
                {
                    if (m_HotRects[i].Contains(pt))
                    {
                        return new PolygonResizeAction(i);
                    }
                }
            }
            return null;
        }
    }
}
