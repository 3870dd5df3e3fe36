/*
 * Converts between SOLTADEX cursor values and WPF cursors, and between System.Drawing and WPF
 * points, rectangles, colors and brushes. Every method is static, keeps no state and builds a new
 * value from its input, so the calls can come in any order.
 */
using ESBasic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SOLTADEX.Passive;

namespace App.Rendering.Converters
{
    class GeometryConverter
    {
        /// <summary>
        /// Compares c against each known cursor in turn and returns the first WPF match; any value
        /// not listed falls through to the Arrow cursor, the same result as ArrowCursor.
        /// </summary>
        public static System.Windows.Input.Cursor ToWpfCursor(SoltadexCursor c)
        {
            #region
            if (c == SoltadexCursor.ArrowCursor)
                return System.Windows.Input.Cursors.Arrow;
            if (c == SoltadexCursor.CrossCursor)
                return System.Windows.Input.Cursors.Cross;
            if (c == SoltadexCursor.HandPointingCursor)
                return System.Windows.Input.Cursors.Hand;
            if (c == SoltadexCursor.HelpCursor)
                return System.Windows.Input.Cursors.Help;
            if (c == SoltadexCursor.IBeamCursor)
                return System.Windows.Input.Cursors.IBeam;
            if (c == SoltadexCursor.WaitCursor)
                return System.Windows.Input.Cursors.Wait;
            if (c == SoltadexCursor.PenCursor)
                return System.Windows.Input.Cursors.Pen;
            if (c == SoltadexCursor.SizeAllCursor)
                return System.Windows.Input.Cursors.SizeAll;
            if (c == SoltadexCursor.SizeNESWCursor)
                return System.Windows.Input.Cursors.SizeNESW;
            if (c == SoltadexCursor.SizeNSCursor)
                return System.Windows.Input.Cursors.SizeNS;
            if (c == SoltadexCursor.SizeNWSECursor)
                return System.Windows.Input.Cursors.SizeNWSE;
            if (c == SoltadexCursor.SizeWECursor)
                return System.Windows.Input.Cursors.SizeWE;
            return System.Windows.Input.Cursors.Arrow;
            #endregion
        }

        /// <summary>
        /// The double-to-int casts truncate toward zero instead of rounding: (3.7, -2.4) becomes
        /// (3, -2), so a round trip through ToWpfPoint can lose the fraction.
        /// </summary>
        public static System.Drawing.Point ToDrawingPoint(System.Windows.Point pIn)
        {
            #region
             System.Drawing.Point a = new System.Drawing.Point((int)pIn.X, (int)pIn.Y);
             return a;
            #endregion

        }

        public static System.Windows.Point ToWpfPoint(System.Drawing.Point pIn)
        {
            #region
             System.Windows.Point p = new System.Windows.Point(pIn.X, pIn.Y);
             return p;
            #endregion

        }

        /// <summary>
        /// Width and height are passed as given, and WPF's Rect throws ArgumentException for a
        /// negative width or height, which System.Drawing.Rectangle allows.
        /// </summary>
        public static Rect ToWpfRect(System.Drawing.Rectangle rectIn)
        {
            #region
             Rect rect = new Rect(rectIn.X, rectIn.Y, rectIn.Width, rectIn.Height);
             return rect;
            #endregion

        }

        /// <summary>
        /// cIn must hold a boxed System.Windows.Media.Color. Any other type makes the unboxing cast
        /// throw InvalidCastException, and null throws NullReferenceException. All four channels,
        /// alpha included, are copied unchanged.
        /// </summary>
        public static System.Drawing.Color ToDrawingColor(object cIn)
        {
            #region
             System.Windows.Media.Color mediaColor = (System.Windows.Media.Color)cIn;
             System.Drawing.Color c = System.Drawing.Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);
             return c;
            #endregion
        }

        /// <summary>
        /// Creates a new brush on every call, with alpha kept, instead of taking one from a pool.
        /// </summary>
        public static SolidColorBrush ToSolidBrush(System.Drawing.Color cIn)
        {
            #region
             return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(cIn.A, cIn.R, cIn.G, cIn.B));
            #endregion
        }
    }
}
