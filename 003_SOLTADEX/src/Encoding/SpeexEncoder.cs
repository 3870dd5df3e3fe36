using System;

namespace Encoding
{
    /// <summary>
    /// Wraps a native encoder handle that must be released once through Dispose.
    /// </summary>
    internal class SpeexEncoder : IeJQ4gPAjjeITDwJ1Ye.IAudioEncoder, IDisposable
    {
        /// <summary>
        /// Incoming bytes are batched here until a full frame is available.
        /// </summary>
        private ESBasic.ObjectManagement.BatchQueue<byte> byteQueue;
        private IntPtr encoderHandle;
        private int frameSize;
        private int quality;
        private object locker;
        private object buffer;

        public bool IsDisposed => true;

        public SpeexEncoder(int quality, int sampleRate)
        {
        }

        public void Dispose()
        {
        }

        public byte[] Encode(byte[] data)
        {
            return null;
        }
    }
}
