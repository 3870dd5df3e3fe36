/*
 * Turns a point into a small square hit box centred on it, 6 by 6, starting 3 left of and 3 above
 * the point.
 */
namespace SOLTADEX.Paint.Geometry
{
    using System.Drawing;

    internal class RectangleHelper
    {
        public static readonly int InitialState = 3;

        public static Rectangle PointToRectangle(Point pt)
        {
            int radius = InitialState;
            return new Rectangle(pt.X - radius, pt.Y - radius, radius * 2, radius * 2);
        }
    }
}
