/*
 * Base view for shapes held as one rectangle, with optional square clamping, four corner handles
 * and rotation zones around the shape. Every assignment goes through the Rectangle setter, which
 * clamps to a square when asked, rebuilds the handle cache and refreshes the base path; Move,
 * Resize and Rotate all commit through it. The DrawOn… methods preview a move or resize on a copy
 * and leave the stored rectangle unchanged. Negative widths or heights from dragging up or left
 * are allowed and are normalised only in Bounds.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using SOLTADEX.Engine.Paint.Common;

namespace SOLTADEX.Engine.Paint.Views
{
    /// <summary>
    /// 基础矩形类
    /// </summary>
    [Serializable]
    public class BaseRectangleView : BaseView
    {
        #region variables
        /// <summary>
        /// May hold a negative width or height; Bounds flips these into a positive rectangle.
        /// </summary>
        private Rectangle m_rectView=new Rectangle();
        private bool m_isSquare=false;
        /// <summary>
        /// Excluded from serialization; it is rebuilt from the rectangle each time the Rectangle
        /// setter runs.
        /// </summary>
        [NonSerialized]
        private RectHotPointCache m_rectangleHotPointCache = new RectHotPointCache();
        #endregion
        #region Properties
        protected Rectangle Rectangle
        {
            get { return m_rectView; }
            set
            {
                // Square mode keeps the smaller side for both, e.g. 30×50 becomes 30×30 and keeps
                // the same top-left corner.
                if (m_isSquare)
                {
                    int rectLength = Math.Min(value.Width, value.Height);
                    value.Width = rectLength;
                    value.Height = rectLength;
                }
                this.m_rectView = value;
                // Handle positions are refreshed on every assignment, so hit tests and handle
                // drawing follow the new rectangle.
                this.m_rectangleHotPointCache.SetHotPointCache(m_rectView, m_rectangleHotPointCache);
                this.GetEredPenGraphicsPath();
            }
        }
        /// <summary>
        /// 矩形四角的控制点的位置,不做序列化
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public RectHotPointCache RectangleHotPointCache
        {
            get
            {                
                return m_rectangleHotPointCache;
            }
        }
        public override bool AllowRotate
        {
            get { return true; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// 基础矩形类
        /// </summary>
        public BaseRectangleView()
        {

        }
        /// <summary>
        /// 基础矩形类
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="isSquare"></param>
        public BaseRectangleView(Rectangle rect,bool isSquare)
        {
            // Initialize writes the rectangle before it stores isSquare, so this first assignment
            // runs under the current m_isSquare value, which is false on a new object.
            Initialize(rect, isSquare);
        }
        #endregion
        #region Methods
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="isSquare"></param>
        public void Initialize(Rectangle rect, bool isSquare)
        {
            this.Rectangle = rect;
            m_isSquare = isSquare;
        }
        #endregion
        #region View Overrides
        /// <summary>
        /// 矩形四角坐标形成的矩形的范围
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                //不考虑箭头的情况
                Rectangle bounds = this.Rectangle;
                //宽度或高度可能小于零，因为当画图区拖动生成对像的时候，生成好的矩形对像，
                //鼠标指针位置有可能是开始点的左上方，因此宽和高为负数
                if (this.Rectangle.Width < 0)
                {
                    // Example: X=100, Width=-40 becomes X=60, Width=40, so the box covers the same
                    // pixels with a positive size.
                    bounds.X += this.Rectangle.Width;
                    bounds.Width = -this.Rectangle.Width;
                }
                if (this.Rectangle.Height < 0)
                {
                    bounds.Y += this.Rectangle.Height;
                    bounds.Height = -this.Rectangle.Height;
                }
                return bounds;
            }
        }
        /// <summary>
        /// 绘图中心
        /// </summary>
        public override Point Center
        {
            get
            {
                // Uses the stored rectangle and integer division, e.g. Left 10 and Right 25 give
                // an X of 17.
                return new Point((m_rectView.Left + m_rectView.Right) / 2, (m_rectView.Top + m_rectView.Bottom) / 2);
            }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public override bool Contains(Point pt)
        {
            //当isSpring为true时，不应该有可以点中的界面
            if (this.IsSpringEvent)
                return false;
            //如果点击在矩形框内,或点击在边线上且选中
            if (this.Bounds.Contains(pt))
            {
                // Anywhere inside the normalised bounds counts as a hit, even if the shape is not
                // selected.
                return true;
            }
            if (this.IsSelected)
            {                
                // A selected shape also counts as hit on a handle or on the cache's own bounds
                // test, which can lie outside the rectangle.
                RectHotPointPosition hpType = m_rectangleHotPointCache.PtHitTest(pt);
                if ((hpType != RectHotPointPosition.NONE) ||
                     m_rectangleHotPointCache.BoundsHitTest(pt))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 画图
        /// </summary>
        /// <param name="g"></param>
        public override void Draw(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawRectangle(this.PenOfView, this.Rectangle);

            if (this.IsSelected)
            {
                if (!IsSpringEvent)
                    this.DrawBoundaryOnSelected(g);
            }
        }

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public override void Move(int deltX, int deltY)
        {
            // Offsetting a copy and assigning it back sends the move through the setter, which
            // rebuilds the handles.
            Rectangle newRect = this.Rectangle;
            newRect.Offset(deltX, deltY);
            this.Rectangle = newRect;
            base.Move(deltX, deltY);
        }
        /// <summary>
        /// 拖动时绘图
        /// </summary>
        /// <param name="g"></param>
        public override void DrawOnMoving(Graphics g, Point start, Point ptNow)
        {
            Rectangle newRect = this.Rectangle;
            // Preview only: the stored rectangle is untouched until Move is called.
            newRect.Offset(ptNow.X-start.X, ptNow.Y-start.Y);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawRectangle(this.PenOfView, newRect);
            if (!IsSpringEvent)
                this.DrawBoundaryOnSelected(g);
        }
        /// <summary>
        /// 缩放时绘图
        /// </summary>
        /// <param name="g"></param>
        public override void DrawOnResizing(IResizeAction action, Graphics g,Point endPt)
        {
            Rectangle newRect = this.Rectangle;
            //变换
            if (action.ActionType == ResizeActionType.HotPoint)
            {
                // The action type decides the cast: hot-point actions are RectHotPoint instances,
                // any other action is treated as a RotateAngle.
                newRect = ComputeNewRectangleOnHotPointIndex(((RectHotPoint)action).HotPointType, endPt);
            }
            else
            {
                newRect = ComputeNewRectangleOnRotate((RotateAngle)action);
            }
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawRectangle(this.PenOfView, newRect);

            if (!IsSpringEvent)
                this.DrawBoundaryOnSelected(g);
        }
        /// <summary>
        /// 画选择的边角
        /// </summary>
        /// <param name="g"></param>
        protected void DrawBoundaryOnSelected(Graphics g)
        {
            Brush brush =new SolidBrush(this.ColorOfView);
            // Uses ColorOfView and disposes the brush once every handle is filled.
            foreach (RectHotPoint hp in this.m_rectangleHotPointCache)
            {
                g.FillRectangle(brush, hp.Rectangle);
            }
            brush.Dispose();
        }
        /// <summary>
        /// 热点测试
        /// </summary>
        /// <param name="pt">点击的位置</param>
        public override IResizeAction HotPointTest(Point pt)
        {
            // Unselected shapes offer no handles or rotation zones.
            if (!IsSelected) return null;
            foreach (RectHotPoint hp in this.m_rectangleHotPointCache)
            {
                if (hp.Rectangle.Contains(pt))
                {
                    return hp;
                }
            }
            Rectangle rotateBound = this.Bounds;
            // X window is from 20 px left of the left-top handle to under 50 px right of the
            // right-bottom handle. Inside it, a Y within 20 px above the top to under 20 px below
            // the bottom gives Vertical. Otherwise the bounds are grown by 50 px on every side and
            // a LEFT result from the base hit test gives Horizontal.
            if (m_rectangleHotPointCache.RectLeftTop.X - pt.X <= 20 && pt.X - m_rectangleHotPointCache.RectRightBottom.X < 50)
            {
                if (this.m_rectangleHotPointCache.RectLeftTop.Y - pt.Y <= 20 && pt.Y - this.m_rectangleHotPointCache.RectRightBottom.Y < 20)
                    return RotateAngle.Vertical;
                rotateBound.X -= 50;
                rotateBound.Y -= 50;
                rotateBound.Width += 100;
                rotateBound.Height += 100;
                if (RectHitTest(pt, rotateBound) == RectHotPointPosition.LEFT)
                    return RotateAngle.Horizontal;
            }
            return null;
        }
        /// <summary>
        /// 缩放
        /// </summary>
        /// <param name="HotIndex"></param>
        /// <param name="endPt"></param>
        public override void Resize(IResizeAction action, Point endPt)
        {
            //变换
            if (action.ActionType == ResizeActionType.HotPoint)
            {
                // Committing through the setter re-applies square clamping and rebuilds the handle
                // cache.
                this.Rectangle = ComputeNewRectangleOnHotPointIndex(((RectHotPoint)action).HotPointType, endPt);
            }
            else
            {
                this.Rectangle = ComputeNewRectangleOnRotate((RotateAngle)action);
            }
        }
        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="angle"></param>
        public override void Rotate(RotateAngle angle)
        {
            this.Rectangle = this.ComputeNewRectangleOnRotate(angle);
        }
        #endregion
    }
}
