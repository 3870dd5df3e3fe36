using System.Drawing;

namespace SOLTADEX.Engine.Paint.Views
{
    /// <summary>
    /// Maps between drawing space and the scrolled, zoomed view. Translate scales first and then
    /// subtracts the scroll offset. AntiTranslate adds the scroll offset first and then divides by
    /// the scale.
    /// </summary>
    public class CoordinateTransformatter
    {
        #region 变量

        private float? scale = null;
        /// <summary>
        /// 缩放比例
        /// </summary>
        public float Scale
        {
            get
            {
                // An unset scale behaves as 1.0, meaning no zoom.
                return this.scale.HasValue ? this.scale.Value : 1.0f;
            }
            set
            {
                this.scale = value;
            }
        }

        private int hScrollValue = 0;
        /// <summary>
        /// HScrollBar的滚动条数值。
        /// </summary>
        public int HScrollValue
        {
            get
            {
                return this.hScrollValue;
            }
            set
            {
                this.hScrollValue = value;
            }
        }

        private int vScrollValue = 0;
        /// <summary>
        /// VScrollBar的滚动条数值。
        /// </summary>
        public int VScrollValue
        {
            get
            {
                return this.vScrollValue;
            }
            set
            {
                this.vScrollValue = value;
            }
        }

        private Point? origin = null;

        #endregion

        #region 属性

        /// <summary>
        /// 原点对应的控件视口坐标, 即原来 Visible 的左上角坐标。
        /// </summary>
        public Point NegativeScrollPosition
        {
            get
            {
                return new Point(this.HScrollValue, this.VScrollValue);
            }
        }

        #endregion

        #region 坐标转换
        /// <summary>
        /// 转换。
        /// </summary>
        public Point Translate(Point pt)
        {
            // At scale 1 the float multiply and truncation are skipped, so the mapping is exact.
            if (this.Scale == 1.0f)
            {
                return new Point(pt.X - this.HScrollValue, pt.Y - this.VScrollValue);
            }
            else
            {
                // Example: with scale 2 and HScrollValue 10, drawing X 15 becomes 15×2−10 = 20.
                // The int cast truncates toward zero.
                return new Point((int)(pt.X * this.Scale) - this.HScrollValue, (int)(pt.Y * this.Scale) - this.VScrollValue);
            }
        }

        /// <summary>
        /// 转换。
        /// </summary>
        public Rectangle Translate(Rectangle rect)
        {
            if (this.Scale == 1.0f)
            {
                return new Rectangle(rect.X - this.HScrollValue, rect.Y - this.VScrollValue, rect.Width, rect.Height);
            }
            else
            {
                // The width and height are scaled but not offset by the scroll.
                return new Rectangle((int)(rect.X * this.Scale) - this.HScrollValue, (int)(rect.Y * this.Scale) - this.VScrollValue, (int)(rect.Width * this.Scale), (int)(rect.Height * this.Scale));
            }
        }

        /// <summary>
        /// 转换。
        /// </summary>
        public Point AntiTranslate(Point pt)
        {
            if (this.Scale == 1.0f)
            {
                return new Point(pt.X + this.HScrollValue, pt.Y + this.VScrollValue);
            }
            else
            {
                // This is the inverse of Translate: (20+10)/2 = 15. Truncation on either side can
                // make a round trip drift by a pixel.
                return new Point((int)((pt.X + this.HScrollValue) / this.Scale), (int)((pt.Y + this.VScrollValue) / this.Scale));
            }
        }

        /// <summary>
        /// 转换。
        /// </summary>
        public Rectangle AntiTranslate(Rectangle rect)
        {
            if (this.Scale == 1.0f)
            {
                return new Rectangle(rect.X + this.HScrollValue, rect.Y + this.VScrollValue, rect.Width, rect.Height);
            }
            else
            {
                // The width and height are only divided by the scale, since scrolling does not
                // change size.
                return new Rectangle((int)((rect.X + this.HScrollValue) / this.Scale), (int)((rect.Y + this.VScrollValue) / this.Scale), (int)(rect.Width / this.Scale), (int)(rect.Height / this.Scale));
            }
        } 
        #endregion //坐标转换
    }
}
