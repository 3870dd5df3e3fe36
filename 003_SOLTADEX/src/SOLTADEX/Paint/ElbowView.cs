/*
 * A connector drawn as a three-leg polyline from Start to End, shaped by ElbowType. Concise bends
 * at the vertical midpoint, Flexible turns on a vertical line at a stored X, and RollOut goes to
 * 20 units above the smaller of the two Y values. Draw and Contains each rebuild the same corner
 * points, so the hit area follows the drawn legs. Ends are dragged through the handles found by
 * HotPointTest, and Resize and Move keep the turning X in step with the ends.
 */
namespace SOLTADEX.Paint
{
    using SOLTADEX.Paint.Geometry;
    using SOLTADEX.Passive;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class ElbowView : BaseView
    {
        private Point _Start;
        private Point _End;
        /// <summary>
        /// Null until the first Draw, which fixes it at the horizontal middle of the bounds; Resize
        /// also sets it. Contains falls back to the same midpoint while it is null, without storing
        /// it.
        /// </summary>
        private int? _TurningPointCoordinate = null;
        private ElbowType _ElbowType;
        private LineArrowStyle _LineArrowStyle;

        public Point Start
        {
            get
            {
                return this._Start;
            }
            set
            {
                this._Start = value;
            }
        }

        public Point End
        {
            get
            {
                return this._End;
            }
            set
            {
                this._End = value;
            }
        }

        [Browsable(false)]
        public int TurningPointCoordinate
        {
            get
            {
                // Reads 0 while nothing has set the turning X yet, not the midpoint that Draw
                // would use.
                return (this._TurningPointCoordinate ?? 0);
            }
        }

        public ElbowView()
        {
        }

        public ElbowView(Point pt1, Point pt2)
        {
            this._Start = pt1;
            this._End = pt2;
        }

        [Category("属性"), DisplayName("肘的形状")]
        public ElbowType ElbowType
        {
            get
            {
                return this._ElbowType;
            }
            set
            {
                this._ElbowType = value;
            }
        }

        [DisplayName("箭头"), Category("属性")]
        public LineArrowStyle LineArrowStyle
        {
            get
            {
                return this._LineArrowStyle;
            }
            set
            {
                this._LineArrowStyle = value;
            }
        }

        public override ViewType ViewType =>
            ViewType.Elbow;

        public override Rectangle Bounds =>
            Soltadex_Maths.Normalize(this._Start, this._End);
        public override Point Center =>
            new Point((this._Start.X + this._End.X) / 2, (this._Start.Y + this._End.Y) / 2);

        public override void Draw(ISysRender g)
        {
            Rectangle rectangle = Soltadex_Maths.Normalize(this._Start, this._End);
            if (!this._TurningPointCoordinate.HasValue)
            {
                // Fixes the turning X on first draw; e.g. Start (10,0) and End (50,40) give bounds
                // X 10 and width 40, so the turn is at 10 + 20 = 30.
                this._TurningPointCoordinate = new int?(rectangle.X + (rectangle.Width / 2));
            }
            int b = this._TurningPointCoordinate.Value;
            // Concise corners lie on the vertical midpoint, under Start and under End; with Start
            // (10,0) and End (50,40) they are (10,20) and (50,20).
            Point pt = new Point(this._Start.X, this._Start.Y + ((this._End.Y - this._Start.Y) / 2));
            Point point3 = new Point(this._End.X, this._Start.Y + ((this._End.Y - this._Start.Y) / 2));
            // Each of the three cases builds four points, so the indexes below pick the last leg
            // and the first leg.
            Point[] points = null;
            switch (this.ElbowType)
            {
                case ElbowType.Concise:
                    points = new Point[] { this._Start, pt, point3, this._End };
                    break;

                case ElbowType.Flexible:
                    points = new Point[] { this._Start, new Point(b, this._Start.Y), new Point(b, this._End.Y), this._End };
                    break;

                case ElbowType.RollOut:
                {
                    int y = Math.Min(this._Start.Y, this._End.Y) - 0x14;
                    points = new Point[] { this._Start, new Point(this._Start.X, y), new Point(this._End.X, y), this._End };
                    break;
                }
            }
            // The end arrow is drawn along the last leg toward End and the start arrow along the
            // first leg back toward Start; a negative angle in the arrow style draws no arrow.
            this.DrawArrow(g, points[points.Length - 2], points[points.Length - 1], this._LineArrowStyle.EndAngle, false);
            this.DrawArrow(g, points[1], points[0], this._LineArrowStyle.StartAngle, false);
            g.DrawLines(SoltadexRenderer.ConstructPen(this.LineColor, this.LineWidth, this.LineDash, this.LineArrowStyle), points);
        }

        private void DrawArrow(ISysRender render, Point from, Point to, int angle, bool asText)
        {
            if (angle >= 0)
            {
                Matrix matrix = new Matrix();
                Soltadex_Maths.BuildArrowTransform(matrix, from, to, angle, new Point(0, 0), false);
                render.SaveTransform();
                render.MultiplyTransform(matrix);
                if (asText)
                {
                    render.DrawString("→", new Font("arial", (float) this.LineWidth), new SolidBrush(this.LineColor), 1f, 1f);
                }
                else
                {
                    // The head is a triangle 20 long and 10 wide in the transformed coordinates,
                    // with its tip at (20,0).
                    render.FillPolygon(new SolidBrush(this.LineColor), new Point[] { new Point(0x14, 0), new Point(0, 5), new Point(0, -5) });
                }
                render.RestoreTransform();
            }
        }

        public override bool Contains(Point pt)
        {
            Rectangle rectangle = Soltadex_Maths.Normalize(this._Start, this._End);
            // Hit testing checks the three drawn legs: start to pt1, pt1 to pt2 and pt2 to end.
            Point pt1 = new Point(this._Start.X, this._Start.Y + ((this._End.Y - this._Start.Y) / 2));
            Point pt2 = new Point(this._End.X, this._Start.Y + ((this._End.Y - this._Start.Y) / 2));
            if (this.ElbowType == ElbowType.Flexible)
            {
                // Uses the stored turning X if any, otherwise the bounds midpoint Draw would pick,
                // so a view not yet drawn is hit on the same legs it will show.
                int b = this._TurningPointCoordinate ?? (rectangle.X + (rectangle.Width / 2));
                pt1 = new Point(b, this._Start.Y);
                pt2 = new Point(b, this._End.Y);
            }
            else if (this.ElbowType == ElbowType.RollOut)
            {
                int y = Math.Min(this._Start.Y, this._End.Y) - 0x14;
                pt1 = new Point(this._Start.X, y);
                pt2 = new Point(this._End.X, y);
            }
            if (Soltadex_Maths.IsPointOnSegment(this._Start, pt1, pt))
            {
                return true;
            }
            if (Soltadex_Maths.IsPointOnSegment(pt1, pt2, pt))
            {
                return true;
            }
            if (Soltadex_Maths.IsPointOnSegment(pt2, this._End, pt))
            {
                return true;
            }
            return false;
        }

        public override void DrawOnMoving(ISysRender g, Point start, Point ptNow)
        {
            // Shifts the view by the drag offset, draws it there as a preview, then shifts it
            // back, so the stored position is unchanged after the call.
            int deltX = ptNow.X - start.X;
            int deltY = ptNow.Y - start.Y;
            this.Move(deltX, deltY);
            this.Draw(g);
            this.Move(-deltX, -deltY);
        }

        public override IResizeAction HotPointTest(Point pt)
        {
            // Each end has a 6-by-6 handle centred on it; Start is tested first, so where the
            // handles overlap Start wins. Null means no handle was hit.
            Rectangle rect = RectangleHelper.PointToRectangle(this._Start);
            if (rect.Contains(pt))
            {
                ResizeByMoveStart action = new ResizeByMoveStart();
                action.Target = this;
                return action;
            }
            Rectangle rectangle2 = RectangleHelper.PointToRectangle(this._End);
            if (rectangle2.Contains(pt))
            {
                ResizeByMoveEnd action2 = new ResizeByMoveEnd();
                action2.Target = this;
                return action2;
            }
            return null;
        }

        public override void DrawOnResizing(IResizeAction action, ISysRender g, Point ptNow)
        {
            // Both handles are painted half-transparent gray, and the handle being dragged is also
            // painted deep pink at the pointer position.
            Rectangle rect = RectangleHelper.PointToRectangle(this._Start);
            g.FillRectangle(new SolidBrush(Color.FromArgb(0x80, Color.Gray)), rect);
            Rectangle rectangle2 = RectangleHelper.PointToRectangle(this._End);
            g.FillRectangle(new SolidBrush(Color.FromArgb(0x80, Color.Gray)), rectangle2);
            if (action is ResizeByMoveStart)
            {
                rect = RectangleHelper.PointToRectangle(ptNow);
                g.FillRectangle(new SolidBrush(Color.FromArgb(0x80, Color.DeepPink)), rect);
            }
            if (action is ResizeByMoveEnd)
            {
                rectangle2 = RectangleHelper.PointToRectangle(ptNow);
                g.FillRectangle(new SolidBrush(Color.FromArgb(0x80, Color.DeepPink)), rectangle2);
            }
        }

        public override void Resize(IResizeAction action, Point ptNow)
        {
            if (action is ResizeByMoveStart)
            {
                this._Start = ptNow;
                // Moving either end resets the turning X to the midpoint of the two X values,
                // dropping any earlier one; e.g. Start.X 10 and End.X 50 give 30.
                this._TurningPointCoordinate = new int?((this._Start.X + this._End.X) / 2);
            }
            if (action is ResizeByMoveEnd)
            {
                this._End = ptNow;
                this._TurningPointCoordinate = new int?((this._Start.X + this._End.X) / 2);
            }
        }

        public override void Move(int deltX, int deltY)
        {
            this._Start.Offset(deltX, deltY);
            this._End.Offset(deltX, deltY);
            // The turning X shifts with the ends only once set; while null it is still derived
            // from the moved bounds.
            if (this._TurningPointCoordinate.HasValue)
            {
                this._TurningPointCoordinate = new int?(this._TurningPointCoordinate.Value + deltX);
            }
        }
    }
}
