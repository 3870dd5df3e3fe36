/*
 * Converts between screen points and logical drawing coordinates using a zoom factor and the
 * horizontal and vertical scroll offsets. Translate goes from screen to logical by dividing by
 * Scale and then subtracting the scroll; both AntiTranslate overloads add the scroll and then
 * multiply by Scale, reversing that. The negated scroll offset is cached, and both scroll setters
 * clear the cache so Translate always sees current values.
 */
using System.Drawing;
using ESBasic.Geometry;

namespace SOLTADEX.Engine.Paint.Views
{
    public class CoordinateTransformatter
    {
        private float? scale = default(float?);
        public float Scale
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // An unset scale reads as 1 and is stored on that first read, so a new instance
                // converts with no zoom.
                if (!this.scale.HasValue)//缺省为１
                {
                    this.scale = 1;
                }

                return this.scale.Value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.scale = value;
            }
        }

        private int hScrollValue;
        public int HScrollValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return hScrollValue;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                hScrollValue = value;
                // Clears the cached negated offset, so the next NegativeScrollPosition read
                // rebuilds it from the new value.
                this.negativeScrollPosition = null;
            }
        }

        private int vScrollValue;
        public int VScrollValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return vScrollValue;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                vScrollValue = value;
                // Same cache reset as in HScrollValue, so a vertical scroll change is never
                // missed.
                this.negativeScrollPosition = null;
            }            
        }
        private Point? negativeScrollPosition;
        public Point NegativeScrollPosition
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (!this.negativeScrollPosition.HasValue)
                {
                    // Built only here, from both scroll fields at once; for example, scroll (10,
                    // 5) gives (-10, -5).
                    this.negativeScrollPosition = new Point(-this.hScrollValue, -this.vScrollValue);
                }

                return this.negativeScrollPosition.Value;
            }
        }

        #region 转换算法
        /// <summary>
        /// 得到一个点在绘图层的逻辑坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point Translate(Point pt)
        {
            Point ptNew = pt;

            // Scale is undone before the scroll is subtracted, the reverse of AntiTranslate's
            // order. With Scale 2 and scroll (10, 5), screen (40, 30) becomes (20, 15) and then
            // logical (10, 10).
            ptNew = GeometryHelper.MultiplePoint(ptNew, 1.0f / this.Scale);
            ptNew.Offset(this.NegativeScrollPosition);

            return ptNew;
        }

        /// <summary>
        /// 将一个逻辑坐标转化为屏幕坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Point AntiTranslate(Point pt)
        {
            Point ptNew = pt;

            ptNew.Offset(this.hScrollValue, this.vScrollValue);
            // The scroll is added before scaling, so logical (10, 10) with scroll (10, 5) and
            // Scale 2 becomes (20, 15) and then screen (40, 30).
            ptNew = GeometryHelper.MultiplePoint(ptNew, this.Scale);

            return ptNew;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Rectangle AntiTranslate(Rectangle rect)
        {
            Rectangle rectNew = rect;

            // Offset shifts only the rectangle's location; the size is left to the scaling step
            // that follows.
            rectNew.Offset(this.hScrollValue, this.vScrollValue);
            rectNew = GeometryHelper.MultipleRectangle(rectNew, this.Scale);

            return rectNew;
        }
        #endregion
    }
}
