/*
 * Plain settable storage for a scale factor and an X/Y offset pair, with no logic linking them. A
 * default instance has Scale 0 and offsets (0,0), so callers must set every value they rely on.
 */
namespace SOLTADEX.Paint
{
    /// <summary>
    /// OMCS对PaintDotNet的Matrix增加的部分
    /// </summary>
    public class SoltadexMatrix
    {
        private float scale;
        /// <summary>
        ///  缩放比例
        /// </summary>
        public float Scale
        {
            get {return this.scale;}
            set {this.scale = value;}
        }

        private int offsetX;
        /// <summary>
        /// 旋转中心的X坐标
        /// </summary>
        public int OffsetX
        {
            get {return this.offsetX;}
            set {this.offsetX = value;}
        }

        private int offsetY;
        /// <summary>
        /// 旋转中心的Y坐标
        /// </summary>
        public int OffsetY
        {
            get {return this.offsetY;}
            set {this.offsetY = value;}
        }

    }
}
