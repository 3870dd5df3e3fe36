/*
 * Represents a triangle on a drawing canvas. It stores three vertices and derives from them a
 * cached bounding rectangle and three grip rectangles, one per vertex. Setting Points recomputes
 * both caches. After deserialization the non-serialized caches are empty, so the Bounds and
 * HotPoints getters rebuild them on demand. Move and Resize first build a candidate vertex array.
 * If boundary checking is on and any vertex lies outside the canvas boundary, they discard it;
 * otherwise they commit it through Points. DrawOnMoving and DrawOnResizing use the same candidate
 * and check but only draw an outline preview.
 */
using System;
using System.Collections.Generic;
using ESBasic;
using System.Drawing;
using System.ComponentModel;
using ESBasic.Geometry;
using Handles;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 三角形
    /// </summary>
    [Serializable]
    public class TriangleView : BaseView
    {
        /// <summary>
        /// The only serialized geometry: bounds and hotPoints are both derived from these vertices.
        /// </summary>
        private Point[] points;
        /// <summary>
        /// Null after deserialization until the HotPoints getter rebuilds it.
        /// </summary>
        [NonSerialized]
        private Rectangle[] hotPoints;
        /// <summary>
        /// 这个是该View所占用的矩形区域。
        /// </summary>
        [NonSerialized]
        private Rectangle bounds;

        #region 属性
        /// <summary>
        /// 三角形的三个顶点。
        /// </summary>
        [Browsable(false)]
        public List<Point> Points
        {
            get
            {
                // Returns a copy, so editing the returned list cannot change the vertices without
                // going through the setter that refreshes the caches.
                return new List<Point>(points);
            }
            set
            {
                // The vertices must be stored before the caches are computed from them.
                // MakrHotPoints reads indexes 0 to 2, so the list needs at least three points.
                this.points = value.ToArray();
                this.bounds = GeometryHelper.ComputeBounds(this.points);
                this.hotPoints = this.MakrHotPoints(this.points);
            }
        }

        /// <summary>
        /// 获取HotPoints
        /// </summary>
        [Browsable(false)]
        public Rectangle[] HotPoints
        {
            get
            {
                // Lazy rebuild after deserialization, when the non-serialized array comes back
                // null.
                if (this.hotPoints == null)
                {
                    this.hotPoints = MakrHotPoints(points);
                }
                return this.hotPoints;
            }
        }

        /// <summary>
        /// View的边界
        /// </summary>
        [Browsable(false)]
        public override Rectangle Bounds
        {
            get
            {
                // Rectangle.Empty serves as the "not yet computed" marker, which is what a
                // deserialized instance holds.
                if (this.bounds == Rectangle.Empty)
                {
                    this.bounds = GeometryHelper.ComputeBounds(this.points);
                }
                return this.bounds;
            }
        }

        /// <summary>
        /// 中心点
        /// </summary>
        public override Point Center
        {
            get
            {
                // Integer division truncates: bounds at (10,20) sized 7x5 give a center of
                // (13,22).
                return new Point(Bounds.X + Bounds.Width / 2, Bounds.Y + Bounds.Height / 2);
            }
        }

        /// <summary>
        /// 视图类型
        /// </summary>
        public override ViewType ViewType
        {
            get
            {
                return ViewType.Triangle;
            }
        }

        #endregion
        /// <summary>
        /// Leaves points null, so Points must be assigned before drawing, hit testing or moving.
        /// </summary>
        public TriangleView()
        {
            
        }

        /// <summary>
        /// 以三个顶点建立三角形
        /// </summary>
        public TriangleView(Point[] points)
        {
            // Assigns through the property so the bounds and grip caches are built immediately.
            this.Points = new List<Point>(points);
        }

        /// <summary>
        /// 计算出视图的HotPoints
        /// </summary>
        private Rectangle[] MakrHotPoints(Point[] a)
        {
            // Grip index i belongs to vertex i; HotPointTest and the resize methods rely on this
            // matching.
            Rectangle[] hotPoints = new Rectangle[3];
            hotPoints[0] = GripGeometry.GetHandleBounds(a[0]);
            hotPoints[1] = GripGeometry.GetHandleBounds(a[1]);
            hotPoints[2] = GripGeometry.GetHandleBounds(a[2]);

            return hotPoints;
        }
        /// <summary>
        ///  绘制
        /// </summary>
        public override void Draw(SOLTADEX.Passive.ISysRender g)
        {
            g.DrawPolygon(this.LineColor, points, this.LineWidth, this.LineDash);
            g.FillPolygon(this.FilledColor, points);
            // Grips appear only while selected; they are read through HotPoints so a missing cache
            // is rebuilt first.
            if (this.Selected)
            {
                g.DrawEllipse(this.Color4HotPoint, HotPoints[0], 1.0f, false);
                g.FillEllipse(this.Color4HotPoint, HotPoints[0]);

                g.DrawEllipse(this.Color4HotPoint, HotPoints[1], 1.0f, false);
                g.FillEllipse(this.Color4HotPoint, HotPoints[1]);

                g.DrawEllipse(this.Color4HotPoint, HotPoints[2], 1.0f, false);
                g.FillEllipse(this.Color4HotPoint, HotPoints[2]);
            }
        }

        /// <summary>
        /// 测试是否在给定的点上
        /// </summary>
        /// <param name="pt">测试点</param>
        public override bool Contains(Point pt)
        {
            // Hit testing covers the triangle's area, not only its outline.
            Triangle triangle = new Triangle(this.points);
            return triangle.Contains(pt);
        }

        public override void DrawOnMoving(SOLTADEX.Passive.ISysRender g, Point start, Point ptNow)
        {
            // Point is a struct, so offsetting these copies leaves the stored vertices untouched.
            Point[] temp = new Point[3];
            temp[0] = points[0];
            temp[1] = points[1];
            temp[2] = points[2];
            // Delta is the pointer travel since the drag began: start (100,100) and now (110,95)
            // shift every vertex by (10,-5).
            temp[0].Offset(ptNow.X - start.X, ptNow.Y - start.Y);
            temp[1].Offset(ptNow.X - start.X, ptNow.Y - start.Y);
            temp[2].Offset(ptNow.X - start.X, ptNow.Y - start.Y);

            // If any vertex would leave the canvas, nothing is drawn for this pointer position;
            // there is no clamping.
            if (this.CheckBoundary && this.canvasBoundary != null)
            {
                Rectangle imgRect = (Rectangle)canvasBoundary;
                if (!imgRect.Contains(temp[0]) || !imgRect.Contains(temp[1]) || !imgRect.Contains(temp[2])) //表明顶点超出了图纸范围
                {
                    return;
                }
            }

            g.DrawPolygon(this.Color4Moving, temp, this.LineWidth, this.LineDash);
        }

        public override void DrawOnResizing(IResizeAction action, SOLTADEX.Passive.ISysRender g, Point ptNow)
        {
            SinglePointResizeAction hr = (SinglePointResizeAction)action;
            Point[] temp = new Point[3];

            temp[0] = points[0];
            temp[1] = points[1];
            temp[2] = points[2];
            // Only the dragged vertex moves; the other two stay in place.
            temp[hr.SinglePointIndex] = ptNow;

            if (this.CheckBoundary && this.canvasBoundary != null)
            {
                Rectangle imgRect = (Rectangle)canvasBoundary;
                if (!imgRect.Contains(temp[0]) || !imgRect.Contains(temp[1]) || !imgRect.Contains(temp[2])) //表明顶点超出了图纸范围
                {
                    return;
                }
            }

            g.DrawPolygon(this.Color4Moving, temp, this.LineWidth, this.LineDash);
        }

        public override void Move(int deltX, int deltY)
        {
            Point[] temp = new Point[3];
            temp[0] = points[0];
            temp[1] = points[1];
            temp[2] = points[2];

            temp[0].Offset(deltX, deltY);
            temp[1].Offset(deltX, deltY);
            temp[2].Offset(deltX, deltY);

            // A move that would push any vertex off the canvas is dropped entirely, leaving the
            // triangle where it was.
            if (this.CheckBoundary && this.canvasBoundary != null)
            {
                Rectangle imgRect = (Rectangle)canvasBoundary;
                if (!imgRect.Contains(temp[0]) || !imgRect.Contains(temp[1]) || !imgRect.Contains(temp[2])) //表明顶点超出了图纸范围
                {
                    return;
                }
            }

            // Committing through Points also refreshes the bounds and grips.
            Points = new List<Point>(temp);
            
        }

        /// <summary>
        /// 真实的resize
        /// </summary>
        /// <param name="action">resize动作</param>
        /// <param name="ptNow">移动终点位置</param>
        public override void Resize(IResizeAction action, Point ptNow)
        {
            // Expects the action produced by HotPointTest; any other action type causes an invalid
            // cast.
            SinglePointResizeAction sr = (SinglePointResizeAction)action;
            Point[] temp = new Point[3];

            temp[0] = points[0];
            temp[1] = points[1];
            temp[2] = points[2];
            // SinglePointIndex selects which vertex takes the pointer's final position.
            temp[sr.SinglePointIndex] = ptNow;

            if (this.CheckBoundary && this.canvasBoundary != null)
            {
                Rectangle imgRect = (Rectangle)canvasBoundary;
                if (!imgRect.Contains(temp[0]) || !imgRect.Contains(temp[1]) || !imgRect.Contains(temp[2])) //表明顶点超出了图纸范围
                {
                    return;
                }
            }

            Points = new List<Point>(temp);
        }

        /// <summary>
        /// 判断动作
        /// </summary>
        public override IResizeAction HotPointTest(Point pt)
        {
            // All three grips are tested, but the first match in index order wins when grips
            // overlap, as happens when vertices are close together.
            bool isInLT = this.HotPoints[0].Contains(pt);
            bool isInRb = this.HotPoints[1].Contains(pt);
            bool isInRT = this.HotPoints[2].Contains(pt);
            IResizeAction hr;
            if (isInLT)
            {
                hr = new SinglePointResizeAction(this, 0);
            }
            else if (isInRb)
            {
                hr = new SinglePointResizeAction(this, 1);
            }
            else if (isInRT)
            {
                hr = new SinglePointResizeAction(this, 2);
            }
            else
            {
                // Null means the point is on no grip, so no resize starts.
                hr = null;
            }

            return hr;
        }
    }
}
