using System;

namespace Decoding
{
    /// <summary>
    /// Wraps a native decoder handle that must be released once through Dispose.
    /// </summary>
    internal class SpeexDecoder : oQtG9NPuXBuWQxocNf5.IAudioDecoder, IDisposable
    {
        private IntPtr decoderHandle;
        private int frameSize;
        /// <summary>
        /// Serialises access to the native handle.
        /// </summary>
        private object locker;
        private object buffer;

        public bool IsDisposed => true;

        public SpeexDecoder(int sampleRate)
        {
        }

        public void Dispose()
        {
        }

        public byte[] Decode(byte[] data)
        {
            return null;
        }
    }
}
