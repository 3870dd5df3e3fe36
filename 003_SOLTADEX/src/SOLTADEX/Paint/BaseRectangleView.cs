/*
 * Represents a shape whose geometry is a single Rectangle, and keeps a RectHotPointCache matched
 * to it for hot-point hit tests. Moves go through ChangeLocation and resizes through
 * RectHotPointCache.ChangeHotPoint. Both write the new rectangle back into the cache, so later
 * HotPointTest calls match what is drawn. The moving and resizing previews apply the same
 * arithmetic to a copy of Bounds and leave the view untouched. Initialize must run before the
 * cache is used, because the parameterless constructor leaves it null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLTADEX.Passive;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class BaseRectangleView : BaseView
    {
        Rectangle rect;

        /// <summary>
        /// Not serialized, so a Clone or other deserialized copy has a null cache until Initialize
        /// is called again.
        /// </summary>
        [NonSerialized]
        RectHotPointCache rhpCache = null;

        /// <summary>
        /// Passed to every ChangeHotPoint call, so previews and real resizes apply the same square
        /// flag.
        /// </summary>
        private bool isSquare;

        /// <summary>
        /// Gets or sets the rect.
        /// </summary>
        /// <value>The rect.</value>
        public Rectangle Rectangle
        {
            get { return rect; }
            set { rect = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public RectHotPointCache RectangleHotPointCache
        {
            get { return rhpCache; }
        }

        public override bool AllowRotate
        {
            get
            {
                return true;                
            }
        }

        public BaseRectangleView()
        {
        }

        public BaseRectangleView(Rectangle rect, bool isSquare)
        {
            this.Initialize(rect, isSquare);
        }

        /// <summary>
        /// Builds the hot-point cache from the given rectangle and the base's hot-point color, then
        /// stores the geometry; Move, Resize, ChangeLocation and HotPointTest all dereference that
        /// cache.
        /// </summary>
        public void Initialize(Rectangle rect, bool isSquare)
        {
            rhpCache = new RectHotPointCache(rect, this.Color4HotPoint, isSquare);            
            this.Rectangle = rect;
            this.isSquare = isSquare;            
        }

        public override Rectangle Bounds
        {
            get { return this.Rectangle; }
        }

        public override ViewType ViewType
        {
            get { return ViewType.Rectangle; }
        }

        public override Point Center
        {
            // Integer division truncates: X=10 and Width=5 give a center X of 12.
            get { return new Point(this.Rectangle.X + this.Rectangle.Width / 2, this.Rectangle.Y + this.Rectangle.Height / 2); }
        }

        public override bool Contains(Point pt)
        {
            return this.Rectangle.Contains(pt);
        }

        public override void Draw(ISysRender g)
        {
            g.DrawRectangle(this.LineColor, this.LineWidth,this.LineDash, this.Rectangle);
            // The fill is skipped when FilledColor is Color.Empty, leaving only the outline.
            if (this.FilledColor != Color.Empty)
                g.FillRectangle(this.FilledColor, this.Rectangle);
            // When a canvas boundary is set, it is outlined in the line color, solid, at width 3.
            if (this.CanvasBoundary != null)
                g.DrawRectangle(this.LineColor, 3, false, (Rectangle)this.CanvasBoundary);
        }

        /// <summary>
        /// Shifts the location by the delta and routes through ChangeLocation so the cache follows;
        /// from (10,10) with (5,-3) the rectangle moves to (15,7) and keeps its size.
        /// </summary>
        public override void Move(int deltX, int deltY)
        {
            Rectangle newBounds = this.Bounds;
            newBounds.Location += new Size(deltX, deltY);
            this.ChangeLocation(newBounds.Location);
        }

        public override void DrawOnMoving(ISysRender g, Point start, Point ptNow)
        {
            // Bounds returns a struct copy, so shifting it by ptNow minus start previews the move
            // without changing the view.
            Rectangle bounds = this.Bounds;
            bounds.Location += new Size(ptNow.X - start.X, ptNow.Y - start.Y);
            g.DrawRectangle(this.Color4Moving, 1, false,bounds);
        }

        public override void DrawOnResizing(IResizeAction action, ISysRender g, Point endPt)
        {
            Rectangle rect = this.Bounds;
            // The action is cast back to a rectangle hot-point position, so it is expected to be
            // the value HotPointTest returned.
            RectHotPointPosition hpType = (RectHotPointPosition)action;
            RectHotPointCache.ChangeHotPoint(ref rect, hpType, endPt,isSquare);
            g.DrawRectangle(this.Color4Moving, 1, false, rect);
        }

        protected void DrawBoundaryOnSelected(ISysRender g)
        {
            if (this.Selected)
            {
                g.DrawRectangle(Color.Black, 0.5f, false, this.Rectangle);
            }
        }

        public override IResizeAction HotPointTest(Point pt)
        {
            return this.rhpCache.HotPointTest(pt);
        }

        /// <summary>
        /// Applies the same ChangeHotPoint arithmetic as the preview, then stores the result in
        /// both the rectangle and the cache so the next hit test uses the new corners.
        /// </summary>
        public override void Resize(IResizeAction action, Point endPt)
        {
            RectHotPointPosition hpType = (RectHotPointPosition)action;
            Rectangle rect = this.Rectangle;
            RectHotPointCache.ChangeHotPoint(ref rect, hpType, endPt,isSquare);
            this.Rectangle = rect;
            this.rhpCache.Rect = rect;
           
        }

        public override void Rotate(RotateAngle angle)
        {
            base.Rotate(angle);
            // The base call clears CheckBoundary; the rectangle itself is not changed here, and
            // Rotated subscribers receive the ID and angle.
            if (this.rotated != null)
                this.rotated(this.ID, angle);
        }

        public void ChangeLocation(Point newLoc)
        {
            Rectangle oldRect = this.Rectangle;
            this.Rectangle = new Rectangle(newLoc, oldRect.Size);
            this.rhpCache.Rect = this.Rectangle;
        }       
    }
}
