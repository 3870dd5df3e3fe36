/*
 * Pass-through video encoder that wraps each raw image buffer in a DataBuffer without compressing
 * it, and whose Dispose only sets IsDisposed.
 */
using System;
using ESBasic;

namespace SOLTADEX.Passive.OSPlatform
{
    public class EmptyVideoEncoder : IVideoEncoder, IDisposable
    {
        public bool IsDisposed { get; set; }

        public int QuantCoef { get; set; }

        public void Dispose()
        {
            this.IsDisposed = true;
        }

        /// <summary>
        /// Every call reports iFrame as true and frameNumber as 0, whatever forceIFrame holds, so
        /// each output is presented as a standalone frame.
        /// </summary>
        public DataBuffer Encode(byte[] imageBuff, bool forceIFrame, out bool iFrame, out byte frameNumber)
        {
            iFrame = true;
            frameNumber = 0;
            DataBuffer result = new DataBuffer(imageBuff);
            return result;
        }

        public event CbGeneric<EncodedResult> FrameEncoded;
    }
}
