/*
 * Implements the same ISysRender drawing calls on a WPF DrawingContext. It takes System.Drawing
 * colors, points and rectangles and converts each one to its WPF counterpart at the call. Render
 * stores the context and every draw method writes into it, so Render must be called first. Pens
 * and brushes come from static pools keyed like the GDI+ renderer's and shared by all instances.
 * Curves are built one segment at a time with GetControlPoint and GetCurveGeometry, and filled
 * polygons with GetPolygonGeometry, all members of this partial class.
 */
using SOLTADEX.Passive;
using ESBasic.ObjectManagement.Managers;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Pen = System.Windows.Media.Pen;
using Brush = System.Windows.Media.Brush;
using Point = System.Drawing.Point;

namespace App.Rendering.Wpf
{
    partial class WpfRenderer : ISysRender
    {
        /// <summary>
        /// The target of all drawing. Only Render sets it, so it stays null after either
        /// constructor.
        /// </summary>
        private DrawingContext drawingContext;

        public WpfRenderer()
        {
           
        }

        public WpfRenderer(DrawingContext drawingContextIn)
        {
            
        }


        /// <summary>
        /// A DrawingContext accepts drawing only while it is open, for example during OnRender or
        /// before a RenderOpen context is closed. Render therefore has to receive the current
        /// context for each pass.
        /// </summary>
        public void Render(DrawingContext drawingContextIn)
        {
            #region
            this.drawingContext = drawingContextIn;
            #endregion

        }

        //////////////////////////以下资源对象线程可重入/////////////////////////////////////////// 

