/*
 * Computes eight grip rectangles around a rectangle's corners and edge midpoints, finds which grip
 * a pointer position falls in, and turns a drag of that grip into a new rectangle. The
 * two-argument constructor stores the original rectangle and the square flag in private fields
 * that GetRectangleResized reads. HitTest returns a RectHotPointPosition, which can then be passed
 * with the pointer's current position to GetRectangleResized and on its own to GetCursor for the
 * matching resize cursor. Every resize is measured from the rectangle given at construction, never
 * from an earlier result.
 */
using System;
using System.Linq;
using System.Drawing;
using ESBasic.Geometry;
using SOLTADEX.Passive;
using Handles;

namespace SOLTADEX.Paint
{
    #region 热点
    /// <summary>
    /// 矩形框的热点缓存
    /// </summary>
    [Serializable]
    public class RectHotPointCache
    {
        /// <summary>
        /// 左上
        /// </summary>
        public Rectangle LeftTop { get; set; }

        /// <summary>
        /// 右上
        /// </summary>
        public Rectangle RightTop { get; set; }

        /// <summary>
        /// 左下
        /// </summary>
        public Rectangle LeftBot { get; set; }

        /// <summary>
        /// 右下
        /// </summary>
        public Rectangle RightBot { get; set; }

        /// <summary>
        /// 左中
        /// </summary>
        public Rectangle LeftMid { get; set; }

        /// <summary>
        /// 右中
        /// </summary>
        public Rectangle RightMid { get; set; }

        /// <summary>
        /// 上中
        /// </summary>
        public Rectangle TopMid { get; set; }

        /// <summary>
        /// 下中
        /// </summary>
        public Rectangle BotMid { get; set; }

        /// <summary>
        /// Original rectangle that every resize is measured against; only the two-argument
        /// constructor sets it and nothing changes it afterwards, so each new base rectangle needs
        /// a new cache.
        /// </summary>
        Rectangle nR;
        /// <summary>
        /// When true, GetRectangleResized keeps width and height equal instead of moving only the
        /// dragged edges.
        /// </summary>
        bool isSquare;

        /// <summary>
        /// Leaves every grip as an empty Rectangle, whose Contains is false for every point, so
        /// HitTest returns null.
        /// </summary>
        public RectHotPointCache()
        {
        }

        /// <summary>
        /// 为矩形rect的四角和四边中点建立热点
        /// </summary>
        public RectHotPointCache(Rectangle rect, bool isSquare)
        {
            this.nR = rect;
            this.isSquare = isSquare;
            // Midpoints use integer division, so odd sizes round down: a rectangle at X 10 with
            // Width 41 gives midX 30.
            int midX = rect.Left + rect.Width / 2;
            int midY = rect.Top + rect.Height / 2;
            // Right and Bottom are Left + Width and Top + Height, so the right and bottom grips
            // sit on that outer line.
            this.LeftTop = GripGeometry.GetHandleBounds(new Point(rect.Left, rect.Top));
            this.RightTop = GripGeometry.GetHandleBounds(new Point(rect.Right, rect.Top));
            this.LeftBot = GripGeometry.GetHandleBounds(new Point(rect.Left, rect.Bottom));
            this.RightBot = GripGeometry.GetHandleBounds(new Point(rect.Right, rect.Bottom));
            this.LeftMid = GripGeometry.GetHandleBounds(new Point(rect.Left, midY));
            this.RightMid = GripGeometry.GetHandleBounds(new Point(rect.Right, midY));
            this.TopMid = GripGeometry.GetHandleBounds(new Point(midX, rect.Top));
            this.BotMid = GripGeometry.GetHandleBounds(new Point(midX, rect.Bottom));
        }

        /// <summary>
        /// 测试是否命中了某个热点
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public RectHotPointPosition? HitTest(Point pt)
        {
            // Corners are tested before edge midpoints and the first match wins, so where grips
            // overlap on a small rectangle a corner takes priority.
            if(this.LeftTop.Contains(pt))
            {
                return RectHotPointPosition.LeftTop;
            }

            if (this.RightTop.Contains(pt))
            {
                return RectHotPointPosition.RightTop;
            }

            if (this.LeftBot.Contains(pt))
            {
                return RectHotPointPosition.LeftBot;
            }

            if (this.RightBot.Contains(pt))
            {
                return RectHotPointPosition.RightBot;
            }

            if (this.LeftMid.Contains(pt))
            {
                return RectHotPointPosition.LeftMid;
            }

            if (this.RightMid.Contains(pt))
            {
                return RectHotPointPosition.RightMid;
            }

            if(this.TopMid.Contains(pt))
            {
                return RectHotPointPosition.TopMid;
            }

            if (this.BotMid.Contains(pt))
            {
                return RectHotPointPosition.BotMid;
            }

            // Null means the point lies outside all eight grips.
            return null;
        }

