namespace SOLTADEX.Windows
{
    /// <summary>
    /// The layout of a decoded video frame: 4 bytes a pixel, row by row, B, G, R, A as they lie in
    /// memory (the order BitmapFactory.CreateBitmap reads).
    /// </summary>
    internal static class FrameData
    {
        public const System.Drawing.Imaging.PixelFormat PixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
    }
}
