/*
 * Converts between screen points and logical canvas coordinates using a zoom factor and the two
 * scroll offsets. Translate scales by 1/Scale and then subtracts the scroll position.
 * AntiTranslate adds the scroll position back and then multiplies by Scale, which undoes
 * Translate. The negated scroll offset is cached, and setting either scroll value clears the
 * cache.
 */
using SOLTADEX;
using System.Drawing;
using ESBasic;
using ESBasic.Geometry;

namespace SOLTADEX.Paint
{    
    /// <summary>
    /// 坐标转换
    /// 当画布有变小时，要考虑滚动的情况
    /// </summary>
    public class CoordinateTransformatter
    {
        float scale = 1;
        /// <summary>
        /// 比例
        /// </summary>
        public float Scale
        {
            get { return this.scale; }
            set { this.scale = value; }
        }
        int hScrollValue;
        /// <summary>
        /// 水平滚动条的位置
        /// </summary>
        public int HScrollValue
        {
            get { return this.hScrollValue; }
            set { this.hScrollValue = value; negativeScrollPosition = null; }
        }
        int vScrollValue = 0;
        /// <summary>
        /// 垂直滚动条的位置
        /// </summary>
        public int VScrollValue
        {
            get { return this.vScrollValue; }
            set { this.vScrollValue = value; negativeScrollPosition = null; }
        }

        /// <summary>
        /// Built lazily on first read. Either scroll setter resets it to null so the next read
        /// recomputes it. Scale does not reset it, because its value does not involve Scale.
        /// </summary>
        private Point? negativeScrollPosition;
        /// <summary>
        /// 滚动条的位置的负数
        /// </summary>
        public Point NegativeScrollPosition
        {
            get
            {
                if (!this.negativeScrollPosition.HasValue)
                {
                    this.negativeScrollPosition = new Point(-hScrollValue, -vScrollValue);
                }
                return this.negativeScrollPosition.Value;
            }
        }

           
        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public Point Translate(Point pt)
        {
            //缩小为原来的倍
            pt = GeometryHelper.MultiplePoint(pt, 1f / this.Scale);

            // Example, taking MultiplePoint to multiply both coordinates: Scale 2, HScrollValue
            // 10, VScrollValue 20 and pt (100, 60) give (50, 30), then (40, 10). A Scale of 0
            // makes the factor positive infinity.
            pt.Offset(this.NegativeScrollPosition);               

            return pt;
        }

        public Rectangle Translate(Rectangle rect)
        {
            //缩小为原来的倍
            rect = GeometryHelper.MultipleRectangle(rect, 1f / this.Scale);

            rect.Offset(this.NegativeScrollPosition);         

            return rect;
        }

        /// <summary>
        /// 逆向转换：逻辑坐标转为屏幕坐标（先加上滚动位置，再放大）
        /// </summary>
        public Point AntiTranslate(Point pt)
        {
            // Reads the raw scroll fields rather than the cache. The offset must come before
            // scaling because it is in logical units: (40, 10) becomes (50, 30), then (100, 60).
            pt.Offset(this.hScrollValue, this.vScrollValue);
            return GeometryHelper.MultiplePoint(pt, this.Scale);
        }

        /// <summary>
        /// 逆向转换矩形，与点的逆向转换相同
        /// </summary>
        public Rectangle AntiTranslate(Rectangle rect)
        {
            rect.Offset(this.hScrollValue, this.vScrollValue);
            return GeometryHelper.MultipleRectangle(rect, this.Scale);
        }

    }
}
