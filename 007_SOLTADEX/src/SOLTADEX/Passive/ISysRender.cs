using System.Drawing;

namespace SOLTADEX.Passive
{
    /// <summary>
    /// The drawing surface of the whiteboard, so views draw the same way through GDI, WPF or CPF.
    /// Widths are in pixels; dash draws a dashed stroke.
    /// </summary>
    public interface ISysRender
    {
        void DrawCurve(Color color, Point[] points, float width = 1f, bool dash = false);

        void DrawRectangle(Color color, Rectangle rect, float width = 1f, bool dash = false);

        void DrawEllipse(Color color, Rectangle rect, float width = 1f, bool dash = false);

        void DrawPolygon(Color color, Point[] points, float width = 1f, bool dash = false);

        /// <summary>
        /// Direction puts an arrow head on p2, Bidirection on both ends.
        /// </summary>
        void DrawLine(Color color, float width, Point p1, Point p2, bool dash = false, LineArrowStyle arrowStyle = LineArrowStyle.None);

        void FillRectangle(Color color, Rectangle rect);

        void FillEllipse(Color color, Rectangle rect);

        void FillPolygon(Color color, Point[] points);

        /// <summary>
        /// Writes text with the named font at the given size into rect.
        /// </summary>
        void DrawString(Color color, string fontName, float fontSize, Rectangle rect, string text);

        /// <summary>
        /// image is the platform's image object (a Bitmap, an ImageSource, a CPF Image).
        /// </summary>
        void DrawImage(object image, Rectangle rect);
    }
}
