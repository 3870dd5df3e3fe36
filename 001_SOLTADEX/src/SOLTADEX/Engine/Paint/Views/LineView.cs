/*
 * Models a straight line between two endpoints that can be hit-tested, moved and reshaped by
 * dragging either end, with optional canvas bounds enforced. Bounds and Center are computed on
 * demand from the start and end fields, so setting Start or End changes them at once. HotPointTest
 * returns a resize action carrying endpoint index 0 or 1, and Resize later uses that index to pick
 * which endpoint follows the pointer.
 */
using System;
using System.Linq;
using System.ComponentModel;

using System.Drawing;
using ESBasic;
using ESBasic.Geometry;
using HandleGeometry;
using SOLTADEX.Engine.Paint.Views;


namespace SOLTADEX.Engine.Paint.Views
{
    [Serializable]
    public partial class LineView : BaseView
    {
        public LineView(System.Drawing.Point pt1, System.Drawing.Point pt2)
            : this(pt1, pt2, LineArrowStyle.None)
        {
        }

        /// <summary>
        /// These two points are the only geometry the view stores.
        /// </summary>
        private Point start, end; //起止点

      

        private LineArrowStyle style;
        [Category("属性"), DisplayName("箭头")]
        public LineArrowStyle LineArrowStyle
        {
            get { return style; }
            set { style = value; }
        }

        #region IView 成员

        public override Rectangle Bounds
        {
            get { return GeometryHelper.CreateRectangle(start, end); }
        }

        public override Point Center
        {
            get
            {
                // Integer division truncates, so endpoints (1,0) and (4,0) give a center of (2,0).
                return new Point((start.X + end.X) / 2, (start.Y + end.Y) / 2);
            }
        }

        public override bool Contains(Point pt)
        {            
            return PaintProximity.SegmentProximity.IsPointNearSegment(start, end, pt);
        }

        public override void Move(int deltX, int deltY)
        {
            // Offsetting copies first lets the boundary check reject the move before either stored
            // endpoint changes, so the line is never left half moved.
            Point p1 = start;
            Point p2 = end;

            p1.Offset(deltX, deltY);
            p2.Offset(deltX, deltY);

            if (this.CheckBoundary)
            {
                if (this.canvasBoundary.HasValue)
                {
                    Rectangle rect = this.canvasBoundary.Value;
                    if (!rect.Contains(p1) || !rect.Contains(p2))
                    {
                        return;
                    }
                }
            }


            start.Offset(deltX, deltY);
            end.Offset(deltX, deltY);

        }

        public Point Start
        {
            get { return start; }
            set { start = value; }
        }

        public Point End
        {
            get { return end; }
            set { end = value; }
        }

        public override IResizeAction HotPointTest(Point pt)
        {
            // Start is tested before end, so where the two handle rectangles overlap on a very
            // short line, the start point wins.
            Rectangle rect1 = HandleRectangles.CreateHandleRectangle(start);
            if (rect1.Contains(pt))
            {
                return new SinglePointResizeAction(this, 0);
            }

            Rectangle rect2 = HandleRectangles.CreateHandleRectangle(end);
            if (rect2.Contains(pt))
            {
                return new SinglePointResizeAction(this, 1);
            }
            else
            {
                return null;
            }
        }

        public override void Resize(IResizeAction action, Point ptNow)
        {
            // Only the new pointer position is checked against the canvas; a position outside it
            // leaves the line unchanged.
            if (this.CheckBoundary)
            {
                if (this.canvasBoundary.HasValue)
                {
                    Rectangle rect = this.canvasBoundary.Value;
                    if (!rect.Contains(ptNow))
                    {
                        return;
                    }
                }
            }

            // The cast expects an action from HotPointTest; any index other than 0 moves the end
            // point.
            SinglePointResizeAction singlePointAction = (SinglePointResizeAction)action;
            if (singlePointAction.SinglePointIndex == 0)
            {
                start = ptNow;
            }
            else
            {
                end = ptNow;
            }
        }

        #endregion
    }
}
