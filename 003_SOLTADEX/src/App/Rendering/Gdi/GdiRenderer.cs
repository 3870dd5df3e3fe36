/*
 * Implements the ISysRender drawing calls on GDI+. Render stores the Graphics to draw on, and
 * every draw, fill and text method then issues its call against that stored target. Render must
 * therefore come first, because until then the field is null and drawing throws. Outline calls
 * take their pen from GetPen, fills and text take a brush from GetBrush, and text takes its font
 * from GetFont. The three pools are static, so all instances share the same pens, brushes and
 * fonts for equal parameters.
 */
using System.Drawing;
using System.Windows.Forms;
using ESBasic.ObjectManagement.Managers;


using SOLTADEX.Passive;
using ESBasic;

namespace App.Rendering.Gdi
{
    class GdiRenderer : ISysRender
    {
        /// <summary>
        /// The drawing target. Only Render assigns it; neither constructor does.
        /// </summary>
        private Graphics gra;

        public GdiRenderer()
        {

        }

        /// <summary>
        /// Does not assign gra, so Render is still required before drawing.
        /// </summary>
        public GdiRenderer(Graphics graIn)
        {

        }
        /// <summary>
        /// Each call replaces the target, so later draws go to the latest Graphics. The caller
        /// keeps ownership of it.
        /// </summary>
        public void Render(Graphics graIn)
        {
            #region
              this.gra = graIn;
            #endregion

        }


        //////////////////////////以下资源对象线程可重入/////////////////////////////////////////// 

        //Pen池
        private static ObjectManager<string, Pen> penPool = new ObjectManager<string, Pen>();

        /// <summary>
        /// The pool key joins color, width and dash with "*", so every request for the same color,
        /// width 2 and no dash gets back one shared pen object. A true dash gives a DashDot pen,
        /// not a plain dash.
        /// </summary>
        private Pen GetPen(Color color, float width, bool dash)
        {
            #region
            Pen pen = null;
            if (!penPool.TryGetObject(color.ToString() + "*" + width.ToString() + "*" + dash.ToString(), out pen))
            {
                pen = new Pen(color, width);
                pen.DashStyle = dash ? System.Drawing.Drawing2D.DashStyle.DashDot : System.Drawing.Drawing2D.DashStyle.Solid;
                penPool.AddTemporaryObject(color.ToString() + "*" + width.ToString() + "*" + dash.ToString(), pen);
            }
            return pen;
            #endregion

        }

        //Brush池
        private static ObjectManager<Color, SolidBrush> brushPool = new ObjectManager<Color, SolidBrush>();

        /// <summary>
        /// Brushes are keyed by the Color struct itself. System.Drawing.Color equality also
        /// compares how the color was named, so Color.Red and Color.FromArgb(255, 255, 0, 0) get
        /// separate brushes.
        /// </summary>
        private SolidBrush GetBrush(Color color)
        {
            SolidBrush brush = null;
            if (!brushPool.TryGetObject(color, out brush))
            {
                brush = new SolidBrush(color);
                brushPool.AddTemporaryObject(color, brush);
            }
            return brush;
        }

        //Font池
        private static ObjectManager<string, System.Drawing.Font> fontPool = new ObjectManager<string, System.Drawing.Font>();

        /// <summary>
        /// The key is the family and size joined with no separator, so "Arial" and 12 give
        /// "Arial12". Size is in points, the default unit of this Font constructor.
        /// </summary>
        private System.Drawing.Font GetFont(string fontFamily, float fontSize)
        {
            System.Drawing.Font font = null;
            if (!fontPool.TryGetObject(fontFamily + fontSize.ToString(), out font))
            {
                font = new System.Drawing.Font(fontFamily, fontSize);
                fontPool.AddTemporaryObject(fontFamily + fontSize.ToString(), font);
            }
            return font;
        }


        //////////////////////////以下方法均需重入/////////////////////////////////////////// 



