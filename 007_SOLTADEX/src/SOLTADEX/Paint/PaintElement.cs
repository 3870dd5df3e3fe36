using System.Drawing;
using SOLTADEX.Passive;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// A drawing tool of the paint panel: it takes the mouse in page coordinates, draws its
    /// preview, and adds its views to the page it is set on, in the current style.
    /// </summary>
    internal interface PaintElement
    {
        Color LineColor { get; set; }

        Color FilledColor { get; set; }

        float LineWidth { get; set; }

        bool LineDash { get; set; }

        void SetPage(IPage page);

        void OnMouseDown(Point p);

        void OnMouseMove(Point p);

        void OnMouseUp(Point p);

        void Draw(ISysRender g);
    }
}
