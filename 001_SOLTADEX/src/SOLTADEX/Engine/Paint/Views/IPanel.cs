/*
 * A host panel: repaint, point-to-screen mapping and a settable size.
 */
using System.Drawing;

namespace SOLTADEX.Paint
{
    public interface IPanel
    {
        void Refresh();

        Point PointToScreen(Point p);

        Size Size { get; set; }
    }
   
}
