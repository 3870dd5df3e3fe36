/*
 * Pass-through audio decoder: Decode hands back the very array it receives, and Dispose only sets
 * the IsDisposed flag.
 */
using System;
using ESBasic;

namespace SOLTADEX.Passive.OSPlatform
{
    public class EmptyAudioDecoder : IAudioDecoder, IDisposable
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
    }
}
