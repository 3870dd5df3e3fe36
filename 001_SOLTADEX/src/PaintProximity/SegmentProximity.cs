/*
 * Tests whether a point is near a line segment, meaning close to its line and inside its slightly
 * enlarged bounding box.
 */
using System;
using System.Drawing;
using ESBasic.Geometry;

namespace PaintProximity
{
    internal static class SegmentProximity
    {
        public static bool IsPointNearSegment(Point lineStart, Point lineEnd, Point pt)
        {
            Triangle tri = new Triangle(lineStart, lineEnd, pt);

            float l = GeometryHelper.ComputeLineLength(lineStart, lineEnd);
            // The height from pt to the line is twice the triangle area over the base, so ends
            // (0,0),(100,0) and pt (50,30) give 2*1500/100 = 30, which is rejected.
            float s = 2 * tri.Area / l;
            if (s > 20)
            {
                return false;
            }
            else
            {
                Rectangle rect = GeometryHelper.CreateRectangle(lineStart, lineEnd);
                rect.Location = new Point(rect.Location.X - 5, rect.Location.Y - 5);
                rect.Width += 10;
                rect.Height += 10;

                if (rect.Contains(pt))
                    return true;
                else
                    return false;
            }
        }
    }
}