        /// <summary>
        /// 获取在某个热点处调整后的矩形
        /// </summary>
        /// <param name="hpType"></param>
        /// <param name="endPt"></param>
        /// <returns></returns>
        public Rectangle GetRectangleResized(RectHotPointPosition hpType, System.Drawing.Point endPt)
        {
            if (hpType == RectHotPointPosition.LeftTop)
            {
                // In square mode the horizontal offset is checked first, and the vertical checks
                // run only when endPt.X equals Left. A pointer exactly on the top-left corner
                // falls through to the free-form branches below.
                if (isSquare)
                {
                    //当按下Ctrl时，整个画面保持不动，画面整体的中心保持不变，只改变长宽为1:1
                    if (endPt.X < this.nR.Left)
                    {
                        // Example: nR = (10, 20, 40, 30) and endPt.X = 4 give w = 6 and the square
                        // (4, 32, 6, 6), centred vertically on the old centre row 35.
                        int w = this.nR.Left - endPt.X;
                        return new Rectangle(new Point(this.nR.Left - w, this.nR.Top + this.nR.Height / 2 - w / 2), new Size(w, w));
                    }
                    if (endPt.X > this.nR.Left)
                    {
                        int w = endPt.X - this.nR.Left;
                        // The side is the distance moved, not the remaining width; endPt.X 16 on
                        // the same rectangle gives w = 6 and (16, 32, 6, 6).
                        return new Rectangle(new Point(endPt.X, this.nR.Top + this.nR.Height / 2 - w / 2), new Size(w, w));
                    }
                    if (endPt.Y < this.nR.Top)
                    {
                        int w = nR.Top - endPt.Y;
                        return new Rectangle(new Point(this.nR.Left + this.nR.Width / 2 - w / 2, this.nR.Top - w), new Size(w, w));
                    }
                    if (endPt.Y > this.nR.Top)
                    {
                        int h = endPt.Y - this.nR.Top;
                        return new Rectangle(new Point(this.nR.Left + this.nR.Width / 2 - h / 2, endPt.Y), new Size(h, h));
                    }
                }
                //这里不能简单的取终点和右下角，需要考虑鼠标拖到镜像侧的情况
                if (endPt.X >= this.nR.Right)
                {
                    //说明向右下角变形了，生成的矩形左边为原右边(保持不变),上方为鼠标的Y(endPt.Y)
                    return new Rectangle(new Point(nR.Right, endPt.Y), new Size(endPt.X - nR.Right, nR.Bottom - endPt.Y));
                }
                // Reached only when endPt.X < Right, so the right edge stays fixed and the old
                // bottom becomes the new top.
                if (endPt.Y >= this.nR.Bottom)
                {
                    //说明向左上角变形了，生成的矩形左侧为鼠标坐标X(endPt.X),右侧为原右边(保持不变)
                    return new Rectangle(new Point(endPt.X, nR.Bottom), new Size(nR.Right - endPt.X, endPt.Y - nR.Bottom));
                }
                // Normal drag keeps the opposite corner (Right, Bottom) fixed; nR = (10, 20, 40,
                // 30) and endPt (15, 25) give (15, 25, 35, 25).
                return new Rectangle(new Point(endPt.X, endPt.Y), new Size(nR.Right - endPt.X, nR.Bottom - endPt.Y));
            }

            // The free-form branches here never flip horizontally; width is always endPt.X - Left.
            // In square mode the bottom-left corner is the anchor.
            if (hpType == RectHotPointPosition.RightTop)
            {
                //对于向右上角调整，endPt.X被当作新的宽度，Y当作新的高度
                //如果当前矩形为正方形
                if (isSquare)
                {
                    //有一条斜对角线是不变的（原矩形的左下到右上），现在终点是鼠标，矩形边长取X和Y的差的绝对值，
                    //另一条对角线的起始点是左下角
                    return GeometryHelper.CreateSquare(new Point(nR.Left, nR.Bottom), endPt);
                }
                //如果原始矩形不为正方形 
                //这里不能简单的取终点和右下角，需要考虑鼠标拖到镜像侧的情况
                if (endPt.Y <= this.nR.Top)
                {
                    //向上扩张
                    return new Rectangle(new Point(nR.Left, endPt.Y), new Size(endPt.X - nR.Left, nR.Bottom - endPt.Y));
                }
                else
                {
                    // Covers a pointer below Top, whether still inside or past the old bottom.
                    // Math.Min picks the higher of endPt.Y and Bottom as the top, and Math.Abs
                    // keeps the height positive: Bottom 50 and endPt.Y 60 give top 50 and height
                    // 10.
                    return new Rectangle(new Point(nR.Left, Math.Min(endPt.Y, nR.Bottom)), new Size(endPt.X - nR.Left, Math.Abs(nR.Bottom - endPt.Y)));
                }
            }


            // The left and top edges are the fixed side, and in square mode the top-left corner is
            // the anchor.
            if (hpType == RectHotPointPosition.RightBot)
            {
                //如果当前矩形为正方形
                if (isSquare)
                {
                    //有一条斜对角线是不变的（原矩形的左上到右下），现在终点是鼠标，矩形边长取X和Y的差的绝对值，
                    //另一条对角线的起始点是左上角
                    return GeometryHelper.CreateSquare(new Point(nR.Left, nR.Top), endPt);

                }
                //这里不能简单的取终点和右下角，需要考虑鼠标拖到镜像侧的情况
                if (endPt.X < this.nR.Left)
                {
                    //说明向左下角变形了，此时新生成的矩形右边应该是原左边，上方是鼠标Y坐标
                    return new Rectangle(new Point(endPt.X, nR.Top), new Size(nR.Left - endPt.X, endPt.Y - nR.Top));
                }
                // Tested only after the left-flip test, so a pointer both left of Left and above
                // Top takes the branch above.
                if (endPt.Y < this.nR.Top)
                {
                    //说明向右上角变形了，此时新生成的矩形右边不变，（保持原右边的X坐标不变）,下方是鼠标的Y坐标
                    return new Rectangle(new Point(nR.Left, endPt.Y), new Size(endPt.X - nR.Left, nR.Top - endPt.Y));
                }
                // Example: nR = (10, 20, 40, 30) and endPt (60, 70) give (10, 20, 50, 50).
                return new Rectangle(new Point(nR.Left, nR.Top), new Size(endPt.X - nR.Left, endPt.Y - nR.Top));
            }

            // Right and Top are the fixed side, and in square mode the top-right corner is the
            // anchor.
            if (hpType == RectHotPointPosition.LeftBot)
            {
                //如果当前矩形为正方形:可以
                if (isSquare)
                {
                    //有一条斜对角线不变，此时新矩形的的边长 = 起始点的YX 和 endPt.YX 的差的绝对值较小的一个
                    //此时终点相当于是一条边的结果，另外一条边的坐标还是用起始点作为用起始点，然后加上后面计算出来的边长。
                    return GeometryHelper.CreateSquare(new Point(nR.Right, nR.Top), endPt);
                }


                //这里不能简单的取终点和右下角，需要考虑鼠标拖到镜像侧的情况
                if (endPt.X > this.nR.Right)
                {
                    //说明向右下角变形了，生成的矩形左边为原右边(保持不变),上方为原上边(保持不变)
                    return new Rectangle(new Point(nR.Right, nR.Top), new Size(endPt.X - nR.Right, endPt.Y - nR.Top));
                }
                // This branch flips the rectangle upward, so the old top becomes its bottom. Once the
                // pointer is above the top, endPt.Y - nR.Top is negative.
                if (endPt.Y < this.nR.Top)
                {
                    //说明向左上角变形了，生成的矩形左侧为鼠标坐标X(endPt.X),右侧为原右边(保持不变)
                    return new Rectangle(new Point(endPt.X, endPt.Y), new Size(nR.Right - endPt.X, nR.Top - endPt.Y));
                }
                // Normal drag keeps Right and Top; nR = (10, 20, 40, 30) and endPt (5, 55) give
                // (5, 20, 45, 35).
                return new Rectangle(new Point(endPt.X, nR.Top), new Size(nR.Right - endPt.X, endPt.Y - nR.Top));

            }

            if (hpType == RectHotPointPosition.LeftMid)
            {
                if (isSquare)
                {
                    //在X方向上修改一个边时，另外的一个边在X方向上跟着修改，中心无法保证不变
                    int sideLen = this.nR.Right - endPt.X;//所有的边长
                    // The side follows only the horizontal drag, and the square is centred on the
                    // old middle row. nR = (10, 20, 40, 30) with endPt.X 30 gives side 20 and (30,
                    // 25, 20, 20).
                    return new Rectangle(new Point(endPt.X, nR.Top + nR.Height / 2 - sideLen / 2), new Size(sideLen, sideLen));
                }

                //这里不能简单的取终点和右下角，需要考虑鼠标拖到镜像侧的情况
                if (endPt.X >= this.nR.Right)
                {
                    //x跨过了right，则以右侧的矩形为准
                    return new Rectangle(new Point(nR.Right, nR.Top), new Size(endPt.X - nR.Right, nR.Height));
                }

                // endPt.Y is ignored, so this midpoint drag changes width only; Bottom - Top
                // equals Height.
                return new Rectangle(new Point(endPt.X, nR.Top), new Size(nR.Right - endPt.X, nR.Bottom - nR.Top));
            }

            if (hpType == RectHotPointPosition.RightMid)
            {
                if (isSquare)
                {
                    //在X方向上修改一个边时，另外的一个边在X方向上跟着修改，中心无法保证不变
                    int sideLen = endPt.X - this.nR.Left;//所有的边长
                    // Mirrors LeftMid with Left fixed; endPt.X 40 on (10, 20, 40, 30) gives side
                    // 30 and (10, 20, 30, 30).
                    return new Rectangle(new Point(nR.Left, nR.Top + nR.Height / 2 - sideLen / 2), new Size(sideLen, sideLen));
                }

                //这里不能简单的取终点和右下角，需要考虑鼠标拖到镜像侧的情况
                if (endPt.X <= this.nR.Left)
                {
                    //x跨过了left，此时新生成的矩形右边应该是原左边
                    return new Rectangle(new Point(endPt.X, this.nR.Top), new Size(this.nR.Left - endPt.X, this.nR.Height));
                }

                return new Rectangle(new Point(nR.Left, nR.Top), new Size(endPt.X - nR.Left, nR.Bottom - nR.Top));
            }


            if (hpType == RectHotPointPosition.TopMid)
            {
                if (isSquare)
                {
                    //在Y方向上修改一个边时，另外的一个边在Y方向上跟着修改，中心无法保证不变
                    int sideLen = this.nR.Bottom - endPt.Y;//所有的边长
                    // The side follows only the vertical drag, and the square is centred on the
                    // old middle column. nR = (10, 20, 40, 30) with endPt.Y 30 gives side 20 and
                    // (20, 30, 20, 20).
                    return new Rectangle(new Point(nR.Left + nR.Width / 2 - sideLen / 2, endPt.Y), new Size(sideLen, sideLen));
                }

                //这里不能简单的取终点和右下角，需要考虑鼠标拖到镜像侧的情况
                if (endPt.Y >= this.nR.Bottom)
                {
                    // Dragged past the bottom, the old bottom becomes the top and only the height
                    // follows the pointer.
                    return new Rectangle(new Point(nR.Left, nR.Bottom), new Size(nR.Width, endPt.Y - nR.Bottom));
                }

                return new Rectangle(new Point(nR.Left, endPt.Y), new Size(nR.Right - nR.Left, nR.Bottom - endPt.Y));
            }

            if (hpType == RectHotPointPosition.BotMid)
            {
                if (isSquare)
                {
                    //在Y方向上修改一个边时，另外的一个边在Y方向上跟着修改，中心无法保证不变
                    int sideLen = endPt.Y - this.nR.Top;//所有的边长
                    // Top stays fixed and the side is endPt.Y - Top, centred horizontally like
                    // TopMid.
                    return new Rectangle(new Point(nR.Left + nR.Width / 2 - sideLen / 2, nR.Top), new Size(sideLen, sideLen));
                }

                //这里不能简单的取终点和右下角，需要考虑鼠标拖到镜像侧的情况
                if (endPt.Y <= this.nR.Top)
                {
                    // Dragged above the top, the old top becomes the bottom and the width is
                    // unchanged.
                    return new Rectangle(new Point(nR.Left, endPt.Y), new Size(nR.Width, nR.Top - endPt.Y));
                }

                return new Rectangle(new Point(nR.Left, nR.Top), new Size(nR.Width, endPt.Y - nR.Top));
            }

            // Reached only for a value outside the eight positions, such as an integer cast to the
            // enum, and then the caller gets an empty rectangle.
            return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// 获取热点的光标
        /// </summary>
        /// <param name="hpType"></param>
        /// <returns></returns>
        public static SoltadexCursor GetCursor(RectHotPointPosition hpType)
        {
            // Default remains for any value outside the eight positions.
            SoltadexCursor ret = SoltadexCursor.Default;
            // Opposite corners share one diagonal cursor, and opposite midpoints share one
            // vertical or horizontal cursor.
            if (hpType == RectHotPointPosition.LeftTop || hpType == RectHotPointPosition.RightBot)
            {
                ret = SoltadexCursor.SizeNWSE;
            }
            else if (hpType == RectHotPointPosition.RightTop || hpType == RectHotPointPosition.LeftBot)
            {
                ret = SoltadexCursor.SizeNESW;
            }
            else if (hpType == RectHotPointPosition.TopMid || hpType == RectHotPointPosition.BotMid)
            {
                ret = SoltadexCursor.SizeNS;
            }
            else if (hpType == RectHotPointPosition.LeftMid || hpType == RectHotPointPosition.RightMid)
            {
                ret = SoltadexCursor.SizeWE;
            }
            return ret;

        }
    }
    #endregion
}
