using System;
using System.Drawing;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// Geometry helpers for shape hit tests. PointIsOnLine requires the target to lie inside or
    /// on the box spanned by the two ends, then checks collinearity with long cross products to
    /// avoid overflow.
    /// </summary>
    public static class ViewHelper
    {
        /// <summary>
        /// 判断指定点 target 是否存在于由 lineStart和lineEnd 所指定的线段上
        /// </summary>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <param name="target"></param>
        public static bool PointIsOnLine(Point lineStart, Point lineEnd, Point target)
        {
            //用线段两点坐标式判断是否在两端点之间
            if (target.X <= System.Math.Max(lineStart.X, lineEnd.X) && target.X >= System.Math.Min(lineStart.X, lineEnd.X) && target.Y >= System.Math.Min(lineStart.Y, lineEnd.Y) && target.Y <= System.Math.Max(lineStart.Y, lineEnd.Y))
            {
                //判断点是否在线上
                if ((long)(target.Y - lineStart.Y) * (long)(lineEnd.X - lineStart.X) == (long)(lineEnd.Y - lineStart.Y) * (long)(target.X - lineStart.X))//不需要考虑在端点上
                {
                    return true;
                }
            }

            return false;
        }
    }
}
