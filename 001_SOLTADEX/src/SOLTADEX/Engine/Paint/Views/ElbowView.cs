/*
 * Models an elbow connector: two end points joined by three axis-aligned segments, with the middle
 * leg at a turning coordinate. That coordinate is cached in a nullable field. It is computed
 * lazily as the midpoint of the ends and cleared when the elbow type changes. HotPointTest maps a
 * click to one of three handles (start, end, middle leg) as a SinglePointResizeAction index, and
 * Resize reads that index back to move the matching point. Move shifts the ends and the turning
 * coordinate together, and Contains tests clicks against the same three segments.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;

namespace SOLTADEX.Engine.Paint.Views
{
    [Serializable]
    public class ElbowView : BaseView
    {
        Point start, end;
        /// <summary>
        /// Null means not yet computed; the TurningPointCoordinate getter fills it from start and
        /// end on first read.
        /// </summary>
        int? turningPointCoordinate;
        ElbowType elbowType;
        LineArrowStyle arrowStyle;

        /// <summary>
        /// 肘顶点1的位置
        /// </summary>
        public Point Start
        {
            get { return start; }
            set { start = value; }
        }

        /// <summary>
        /// 肘顶点2的位置
        /// </summary>
        public Point End
        {
            get { return end; }
            set { end = value; }
        }

        /// <summary>
        /// 拐点坐标。当ElbowType = Vertical时，它表示拐点的X坐标；当ElbowType = Horizonal时，它表示拐点的Y坐标
        /// </summary>
        [Browsable(false)]
        public int TurningPointCoordinate
        {
            get 
            {
                // Example: Vertical with start (0,0) and end (100,50) gives (0+100)/2 = 50, so the
                // path runs (0,0), (50,0), (50,50), (100,50).
                if (turningPointCoordinate == null)
                    turningPointCoordinate = (elbowType == ElbowType.Vertical) ? (start.X + end.X) / 2 : (start.Y + end.Y) / 2;

                return (int)turningPointCoordinate;
            }
        }

        /// <summary>
        /// 肘的类型：垂直为 Vertical；水平为 Horizonal
        /// </summary>
        [DisplayName("肘的形状")]
        [Category("属性")]
        public ElbowType ElbowType
        {
            get { return elbowType; }
            set 
            {
                if (value != elbowType)
                {
                    elbowType = value;
                    // Clearing the cache makes the next read recompute along the new axis, since a
                    // stored X value is meaningless as a Y coordinate.
                    turningPointCoordinate = null;
                }
            }
        }

        /// <summary>
        /// 箭头样式
        /// </summary>
        [DisplayName("箭头")]
        [Category("属性")]
        public LineArrowStyle LineArrowStyle
        {
            get { return arrowStyle; }
            set { arrowStyle = value; }
        }


        /// <summary>
        /// 所占矩形区域
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                return ESBasic.Geometry.GeometryHelper.CreateRectangle(start, end);
            }
        }

        /// <summary>
        /// 中心
        /// </summary>
        public override Point Center
        {
            get
            {
                // Midpoint of the two ends; it ignores the turning coordinate, so it can differ
                // from the middle of the drawn leg.
                return new Point((start.X + end.X) / 2, (start.Y + end.Y) / 2);
            }
        }
        /// <summary>
        /// 是否包含该点，常常用于判断点击了哪个图元
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public override bool Contains(Point pt)
        {
            bool beVer = ElbowType == ElbowType.Vertical;
            bool rst = false;
            if (beVer)
            {
                // Vertical: a horizontal leg from start to x = T, a vertical leg at x = T, then a
                // horizontal leg to end; a hit on any of the three counts.
                rst = (PaintProximity.SegmentProximity.IsPointNearSegment(new Point(TurningPointCoordinate, start.Y), start, pt) ||
                    PaintProximity.SegmentProximity.IsPointNearSegment(new Point(TurningPointCoordinate, start.Y), new Point(TurningPointCoordinate, end.Y), pt) ||
                    PaintProximity.SegmentProximity.IsPointNearSegment(new Point(TurningPointCoordinate, end.Y), end, pt));
            }
            else
            {
                // Horizontal is the mirror case, with vertical outer legs and a horizontal middle
                // leg at y = T.
                rst = (PaintProximity.SegmentProximity.IsPointNearSegment(new Point(start.X, TurningPointCoordinate), start, pt) ||
                    PaintProximity.SegmentProximity.IsPointNearSegment(new Point(start.X, TurningPointCoordinate), new Point(end.X, TurningPointCoordinate), pt) ||
                    PaintProximity.SegmentProximity.IsPointNearSegment(new Point(end.X, TurningPointCoordinate), end, pt));
            }

            return rst;
        }

        /// <summary>
        /// 矩形热点测试
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public override IResizeAction HotPointTest(Point pt)
        {
            // Each handle is a 6x6 square centred on its point (radius 3). Start is tested first,
            // so where handles overlap the earlier one wins.
            Rectangle box = HandleGeometry.HandleRectangles.CreateHandleRectangle(this.start);
            if (box.Contains(pt))
            {
                return new SinglePointResizeAction(this, 0);
            }

            box = HandleGeometry.HandleRectangles.CreateHandleRectangle(this.end);
            if (box.Contains(pt))
            {
                return new SinglePointResizeAction(this, 1);
            }


            // The third handle sits on the middle leg, halfway between the ends on the other axis,
            // e.g. (50, 25) for the vertical example above.
            box = (ElbowType == ElbowType.Vertical) ? HandleGeometry.HandleRectangles.CreateHandleRectangle(new Point(TurningPointCoordinate, (start.Y + end.Y) / 2))
                : HandleGeometry.HandleRectangles.CreateHandleRectangle(new Point((start.X + end.X) / 2, TurningPointCoordinate));
            if (box.Contains(pt))
            {
                return new SinglePointResizeAction(this, 2);
            }

            // Null means the point is on no handle.
            return null;
        }
        /// <summary>
        /// 线段拉伸
        /// </summary>
        /// <param name="action"></param>
        /// <param name="ptNow"></param>
        public override void Resize(IResizeAction action, Point ptNow)
        {
            // With boundary checking on, a cursor outside the canvas is ignored and the shape
            // stays as it was.
            if (CheckBoundary && canvasBoundary.HasValue)
            {
                if(!canvasBoundary.Value.Contains(ptNow))
                    return;
            }

            // The cast expects an action produced by HotPointTest; any other IResizeAction type
            // throws InvalidCastException.
            SinglePointResizeAction spAction = (SinglePointResizeAction)action;

            if (spAction.SinglePointIndex == 0)
            {
                // Dragging an end resets T to the midpoint of the new end and the other end,
                // dropping any turning position set earlier through handle 2.
                turningPointCoordinate = (elbowType == ElbowType.Vertical) ? (ptNow.X + end.X) / 2 : (ptNow.Y + end.Y) / 2;
                start = ptNow;
            }
            else if (spAction.SinglePointIndex == 1)
            {
                turningPointCoordinate = (elbowType == ElbowType.Vertical) ? (ptNow.X + start.X) / 2 : (ptNow.Y + start.Y) / 2;
                end = ptNow;
            }
            else
            {
                // Any other index moves only the middle leg: T takes the cursor's X for Vertical
                // or its Y for Horizontal.
                turningPointCoordinate = (elbowType == ElbowType.Vertical) ? ptNow.X : ptNow.Y;
            }
        }

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public override void Move(int deltX, int deltY)
        {
            // The copies are shifted first so the boundary test runs on the would-be positions
            // without touching the real fields.
            Point startCopy = start, endCopy = end;
            startCopy.Offset(deltX, deltY);
            endCopy.Offset(deltX, deltY);

            // Both moved points are checked before anything changes, so a rejected move leaves the
            // shape intact; CheckBoundary gates both the start and the end test.
            if (canvasBoundary.HasValue)
            {
                if (CheckBoundary && (!canvasBoundary.Value.Contains(startCopy) || !canvasBoundary.Value.Contains(endCopy)))
                {
                    return;
                }
            }

            // T is read before the ends move: if it were still null, reading it afterwards would
            // compute it from the shifted ends, and the delta below would then be added twice.
            int tCopy = TurningPointCoordinate;
            start.Offset(deltX, deltY);
            end.Offset(deltX, deltY);
            // Only the axis the turning coordinate lives on receives the delta.
            turningPointCoordinate = (elbowType == ElbowType.Vertical) ? tCopy + deltX : tCopy + deltY;
        }
    }
}
