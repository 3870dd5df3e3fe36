/*
 * Moves 32-bit (4 bytes per pixel) image data between buffers. CopyRegion copies a rectangle, row
 * by row, between a whole frame and a tightly packed region buffer in either direction. Rotate
 * builds a new buffer by remapping every pixel according to the angle. It delegates each
 * single-pixel move to CopyPixel, which turns row and column positions into byte offsets.
 */
using System;
using SOLTADEX;

namespace App.Imaging
{
    /// <summary>
    /// Helper class
    /// </summary>
    internal class FrameRotator
    {
        #region Public
        /// <summary>
        /// 在整帧数据与矩形区域数据之间拷贝（每像素4字节）
        /// </summary>
        /// <param name="toRegion">true：从整帧拷贝到区域缓冲；false：从区域缓冲拷贝回整帧</param>
        /// <param name="frameSize">整帧尺寸</param>
        /// <param name="frame">整帧数据</param>
        /// <param name="region">区域</param>
        /// <param name="regionData">区域数据</param>
        public static void CopyRegion(bool toRegion, System.Drawing.Size frameSize, byte[] frame, System.Drawing.Rectangle region, byte[] regionData)
        {
            // The region must lie inside the frame, and regionData must hold at least
            // Width*Height*4 bytes; otherwise Buffer.BlockCopy throws. A region with zero height
            // copies nothing.
            for (int y = 0; y < region.Height; y++)
            {
                int length = region.Width * 4;

                // Byte offset of this region row inside the frame. For example, with a frame width
                // of 100, region X=10, Y=5 and y=0, the offset is (5*100+10)*4 = 2040. In the
                // region buffer, rows are packed back to back at y*Width*4.
                int dst_pos = ((region.Y + y) * frameSize.Width + region.X) * 4;
                //对应拷贝数据
                if (toRegion)
                {
                    Buffer.BlockCopy(frame, dst_pos, regionData, y * region.Width * 4, length);
                }
                else
                {
                    Buffer.BlockCopy(regionData, y * region.Width * 4, frame, dst_pos, length);
                }
            }
        }

        public static byte[] Rotate(byte[] source, int width, int height, RotateAngle angle)
        {
            // For R0 the same array is returned rather than a copy, so writes to the result also
            // change source.
            if (RotateAngle.R0 == angle)
            {
                return source;
            }

            // The output has the same byte count for every angle. For 90-degree turns, the width
            // and height simply swap.
            byte[] result = new byte[width * height * 4];

            if (RotateAngle.R270 == angle)
            {
                // The output is height pixels wide and width rows tall. Output (row x, col y)
                // takes source (row height-1-y, col x). For example, with width 3 and height 2,
                // output (0,0) takes source (1,0).
                int nDesWidth = height;
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        CopyPixel(result, nDesWidth, x, y, source, width, height - y - 1, x);
                    }
                }
            }
            else if (RotateAngle.R180 == angle)
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Output (y,x) takes source (height-1-y, width-1-x), which flips both axes
                        // while keeping the width.
                        CopyPixel(result, width, y, x, source, width, height - y - 1, width - x - 1);
                    }
                }
            }
            else
            {
                // Any angle other than R0, R180 or R270 takes this branch. Output (row x, col y)
                // takes source (row y, col width-1-x).
                int nDesWidth = height;
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        CopyPixel(result, nDesWidth, x, y, source, width, y, width - x - 1);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Copies one 4-byte pixel. Each byte offset is (row*width+col)*4 plus the channel index,
        /// so each buffer's own width is needed to find its rows.
        /// </summary>
        private static void CopyPixel(byte[] dest, int destWidth, int destRow, int destCol, byte[] src, int srcWidth, int srcRow, int srcCol)
        {
            dest[destRow * destWidth * 4 + destCol * 4 + 0] = src[srcRow * srcWidth * 4 + srcCol * 4 + 0];
            dest[destRow * destWidth * 4 + destCol * 4 + 1] = src[srcRow * srcWidth * 4 + srcCol * 4 + 1];
            dest[destRow * destWidth * 4 + destCol * 4 + 2] = src[srcRow * srcWidth * 4 + srcCol * 4 + 2];
            dest[destRow * destWidth * 4 + destCol * 4 + 3] = src[srcRow * srcWidth * 4 + srcCol * 4 + 3];
        }

        #endregion
    }
}
