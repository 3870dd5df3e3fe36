/*
 * Decides whether a point lies close enough to a line segment to count as on it.
 */
using System;
using System.Drawing;
using ESBasic.Geometry;

namespace SOLTADEX.Paint
{
    public static class ViewHelper
    {
        /// <summary>
        ///  判断一个点是否在一条线上
        /// </summary>
        public static bool PointIsOnLine(Point lineStart, Point lineEnd, Point target)
        {
            bool result = false;
            Triangle t = new Triangle(lineStart, lineEnd, target);
            float length = GeometryHelper.ComputeLineLength(lineStart, lineEnd);
            // Perpendicular distance equals twice the triangle's area divided by its base; for
            // example, area 50 over length 10 gives 10.
            var distance = 2.0f * t.Area / length;

            if (distance > 20f)
            {
                return false;
            }
            Rectangle rect = GeometryHelper.CreateRectangle(lineStart, lineEnd);

            // Widening the segment's box by 5 on each side accepts points slightly past the ends,
            // and gives horizontal or vertical segments, whose box is flat, a usable area.
            rect.Location = new Point(rect.Location.X - 5, rect.Location.Y - 5);
            rect.Width += 10;
            rect.Height += 10;

            if (rect.Contains(target))
            {
                return true;
            }

            return result;
        }
    }
}
