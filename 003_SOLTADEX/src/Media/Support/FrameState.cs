using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Media.Support
{
    class FrameState
    {
        private int width;
        public int GetWidth(){return width;}
        public void SetWidth(int value) { this.width = value;}

        private int height;
        public int GetHeight() { return height; }
        public void SetHeight(int value) { this.height = value; }

        private int depth;
        public int GetDepth() { return depth; }
        public void SetDepth(int value) { this.depth = value; }

        private int offset;
        public int GetOffset() { return offset; }
        public void SetOffset(int value) { this.offset = value; }

        private int length;
        public int GetLength() { return length; }
        public void SetLength(int value) { this.length = value; }


        /// <summary>
        /// Packs the five fields into a 21-byte header: a leading count byte, then width, height,
        /// depth, offset and length as 4-byte ints at offsets 1, 5, 9, 13 and 17.
        /// </summary>
        public byte[] GetBuffer()
        {
            byte[] btBuffer = new byte[21];
            // The first byte holds the number of bytes after it: 5 ints × 4 bytes = 20.
            btBuffer[0] = 20;
            byte[] ByteValue1;
            // BitConverter writes in the machine's byte order, so the reader must use the same
            // order.
            ByteValue1 = BitConverter.GetBytes(this.width);
            ByteValue1.CopyTo(btBuffer, 1);
            ByteValue1 = BitConverter.GetBytes(this.height);
            ByteValue1.CopyTo(btBuffer, 5);
            ByteValue1 = BitConverter.GetBytes(this.depth);
            ByteValue1.CopyTo(btBuffer, 9);
            ByteValue1 = BitConverter.GetBytes(this.offset);
            ByteValue1.CopyTo(btBuffer, 13);
            ByteValue1 = BitConverter.GetBytes(this.length);
            ByteValue1.CopyTo(btBuffer, 17);
            return btBuffer;
        }
    }
}
