/*
 * Pass-through audio encoder. Encode puts the same input array, not a copy, into a new list as its
 * single element, and Dispose only sets IsDisposed.
 */
using System;
using System.Collections.Generic;
using ESBasic;

namespace SOLTADEX.Passive.OSPlatform
{
    public class EmptyAudioEncoder : IAudioEncoder, IDisposable
    {
        public bool IsDisposed { get; set; }

        public void Dispose()
        {
            this.IsDisposed = true;
        }

        public List<byte[]> Encode(byte[] data)
        {
            List<byte[]> result = new List<byte[]>();
            result.Add(data);
            return result;
        }
    }
}
