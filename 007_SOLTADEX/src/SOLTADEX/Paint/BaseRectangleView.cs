/*
 * Implements a rectangular shape as a single Rectangle plus an isSquare flag, with a lazily built
 * RectHotPointCache that supplies the positions of the eight selection handles. Drawing, hit
 * testing, moving, resizing and rotating all work on that rectangle, and the members that change
 * it discard the cache so the next read of RectangleHotPointCache rebuilds it. Resizing runs in
 * three steps: HotPointTest finds the handle under the pointer and returns a RectResizeAction,
 * DrawOnResizing previews the new bounds, and Resize commits them. When CheckBoundary is on and a
 * canvas boundary is set, Move and Resize apply a change only if the new bounds fit wholly inside
 * that boundary; otherwise the shape stays as it was.
 */
namespace SOLTADEX.Paint
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using SOLTADEX.Passive;

    /// <summary>
    /// 矩形视图基类
    /// 所有带矩形属性的图形需继承此类
    /// </summary>
    [Serializable]
    public class BaseRectangleView : BaseView
    {
        /// <summary>
        /// 是否为正方形矩形
        /// </summary>
        bool isSquare = false;

        /// <summary>
        /// 矩形
        /// </summary>
        System.Drawing.Rectangle rectangle;
        /// <summary>
        /// 矩形
        /// </summary>
        public System.Drawing.Rectangle Rectangle
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return rectangle; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set 
            {
                rectangle = value;
                // Discarding the cache makes the handles follow the new rectangle on the next read
                // of RectangleHotPointCache.
                this.rectangleHotPointCache = null;
            }
        }
        
        /// <summary>
        /// 获取 选择块缓存
        /// </summary>
        [Browsable(false)]
        public RectHotPointCache RectangleHotPointCache
        {
            // The cache is built from the rectangle and isSquare values current when it is first
            // read. The backing field is not serialized, so after deserialization it is null and
            // is rebuilt here on first access.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return rectangleHotPointCache ?? (rectangleHotPointCache = new RectHotPointCache(rectangle, isSquare)); }
        }
        /// <summary>
        /// 旋转缓存的选择块
        /// </summary>
        [System.NonSerialized]
        private RectHotPointCache rectangleHotPointCache = null;

        /// <summary>
        /// 是否允许旋转
        /// </summary>
        public override bool AllowRotate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return true; }
        }

        /// <summary>
        /// Leaves the rectangle empty and isSquare false until Initialize or the Rectangle setter
        /// supplies values.
        /// </summary>
        public BaseRectangleView()
        {
        }

        public BaseRectangleView(System.Drawing.Rectangle rect, bool isSquare)
        {
            this.Initialize(rect, isSquare);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="rect">矩形</param>
        /// <param name="isSquare">是否为正方形</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Initialize(System.Drawing.Rectangle rect, bool isSquare)
        {
            // Writes the fields directly without going through the Rectangle setter.
            this.rectangle = rect;
            this.isSquare = isSquare;
        }

        /// <summary>
        /// 获取图形的边界
        /// </summary>
        public override System.Drawing.Rectangle Bounds
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return rectangle; }
        }
        /// <summary>
        /// 视图类型
        /// </summary>
        public override ViewType ViewType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return SOLTADEX.Paint.ViewType.Rectangle; }
        }
        /// <summary>
        /// 图形的几何中心
        /// </summary>
        public override System.Drawing.Point Center
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Integer division truncates, so a rectangle at X=10 with Width=5 has its center X
                // at 12.
                return new System.Drawing.Point(this.rectangle.X + this.rectangle.Width / 2, this.rectangle.Y + this.rectangle.Height / 2);
            }
        }

        /// <summary>
        /// 判断指定的点是否位于图形区域内
        /// </summary>
        /// <param name="pt">点</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool Contains(System.Drawing.Point pt)
        {
            // System.Drawing.Rectangle.Contains includes the left and top edges but not the right
            // and bottom ones, so (0,0,10,10) contains (0,0) but not (10,10).
            return this.rectangle.Contains(pt);
        }

        /// <summary>
        /// 在目标绘图对象上绘图
        /// </summary>
        /// <param name="g">绘图对象</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Draw(ISysRender g)
        {
            g.DrawRectangle(this.LineColor, this.rectangle, this.LineWidth, this.LineDash);
            g.FillRectangle(this.FilledColor, this.rectangle);
            
            // Handles are drawn after the outline and fill so they appear on top of the shape.
            this.DrawBoundaryOnSelected(g);
        }

        /// <summary>
        /// 移动图形
        /// </summary>
        /// <param name="deltX">X轴移动量</param>
        /// <param name="deltY">Y轴移动量</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Move(int deltX, int deltY)
        {
            if (this.CheckBoundary)
            {
                // Rectangle is a struct, so offsetting this copy tests the target position without
                // moving the shape.
                var bounds = this.rectangle;
                bounds.Offset(deltX, deltY);
                // Example: with canvas (0,0,100,100) and rectangle (90,0,10,10), deltX=5 gives
                // (95,0,10,10), which is not contained, so the move is dropped.
                if (!this.canvasBoundary.HasValue || this.canvasBoundary.Value.Contains(bounds))
                {
                    this.rectangle.Offset(deltX, deltY);
                    this.rectangleHotPointCache = null;
                }
            }
            else
            {
                this.rectangle.Offset(deltX, deltY);
                // The cache is cleared only when the rectangle actually moves.
                this.rectangleHotPointCache = null;
            }
        }

        /// <summary>
        /// 在移动过程中被调用
        /// </summary>
        /// <param name="g">绘图对象</param>
        /// <param name="start">起始点</param>
        /// <param name="ptNow">终点</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void DrawOnMoving(ISysRender g, Point start, Point ptNow)
        {
            var bounds = this.rectangle;
            // The preview offset is the total drag distance from start, not an increment, because
            // it is applied to the unmoved rectangle.
            bounds.Offset(ptNow.X - start.X, ptNow.Y - start.Y);
            // A position outside the boundary draws no preview, which matches Move refusing the
            // same offset.
            if (!this.CheckBoundary || !this.canvasBoundary.HasValue || this.canvasBoundary.Value.Contains(bounds))
            {
                g.DrawRectangle(this.Color4Moving, bounds, this.LineWidth, this.LineDash);
            }
        }

        /// <summary>
        /// 在调整大小的过程中被调用
        /// </summary>
        /// <param name="action">调整大小操作</param>
        /// <param name="g">绘图对象</param>
        /// <param name="endPt">终点</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void DrawOnResizing(IResizeAction action, ISysRender g, Point endPt)
        {
            // The cast requires the action to be a RectResizeAction, such as the one HotPointTest
            // returns; any other IResizeAction type throws InvalidCastException.
            var act = (RectResizeAction)action;
            // The cache still describes the rectangle as it was when the drag began, because it is
            // cleared only when Resize commits.
            var bounds = this.RectangleHotPointCache.GetRectangleResized(act.RectHotPointPosition, endPt);
            if (!this.CheckBoundary || !this.canvasBoundary.HasValue || this.canvasBoundary.Value.Contains(bounds))
            {
                g.DrawRectangle(this.Color4Moving, bounds, this.LineWidth, this.LineDash);
            }
        }
        /// <summary>
        /// 图形选中时显示边界框
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void DrawBoundaryOnSelected(ISysRender g)
        {
            //如果被选中,绘制所有选择块
            if (!this.Selected) { return; }

            //角
            var cacheLT = this.RectangleHotPointCache.LeftTop;
            // Each corner handle is drawn as an outlined, filled ellipse; the edge-midpoint
            // handles below use rectangles in the same colour.
            g.DrawEllipse(this.Color4HotPoint, cacheLT, 1.0f, false);
            g.FillEllipse(this.Color4HotPoint, cacheLT);

            var cacheLB = this.RectangleHotPointCache.LeftBot;
            g.DrawEllipse(this.Color4HotPoint, cacheLB, 1.0f, false);
            g.FillEllipse(this.Color4HotPoint, cacheLB);

            var cacheRT = this.RectangleHotPointCache.RightTop;
            g.DrawEllipse(this.Color4HotPoint, cacheRT, 1.0f, false);
            g.FillEllipse(this.Color4HotPoint, cacheRT);

            var cacheRB = this.RectangleHotPointCache.RightBot;
            g.DrawEllipse(this.Color4HotPoint, cacheRB, 1.0f, false);
            g.FillEllipse(this.Color4HotPoint, cacheRB);

            //边中点
            var cacheMT = this.RectangleHotPointCache.TopMid;
            g.DrawRectangle(this.Color4HotPoint, cacheMT, 1.0f, false);
            g.FillRectangle(this.Color4HotPoint, cacheMT);

            var cacheMB = this.RectangleHotPointCache.BotMid;
            g.DrawRectangle(this.Color4HotPoint, cacheMB, 1.0f, false);
            g.FillRectangle(this.Color4HotPoint, cacheMB);

            var cacheLM = this.RectangleHotPointCache.LeftMid;
            g.DrawRectangle(this.Color4HotPoint, cacheLM, 1.0f, false);
            g.FillRectangle(this.Color4HotPoint, cacheLM);

            var cacheRM = this.RectangleHotPointCache.RightMid;
            g.DrawRectangle(this.Color4HotPoint, cacheRM, 1.0f, false);
            g.FillRectangle(this.Color4HotPoint, cacheRM);
        }

        /// <summary>
        /// 点击测试是否相关连选择块
        /// </summary>
        /// <param name="pt">待判定的点</param>
        /// <returns>调整大小操作</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override IResizeAction HotPointTest(Point pt)
        {
            // A null result means the point is on none of the eight handles, and the method
            // returns null.
            var hp = this.RectangleHotPointCache.HitTest(pt);
            if (hp != null)
            {
                // The action carries this view, the handle that was hit and the cursor chosen for
                // it, for use later by DrawOnResizing and Resize.
                return new RectResizeAction(this, hp.Value, RectHotPointCache.GetCursor(hp.Value));
            }
            return null;
        }

        /// <summary>
        /// 调整大小(拉伸)
        /// </summary>
        /// <param name="action">调整大小操作</param>
        /// <param name="endPt">终点</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Resize(IResizeAction action, Point endPt)
        {
            var act = (RectResizeAction)action;
            // This computes the same bounds as the DrawOnResizing preview, so the committed size
            // matches the last preview for the same end point.
            var bounds = this.RectangleHotPointCache.GetRectangleResized(act.RectHotPointPosition, endPt);
            if (CheckBoundary)
            {
                if (!this.canvasBoundary.HasValue || this.canvasBoundary.Value.Contains(bounds))
                {
                    this.rectangle = bounds;
                    // Example: resizing to 40x40 sets isSquare true and 40x41 sets it false; the
                    // rebuilt cache receives the new value.
                    this.isSquare = this.rectangle.Width == this.rectangle.Height;//调整后图形的宽度与高度一定相等才是正方形
                    this.rectangleHotPointCache = null;
                }
            }
            else
            {
                this.rectangle = bounds;
                this.isSquare = this.rectangle.Width == this.rectangle.Height;//调整后图形的宽度与高度一定相等才是正方形
                this.rectangleHotPointCache = null;
            }
        }

        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="angle">角度</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Rotate(RotateAngle angle)
        {
            //旋转90度或270度时将长宽对调
            if (angle == RotateAngle.R90 || angle == RotateAngle.R270)
            {
                var center = this.Center;
                // Width and height are swapped around the current center. Example: (0,0,40,20) has
                // center (20,10) and becomes (10,-10,20,40). Rotate does not apply the canvas
                // boundary test.
                this.rectangle = new System.Drawing.Rectangle(center.X - this.rectangle.Height / 2, center.Y - this.rectangle.Width / 2, this.rectangle.Height, this.rectangle.Width);
                this.rectangleHotPointCache = null;
            }
            // Subscribers are notified for every angle, including those that leave the rectangle
            // unchanged.
            if (this.rotated != null) { this.rotated(this.ID, angle); }
        }

        /// <summary>
        /// 改变矩形视图位置
        /// </summary>
        /// <param name="newLoc">新位置</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeLocation(System.Drawing.Point newLoc)
        {
            // Goes through the Rectangle setter, so the hot-point cache is cleared and the size is
            // kept.
            this.Rectangle = new System.Drawing.Rectangle(newLoc, this.Rectangle.Size);
        }
    }
}
