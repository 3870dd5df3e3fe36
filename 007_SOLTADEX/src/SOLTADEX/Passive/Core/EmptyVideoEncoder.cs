/*
 * Stands in for a real encoder when no codec is configured: both encode methods wrap the input
 * buffer unchanged in an EncodedResult with the flag set to true, and FrameEncoded is never raised
 * here.
 */
using System;

using SOLTADEX.Passive.Core;

using ESBasic;

namespace SOLTADEX.Passive.Core
{
    public class EmptyVideoEncoder : IVideoEncoder, IDisposable
    {
        public bool IsDisposed { get; set; }

        /// <summary>
        /// Stored but not used by any encode method.
        /// </summary>
        public int QuantCoef { get; set; }

        public event CbGeneric<EncodedResult> FrameEncoded;

        public void Dispose()
        {
            this.IsDisposed = true;
        }

        public EncodedResult Encode(byte[] imageBuff, bool forceIFrame)
        {
            return new EncodedResult(imageBuff, true);
        }

        public EncodedResult EncodeYuv420p(byte[] yuv, bool forceIFrame)
        {
            return new EncodedResult(yuv, true);
        }
    }
}
