/*
 * Pass-through video decoder: Decode returns the same array it was given unchanged, and Dispose
 * only sets the IsDisposed flag.
 */
using System;
using ESBasic;


namespace SOLTADEX.Passive.OSPlatform
{
    public class EmptyVideoDecoder : IVideoDecoder, IDisposable
    {
        public bool IsDisposed { get; set; }

        public byte[] Decode(byte[] data)
        {
            return data;
        }

        public void Dispose()
        {
            this.IsDisposed = true;
        }

        public event CbGeneric<byte[]> FrameDecoded;
    }
}