        //Pen池
        private static ObjectManager<string, System.Windows.Media.Pen> penPool = new ObjectManager<string, System.Windows.Media.Pen>();
        /// <summary>
        /// Uses the same "*"-joined key as the GDI+ pen pool. The ARGB channels are copied into a
        /// new SolidColorBrush, the width is in WPF device-independent units, and a true dash gives
        /// DashStyles.DashDot.
        /// </summary>
        private Pen GetPen(System.Drawing.Color color, float width, bool dash)
        {
            #region
            Pen pen = null;
            if (!penPool.TryGetObject(color.ToString() + "*" + width.ToString() + "*" + dash.ToString(), out pen))
            {  //以前没有初始化过
                pen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B)), width);
                pen.DashStyle = dash ? DashStyles.DashDot : DashStyles.Solid;
                penPool.AddTemporaryObject(color.ToString() + "*" + width.ToString() + "*" + dash.ToString(), pen);
            }
            return pen;
            #endregion

        }

        /////////////////////////////////////////////////////////////////
        //Brush池
        private static ObjectManager<System.Drawing.Color, System.Windows.Media.Brush> brushPool = new ObjectManager<System.Drawing.Color, System.Windows.Media.Brush>();
        /// <summary>
        /// Keyed by the System.Drawing Color struct, whose equality also compares naming, so
        /// Color.Red and an equal FromArgb value get separate brushes.
        /// </summary>
        private Brush GetBrush(System.Drawing.Color color)
        {
            #region 
            Brush brush = null;
            if (!brushPool.TryGetObject(color, out brush))
            {  //以前没有初始化过
                brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
                brushPool.AddTemporaryObject(color, brush);
            }
            return brush;
            #endregion

        }

        /////////////////////////////////////////////////////////////////
        //Font池
        private static ObjectManager<string, System.Drawing.Font> fontPool = new ObjectManager<string, System.Drawing.Font>();
        private System.Drawing.Font GetFont(string fontFamily, float fontSize)
        {
            #region
            System.Drawing.Font font = null;
            if (!fontPool.TryGetObject(fontFamily + fontSize.ToString(), out font))
            {  //以前没有初始化过
                font = new System.Drawing.Font(fontFamily, fontSize);
                fontPool.AddTemporaryObject(fontFamily + fontSize.ToString(), font);
            }
            return font;
            #endregion
        }


        //////////////////////////以下方法均需重入/////////////////////////////////////////// 
        private int TransparencyP = 86;
        private int TransparencyC = 200;

        /// <summary>
        /// Each pair of neighbouring points gets its own curved segment. Three points give segments
        /// p0-p1 and p1-p2, and fewer than two points draw nothing.
        /// </summary>
        public void DrawCurve(System.Drawing.Color color, System.Drawing.Point[] points, float width = 1, bool dash = false)
        {
            #region
            for (int i = 0; i < points.Length; i++)
            {
                #region

                // Skipping the first index lets each pass pair points[i - 1] with points[i]
                // without reading before the start of the array.
                if (i == 0)
                    continue;
                System.Windows.Point startPoint = new System.Windows.Point(points[i - 1].X, points[i - 1].Y);
                System.Windows.Point endPoint = new System.Windows.Point(points[i].X, points[i].Y);

                double xOffset1;
                double yOffset1;
                // The offsets come from the segment's ends and the color and pass unchanged into
                // GetCurveGeometry, so each segment's bend depends only on its own two points.
                this.GetControlPoint(color, startPoint, endPoint, out xOffset1, out yOffset1);
                this.drawingContext.DrawGeometry(null,
                    this.GetPen(color, width, dash), this.GetCurveGeometry(startPoint,
                    endPoint,
                    xOffset1,
                    yOffset1));

                #endregion
            }
            #endregion


        }

        public void DrawRectangle(System.Drawing.Color color, System.Drawing.Rectangle keyframes, float width = 1, bool dash = false)
        {
            #region 

            // WPF's Rect throws ArgumentException for a negative width or height.
            this.drawingContext.DrawRectangle(null, this.GetPen(color, width, dash), new System.Windows.Rect(keyframes.X, keyframes.Y, keyframes.Width, keyframes.Height));
            #endregion

        }

        public void DrawEllipse(System.Drawing.Color color, System.Drawing.Rectangle keyframes, float width = 1, bool dash = false)
        {
            #region 
            // WPF ellipses take a centre and two radii. A rectangle at (10, 20) sized 30 by 40
            // gives centre (25, 40) and radii 15 and 20. Dividing by 2f keeps the half for odd
            // sizes, so width 31 gives radius 15.5.
            this.drawingContext.DrawEllipse(null, this.GetPen(color, width, dash),
                new System.Windows.Point(keyframes.X + keyframes.Width / 2f, keyframes.Y + keyframes.Height / 2f),
                keyframes.Width / 2f,
                keyframes.Height / 2f);
            #endregion

        }

        public void DrawPolygon(System.Drawing.Color color, Point[] points, float width = 1, bool dash = false)
        {
            #region 

            // Edges are drawn between consecutive points. With three or more points, the
            // last point is joined back to the first, like FillPolygon.
            for (int i = 0; i < points.Length; i++)
            {
                if (i == 0)
                    continue;
                // Each edge is a separate line, so corners get line caps rather than joins.
                this.drawingContext.DrawLine(this.GetPen(color, width, dash), new System.Windows.Point(points[i - 1].X, points[i - 1].Y), new System.Windows.Point(points[i].X, points[i].Y));
            }
            // The closing edge needs at least three points. With two it would retrace the only
            // edge, and with none the last-index lookup would fail.
            if (points.Length > 2)
                this.drawingContext.DrawLine(this.GetPen(color, width, dash), new System.Windows.Point(points[points.Length - 1].X, points[points.Length - 1].Y), new System.Windows.Point(points[0].X, points[0].Y));
            #endregion
        }

        public void DrawLine(System.Drawing.Color color, float width, Point p1, Point p2,
            bool dash = false,
            LineArrowStyle style = LineArrowStyle.None)
        {
            #region

            this.drawingContext.DrawLine(this.GetPen(color, width, dash),
                new System.Windows.Point(p1.X, p1.Y),
                new System.Windows.Point(p2.X, p2.Y));

            #endregion

        }

        public void FillRectangle(System.Drawing.Color color, System.Drawing.Rectangle keyframes)
        {
            #region 
            // A null pen fills the rectangle without an outline.
            this.drawingContext.DrawRectangle(this.GetBrush(color), null, new System.Windows.Rect(keyframes.X, keyframes.Y, keyframes.Width, keyframes.Height));
            #endregion

        }

        public void FillEllipse(System.Drawing.Color color, System.Drawing.Rectangle keyframes)
        {
            #region 
            // Uses the same centre and radius conversion as DrawEllipse, with a brush and no pen.
            this.drawingContext.DrawEllipse(this.GetBrush(color), null,
                new System.Windows.Point(keyframes.X + keyframes.Width / 2f, keyframes.Y + keyframes.Height / 2f),
                keyframes.Width / 2f,
                keyframes.Height / 2f);
            #endregion

        }

        public void FillPolygon(System.Drawing.Color color, Point[] points)
        {
            #region 
            // The polygon is filled as one geometry from GetPolygonGeometry, not edge by edge.
            this.drawingContext.DrawGeometry(this.GetBrush(color), null, this.GetPolygonGeometry(points));
            #endregion
        }

        public void DrawString(System.Drawing.Color color, string str, float fontSize, Rectangle destRect, string format)
        {
            #region 
            // The text's top-left corner is placed at destRect's corner, and the text is not
            // wrapped to its width. fontSize is in device-independent units of 1/96 inch, not
            // points, so 12 here renders at 9 points, smaller than the GDI+ renderer's 12-point
            // text.
            this.drawingContext.DrawText(new FormattedText(str, new System.Globalization.CultureInfo("zh-cn"), FlowDirection.LeftToRight,
                     new System.Windows.Media.Typeface("Arial"), fontSize, this.GetBrush(color)), new System.Windows.Point(destRect.X, destRect.Y));
            #endregion
        }

        public void DrawImage(object o, System.Drawing.Rectangle destRect)
        {

        }

    }
}
