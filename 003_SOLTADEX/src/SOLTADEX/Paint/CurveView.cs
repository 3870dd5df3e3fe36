/*
 * A polyline view that keeps its own point array and derives the inherited Rectangle from it. The
 * constructor, the Points setter and Move each recompute the bounds through Refreash after
 * changing the points. Drawing hands the array to the renderer's DrawCurve, and hit testing treats
 * each consecutive pair of points as a segment.
 */
namespace SOLTADEX.Paint
{
    using SOLTADEX.Passive;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class CurveView : BaseRectangleView
    {
        /// <summary>
        /// Starts as two points at the origin, so a default view has one zero-length segment.
        /// </summary>
        private Point[] _Points = new Point[] { new Point(0, 0), new Point(0, 0) };

        [Browsable(false)]
        public System.Collections.Generic.List<Point> Points
        {
            get
            {
                // An empty array reads as null rather than an empty list; otherwise callers get a
                // copy, so editing the returned list does not change the view.
                if (this._Points.Length == 0)
                {
                    return null;
                }
                return new System.Collections.Generic.List<Point>(this._Points);
            }
            set
            {
                // The list is copied into a new array, so later edits to the caller's list do not
                // reach the view.
                this._Points = value.ToArray();
                this.Refreash();
            }
        }

        public CurveView()
        {
        }

        public CurveView(Point[] _points)
        {
            // Cloned so the caller's array and the view do not share points; Move offsets the
            // elements in place.
            this._Points = (Point[]) _points.Clone();
            this.Refreash();
        }

        public override bool Contains(Point pt)
        {
            return this.HitTest(pt);
        }

        public override void Draw(ISysRender g)
        {
            g.DrawCurve(this.LineColor, this._Points, this.LineWidth, this.LineDash);
        }

        public override void Move(int deltX, int deltY)
        {
            for (int i = 0; i < this._Points.Length; i++)
            {
                this._Points[i].Offset(deltX, deltY);
            }
            this.Refreash();
        }

        public override ViewType ViewType =>
            ViewType.Curve;

        /// <summary>
        /// Makes the view's rectangle the bounds of the points, after they changed.
        /// </summary>
        private void Refreash()
        {
            this.Rectangle = ESBasic.Geometry.GeometryHelper.ComputeBounds(this._Points);
        }

        /// <summary>
        /// True when pt lies on, or close to, one of the curve's segments.
        /// </summary>
        private bool HitTest(Point pt)
        {
            // With fewer than two points the loop runs zero times and no point is ever a hit.
            for (int i = 1; i < this._Points.Length; i++)
            {
                if (ViewHelper.PointIsOnLine(this._Points[i - 1], this._Points[i], pt))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
