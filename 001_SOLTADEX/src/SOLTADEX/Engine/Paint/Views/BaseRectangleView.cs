namespace SOLTADEX.Engine.Paint.Views
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    [Serializable]
    public class BaseRectangleView : BaseView
    {
        #region Others

        #region 私有变量

        /// <summary>
        /// Rectangle hot point cache.
        /// </summary>
        [NonSerialized]
        private RectHotPointCache rectHotPointCache = null;

        /// <summary>
        /// The rectangle.
        /// </summary>
        private Rectangle rectangle;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is square.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is square; otherwise, <c>false</c>.
        /// </value>
        private bool isSquare;
        #endregion

        /// <summary>
        /// Gets or sets the rectangle.
        /// </summary>
        /// <value>
        /// The rectangle.
        /// </value>
        public Rectangle Rectangle
        {
            get { return rectangle; }
            // Any change to the rectangle must clear the hot point cache so handles are rebuilt
            // from the new bounds.
            set { this.rectangle = value;
                this.rectHotPointCache = null;
            }
        }

        #region 扩展属性

        /// <summary>
        /// 该矩形HotPoints的缓存。
        /// </summary>
        /// <value>
        /// The rectangle hot point cache.
        /// </value>
        [System.ComponentModel.Browsable(false)]
        public RectHotPointCache RectangleHotPointCache
        {
            get
            {
                // The cache is rebuilt lazily on first access after it was cleared; the loop body
                // runs at most once.
                while (rectHotPointCache == null)
                {
                    rectHotPointCache = new RectHotPointCache(rectangle, isSquare);
                    return this.rectHotPointCache;
                }
                return this.rectHotPointCache;
            }
        }

        /// <summary>
        /// 重写了该属性返回恒为真。
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow rotate]; otherwise, <c>false</c>.
        /// </value>
        public override bool AllowRotate
        {
            get { return true; }
        }

        /// <summary>
        /// 用来初始化当前Shape视图的方法。
        /// </summary>
        /// <param name="rect">The rect.</param>
        /// <param name="isSquare">if set to <c>true</c> [is square].</param>
        public void Initialize(Rectangle rect, bool isSquare)
        {
            rectangle = rect;
            this.isSquare = isSquare;
        }

        #endregion

        #endregion

        /// <summary>
        /// 重载了该属性。
        /// </summary>
        /// <value></value>
        public override Rectangle Bounds
        {
            get
            {
                return rectangle;
            }
        }

        /// <summary>
        /// 重载了该属性。返加矩形的中心点。
        /// </summary>
        public override Point Center
        {
            // Integer division truncates the centre, for example X=10 and Width=5 give a centre X
            // of 12.
            get { return new Point(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2); }
        }

        /// <summary>
        /// 返回某点是否在该Shape内。
        /// </summary>
        /// <param name="pt">测试点的坐标。</param>
        /// <returns>
        /// 如果点pt在视图区域内，则为true。否则，为false。
        /// </returns>
        public override bool Contains(Point pt)
        {
            return rectangle.Contains(pt);
        }

        /// <summary>
        /// 重写了该方法，直接平移矩形。
        /// </summary>
        /// <param name="deltX">The delt X.</param>
        /// <param name="deltY">The delt Y.</param>
        public override void Move(int deltX, int deltY)
        {
            // The offset is tried on a copy so the rectangle stays unchanged when the move would
            // leave the canvas.
            Rectangle temp = rectangle;
            temp.Offset(deltX, deltY);
            if (CheckBoundary && this.canvasBoundary.HasValue)
            {
                Rectangle canvasRect = canvasBoundary.Value;
                // Contains requires the whole moved rectangle to stay inside the canvas; a move
                // that would push it past an edge is dropped, not clamped.
                if (!canvasRect.Contains(temp))
                {
                    return;
                }
            }
            rectangle.Offset(deltX, deltY);
            // Handle positions depend on the location, so the cache must be dropped after a move.
            this.rectHotPointCache = null;
        }

        /// <summary>
        /// 重新了该方法。
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <returns>
        /// The result.
        /// </returns>
        public override IResizeAction HotPointTest(Point pt)
        {
            while (true)
            {
                RectHotPointPosition? position = RectangleHotPointCache.HitTest(pt);
                if (position.HasValue)
                {
                    return new RectResizeAction(this, position.Value);
                }

                return null;
            }
        }

        /// <summary>
        /// 用指定的拖放动作来重新设置给视图。
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="endPt">The end pt.</param>
        public override void Resize(IResizeAction action, Point endPt)
        {
            // The action is assumed to come from HotPointTest on a rectangle view; any other
            // IResizeAction type throws InvalidCastException.
            RectResizeAction rectAct = (RectResizeAction)action;
            // The resized rectangle comes from the cache built before this change, so the cache is
            // cleared below.
            Rectangle temp = RectangleHotPointCache.GetRectangleResized(rectAct.RectHotPointPosition, endPt);
            while (true)
            {
                if (CheckBoundary)
                {
                    if (this.canvasBoundary.HasValue)
                    {
                        Rectangle canvasRect = this.canvasBoundary.Value;
                        if (!canvasRect.Contains(temp))
                        {
                            // Leaving the loop skips the assignment, so a resize that escapes the
                            // canvas has no effect.
                            break;
                        }
                    }
                }
                this.rectangle = temp;
                this.rectHotPointCache = null;
                // The square flag is derived again after every resize, so the next cache is built
                // with the current shape.
                this.isSquare = rectangle.Width == rectangle.Height;
                return;
            }
        }

        /// <summary>
        /// 支持旋转，但是只支持90或270度的旋转。
        /// </summary>
        /// <param name="angle">顺时针旋转角度。</param>
        public override void Rotate(RotateAngle angle)
        {
            // Only quarter turns swap width and height; other angles leave the rectangle as is but
            // still notify listeners.
            while (angle == RotateAngle.R90 || angle == RotateAngle.R270)
            {
                Point center = Center;
                // Width and height are swapped around the same centre, for example 40x20 at (0,0)
                // with centre (20,10) becomes 20x40 at (10,-10). Odd sizes can shift by one pixel
                // because of integer division.
                rectangle = new Rectangle(center.X - rectangle.Height / 2, center.Y - rectangle.Width / 2, rectangle.Height, rectangle.Width);
                this.rectHotPointCache = null;
                break;
            }

            if (rotated == null)
            {
                return;
            }
            // Listeners are told after the geometry has changed.
            rotated(ID, angle);
        }

        /// <summary>
        /// Changes the location.
        /// </summary>
        /// <param name="newLoc">The new location.</param>
        public void ChangeLocation(Point newLoc)
        {
            // Going through the property setter clears the hot point cache; the move is not
            // checked against the canvas boundary.
            this.Rectangle = new Rectangle(newLoc, this.Rectangle.Size);
        }
    }
}
