using System;
using ESBasic;

namespace SOLTADEX.Passive.Core
{
    /// <summary>
    /// 视频解码器。
    /// </summary>
    public interface IVideoDecoder
    {
        bool IsDisposed { get; }

        /// <summary>
        /// True when the decoder draws on the window it was given instead of handing back pixels.
        /// </summary>
        bool GpuRendering { get; }

        event CbGeneric<byte[]> FrameDecoded;

        void ChangeRenderRegion(int x, int y, int w, int h);

        /// <summary>
        /// One encoded frame in, one RGBA32 frame out; null when nothing was decoded.
        /// </summary>
        byte[] Decode(byte[] dataBuffer, bool copyDataFromGPU);

        void Close();

        void ChangeDxva2HWND(IntPtr hwnd);

        void RenderOnUIRefreshed();
    }
}