        /// <summary>
        /// 绘曲线
        /// </summary>
        /// <param name="widthIn">线的宽度</param>
        /// <param name="dashIn">线的样式</param>
        public void DrawCurve(Color coloIn, System.Drawing.Point[] pointsIn, float widthIn = 1f, bool dashIn = false)
        {
            #region
            // GDI+ draws one cardinal spline through all the points in order, with its default
            // tension.
            this.gra.DrawCurve(this.GetPen(coloIn, widthIn, dashIn), pointsIn);
            #endregion

        }

        /// <summary>
        /// 绘矩形
        /// </summary>
        /// <param name="widthIn">线的宽度</param>
        /// <param name="dashIn">线的样式</param>
        public void DrawRectangle(Color coloIn, System.Drawing.Rectangle rectIn, float widthIn = 1f, bool dashIn = false)
        {
            #region
            this.gra.DrawRectangle(this.GetPen(coloIn, widthIn, dashIn), rectIn);
            #endregion

        }

        /// <summary>
        /// 绘圆
        /// </summary>
        /// <param name="widthIn">线的宽度</param>
        /// <param name="dashIn">线的样式</param>
        public void DrawEllipse(Color coloIn, System.Drawing.Rectangle rectIn, float widthIn = 1f, bool dashIn = false)
        {
            #region
            // The ellipse is inscribed in rectIn, so a square rectangle gives a circle.
            this.gra.DrawEllipse(this.GetPen(coloIn, widthIn, dashIn), rectIn);
            #endregion

        }

        /// <summary>
        /// 绘多边形
        /// </summary>
        /// <param name="widthIn">线的宽度</param>
        /// <param name="dashIn">线的样式</param>
        public void DrawPolygon(Color coloIn, Point[] pointsIn, float widthIn = 1f, bool dashIn = false)
        {
            #region
            // GDI+ closes the outline by joining the last point back to the first.
            this.gra.DrawPolygon(this.GetPen(coloIn, widthIn, dashIn), pointsIn);
            #endregion
        }

        /// <summary>
        /// 绘线
        /// </summary>
        public void DrawLine(Color coloIn, float widthIn, Point p1In, Point p2In,
            bool dashIn = false,
            LineArrowStyle styleIn = LineArrowStyle.None)
        {
            #region
            this.gra.DrawLine(this.GetPen(coloIn, widthIn, dashIn),
                p1In, p2In);
            #endregion

        }

        /// <summary>
        /// 填充矩形
        /// </summary>
        public void FillRectangle(Color coloIn, System.Drawing.Rectangle rectIn)
        {
            #region
            // Fills only the interior and draws no outline, so pair it with DrawRectangle for a
            // bordered box.
            this.gra.FillRectangle(this.GetBrush(coloIn), rectIn);
            #endregion

        }

        /// <summary>
        /// 填充圆
        /// </summary>
        public void FillEllipse(Color coloIn, System.Drawing.Rectangle rectIn)
        {
            #region
            this.gra.FillEllipse(this.GetBrush(coloIn), rectIn);
            #endregion

        }

        /// <summary>
        /// 填充多边形
        /// </summary>
        public void FillPolygon(Color coloIn, Point[] pointsIn)
        {
            #region
            // This overload uses the alternate fill mode, so regions a self-crossing point list
            // encloses twice, such as the centre of a five-pointed star, stay empty.
            this.gra.FillPolygon(this.GetBrush(coloIn), pointsIn);
            #endregion
        }

        /// <summary>
        /// 写字符串
        /// </summary>
        public void DrawString(Color coloIn, string strIn, float fontSizeIn, Rectangle destRectIn, string formatIn)
        {
            #region
            // The implicit conversion to RectangleF lets the text wrap inside destRectIn. The font
            // is always Arial at fontSizeIn points.
            System.Drawing.RectangleF rectF = destRectIn;
            this.gra.DrawString(strIn,
                    this.GetFont("Arial", fontSizeIn),
                    this.GetBrush(coloIn),
                    rectF);
            #endregion
        }

        /// <summary>
        /// 绘图片
        /// </summary>
        public void DrawImage(object o, System.Drawing.Rectangle destRect)
        {
            #region

            #endregion
        }

    }
}
