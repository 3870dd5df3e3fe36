/*
 * A straight line shape held as two endpoints, with an arrow style that sets its ViewType and is
 * passed to the renderer. Move offsets both ends together. DrawOnMoving only previews a drag and
 * leaves the fields alone. Dragging one end goes through an action from HotPointTest, whose index
 * (0 for start, 1 for end) DrawOnResizing and Resize read back. When CheckBoundary is on and a
 * canvas boundary is set, a move, preview or resize that would put a point outside that rectangle
 * is dropped whole rather than clamped.
 */
using ESBasic.Geometry;
using Handles;
using Newtonsoft.Json;
using SOLTADEX.Passive;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Paint
{
    [Serializable]
    public partial class LineView : BaseView
    {
        /// <summary>
        /// The two endpoints are the only geometry stored; Bounds, Center, hit testing and the grip
        /// handles are all worked out from them.
        /// </summary>
        private Point start;
        private Point end;
        private LineArrowStyle lineArrowStyle;

        public Point Start
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {                
                return start;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {                
                start = value;
            }
        }

        public Point End
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {                
                return end;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {                
                end = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LineView(Point pt1, Point pt2)
            : this(pt1, pt2, LineArrowStyle.None)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LineView(Point pt1, Point pt2, LineArrowStyle lineArrowStyle)
        {
            this.start = pt1;
            this.end = pt2;
            this.lineArrowStyle = lineArrowStyle;
        }

        public override ViewType ViewType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                ViewType vt;

                // None maps to Line and Direction to DirectionLine; any other arrow style falls
                // through to BidirectionLine.
                if (LineArrowStyle == LineArrowStyle.None)
                {
                    vt = ViewType.Line;
                    return vt;
                }

                if (LineArrowStyle == LineArrowStyle.Direction)
                {
                    vt = ViewType.DirectionLine;
                    return vt;
                }

                vt = ViewType.BidirectionLine;
                return vt;
            }
        }

        [DisplayName("箭头")]
        [Category("属性")]
        public LineArrowStyle LineArrowStyle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return lineArrowStyle;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                lineArrowStyle = value;
            }
        }

        public override Rectangle Bounds
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GeometryHelper.CreateRectangle(start, end);
            }
        }

        public override Point Center
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Integer division truncates, so start (1,2) and end (4,7) give a center of (2,4).
                return new Point((start.X + end.X) / 2, (start.Y + end.Y) / 2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Contains(Point pt)
        {
            // Whether a point counts as on the line, and with what tolerance, is left entirely to
            // ViewHelper.PointIsOnLine.
            return ViewHelper.PointIsOnLine(start, end, pt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Draw(ISysRender g)
        {
            DrawLine(g, LineColor, start, end, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawLine(ISysRender g, Color color, Point start, Point end, bool isMoving)
        {
            g.DrawLine(color, LineWidth, start, end, LineDash, lineArrowStyle);
            if (Selected && !isMoving)
            {
                Rectangle rect = GripGeometry.GetHandleBounds(this.start);
                Rectangle rect2 = GripGeometry.GetHandleBounds(this.end);
                g.DrawEllipse(Color4HotPoint, rect, 1f, false);
                g.FillEllipse(Color4HotPoint, rect);
                g.DrawEllipse(Color4HotPoint, rect2, 1f, false);
                g.FillEllipse(Color4HotPoint, rect2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Move(int deltX, int deltY)
        {
            // Point is a struct, so these copies can be offset and checked against the canvas
            // without touching the line.
            Point toOffset = this.start;
            Point toOffset2 = this.end;
            toOffset.Offset(deltX, deltY);
            toOffset2.Offset(deltX, deltY);
            if (canvasBoundary.HasValue && CheckBoundary)
            {
                Rectangle rectangle = canvasBoundary.Value;
                // If either shifted endpoint would leave the canvas the whole move is refused, so
                // the line keeps its shape and position.
                if (!rectangle.Contains(toOffset) || !rectangle.Contains(toOffset2))
                {
                    return;
                }
            }
            this.start.Offset(deltX, deltY);
            this.end.Offset(deltX, deltY);
        }
                
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawOnMoving(ISysRender g, Point start, Point ptNow)
        {
            // Here start is the drag origin, not the field, and both ends are shifted by ptNow
            // minus it: dragging from (10,10) to (15,8) shifts each end by (5,-2). The stored
            // fields are not changed.
            Point start2 = this.start;
            Point end = this.end;
            start2.Offset(ptNow.X - start.X, ptNow.Y - start.Y);
            end.Offset(ptNow.X - start.X, ptNow.Y - start.Y);
            if (canvasBoundary.HasValue && CheckBoundary)
            {
                Rectangle rectangle = canvasBoundary.Value;
                if (!rectangle.Contains(start2) || !rectangle.Contains(end))
                {
                    // An out-of-bounds preview draws nothing at all, so the line does not show in
                    // its moving colour.
                    return;
                }
            }
            this.DrawLine(g, this.Color4Moving, start2, end, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IResizeAction HotPointTest(Point pt)
        {
            IResizeAction result;
            // The start handle is tested first, so when both handles overlap on a very short line
            // the start end wins.
            Rectangle rect = GripGeometry.GetHandleBounds(start);
            if (rect.Contains(pt))
            {
                result = new SinglePointResizeAction(this, 0);
                return result;
            }
            Rectangle rect2 = GripGeometry.GetHandleBounds(end);
            if (rect2.Contains(pt))
            {
                result = new SinglePointResizeAction(this, 1);
                return result;
            }
            // Null means the point hit neither handle.
            result = null;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawOnResizing(IResizeAction action, ISysRender g, Point ptNow)
        {
            // The action must be a SinglePointResizeAction, as HotPointTest returns; any other
            // type makes this cast throw.
            SinglePointResizeAction singlePointResizeAction = (SinglePointResizeAction)action;
            // Index 0 previews a new start against the fixed end; any other index previews a new
            // end against the fixed start.
            if (singlePointResizeAction.SinglePointIndex == 0)
            {
                if (CheckBoundary && canvasBoundary.HasValue)
                {
                    Rectangle rectangle = canvasBoundary.Value;
                    // Only the dragged point is checked; the fixed end is drawn as it is.
                    if (!rectangle.Contains(ptNow))
                    {
                        return;
                    }
                }
                this.DrawLine(g, Color4Moving, ptNow, end, true);
                return;
            }
            if (CheckBoundary && canvasBoundary.HasValue)
            {
                Rectangle rectangle = canvasBoundary.Value;
                if (!rectangle.Contains(ptNow))
                {
                    return;
                }
            }
            this.DrawLine(g, Color4Moving, start, ptNow, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Resize(IResizeAction action, Point ptNow)
        {
            // A point outside the canvas is ignored only when CheckBoundary is on and a boundary
            // exists; otherwise the code below sets the endpoint unconditionally.
            if (CheckBoundary)
            {
                if (canvasBoundary.HasValue)
                {
                    Rectangle rectangle = canvasBoundary.Value;
                    if (!rectangle.Contains(ptNow))
                    {
                        return;
                    }
                    else
                    {
                        SinglePointResizeAction singlePointResizeAction2 = (SinglePointResizeAction)action;
                        if (singlePointResizeAction2.SinglePointIndex == 0)
                        {
                            this.start = ptNow;
                            return;
                        }
                        this.end = ptNow;
                        return;
                    }
                }
            }
            // As in the preview, any index other than 0 replaces the end point.
            SinglePointResizeAction singlePointResizeAction3 = (SinglePointResizeAction)action;
            if (singlePointResizeAction3.SinglePointIndex == 0)
            {
                this.start = ptNow;
                return;
            }
            this.end = ptNow;
        }
    }
}
