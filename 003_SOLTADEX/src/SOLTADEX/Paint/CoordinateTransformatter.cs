/*
 * Maps points and rectangles between logical drawing coordinates and on-screen coordinates for a
 * zoomed, scrolled view. Translate multiplies by Scale and then subtracts the scroll values.
 * AntiTranslate reverses this by adding the scroll values back and dividing by Scale. The
 * rectangle overloads map the top-left and bottom-right corners, then rebuild width and height
 * from them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 坐标变换，用于滚动与缩放
    /// </summary>
    public class CoordinateTransformatter
    {
        public float Scale
        {
            get;
            set;
        }

        public int HScrollValue
        {
            get;
            set;
        }

        public int VScrollValue
        {
            get;
            set;
        }

        public Point NegativeScrollPosition
        {
            get
            {
                Point p = new Point(-this.HScrollValue, -this.VScrollValue);
                return p;
            }
        }

        public Point Translate(Point pt)
        {
            // Convert.ToInt32 rounds to the nearest integer, with ties going to the even one. For
            // example, X=3 at Scale 1.5 gives 4.5, which rounds to 4 before HScrollValue is
            // subtracted.
            Point ret = new Point(System.Convert.ToInt32(pt.X * this.Scale), System.Convert.ToInt32(pt.Y * this.Scale));
            ret.X = ret.X - this.HScrollValue;
            ret.Y = ret.Y - this.VScrollValue;
            return ret;
        }

        public Rectangle Translate(Rectangle rect)
        {
            Point p1 = this.Translate(rect.Location);
            Point p2 = this.Translate(new Point(rect.Right, rect.Bottom));
            return new Rectangle(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
        }

        public Point AntiTranslate(Point pt)
        {
            // The int cast truncates toward zero instead of rounding. So screen X=5, with no
            // scroll at Scale 2, maps back to 2, not 3.
            Point ret = new Point((int)((pt.X + this.HScrollValue) / this.Scale), (int)((pt.Y + this.VScrollValue) / this.Scale));
            return ret;
        }

        public Rectangle AntiTranslate(Rectangle rect)
        {
            Point p1 = this.AntiTranslate(rect.Location);
            Point p2 = this.AntiTranslate(new Point(rect.Right, rect.Bottom));
            return new Rectangle(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
        }
    }
}
