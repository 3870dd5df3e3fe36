/*
 * Stands in for a real decoder when no codec is configured: Decode hands back the input bytes
 * unchanged, render and window calls do nothing, and FrameDecoded is never raised here.
 */
using System;

using SOLTADEX.Passive.Core;

using ESBasic;

namespace SOLTADEX.Passive.Core
{
    public class EmptyVideoDecoder : IVideoDecoder
    {
        public bool IsDisposed { get; set; }

        /// <summary>
        /// Always false, since nothing is drawn on the GPU.
        /// </summary>
        public bool GpuRendering => false;

        public event CbGeneric<byte[]> FrameDecoded;
        
        public void ChangeRenderRegion(int x, int y, int w, int h)
        { 
        }

        public byte[] Decode(byte[] dataBuffer, bool copyDataFromGPU)
        {
            return dataBuffer;
        }

        public void Close()
        {
            // Close only sets the flag; no resources are held.
            this.IsDisposed = true;
        }

        public void ChangeDxva2HWND(IntPtr hwnd)
        {
        }

        public void RenderOnUIRefreshed()
        {
        }
    }
}
