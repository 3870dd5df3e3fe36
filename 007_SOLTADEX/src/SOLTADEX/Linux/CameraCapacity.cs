using System.Runtime.InteropServices;

namespace SOLTADEX.Linux
{
    /// <summary>
    /// One size and frame rate that a camera offers, as the native capture library fills it in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CameraCapacity
    {
        public int Width;
        public int Height;
        public int FrameRate;
    }
}
