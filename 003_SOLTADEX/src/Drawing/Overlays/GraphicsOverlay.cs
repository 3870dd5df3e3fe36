using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Drawing.Overlays
{
    class GraphicsOverlay:xAntHE3Rw0foKWQZqVH.RenderableBase
    {
        /// <summary>
        /// Draws a 2-pixel pink line with flat ends and anti-aliasing, ending at the point stored
        /// by the last mouse-down. The final call runs after the line is drawn.
        /// </summary>
        public override void OnPaint(Graphics graphics)
        {
            Color lineColor = ColorTranslator.FromHtml("#ffa8ca");
            Pen pen = new Pen(lineColor, 2);
            pen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.DrawLines(pen, this.CreateLine(this.silarTQdEyP789KJAIF2j, this.center));
            this.ZO7gAWGglQN9gSwKTJP(graphics);
        }

        public override void OnMouseDown(Point point)
        {
            // This sets the end point of the line drawn on the next paint.
            this.center = point;
        }

        private Point[] CreateLine(Point start, Point end)
        {
            Point[] points = new Point[2];
            points[0] = start;
            points[1] = end;
            return points;
        }
    }
}
