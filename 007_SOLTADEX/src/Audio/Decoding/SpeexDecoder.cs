namespace Audio.Decoding;

using AudioJitterBuffer;
using Speex.Native;
using SOLTADEX.Passive.OSPlatform;
using System;

class SpeexDecoder: IAudioDecoder, IDisposable
{
    private IntPtr decoderHandle;
    private int frameSize;
    private object syncLock = new object();
    private volatile bool disposed;
    public bool IsDisposed => this.disposed;

    public SpeexDecoder(int sampleRate)
    {
        // One decoded frame is 20 ms of 16-bit mono audio, as SpeexEncoder takes it.
        int samples = sampleRate / 50;
        this.frameSize = samples * 2;
        this.decoderHandle = SpeexNative.SpeexDecoderInitialize2(sampleRate, samples);
    }

    public void Dispose()
    {
        lock (this.syncLock)
        {
            if (this.disposed)
            {
                return;
            }
            this.disposed = true;
            SpeexNative.SpeexDecoderDispose(this.decoderHandle);
        }
    }

    public byte[] Decode(byte[] encoded)
    {
        lock (this.syncLock)
        {
            if (this.disposed)
            {
                return null;
            }
            // An empty input yields the shared silence frame rather than a new array, so
            // callers share it.
            if (encoded.Length == 0)
            {
                return JitterBuffer.SilenceFrame;
            }
            try
            {
                // Output is always one frame of frameSize bytes; the native call reports no
                // decoded length.
                byte[] array = new byte[this.frameSize];
                SpeexNative.SpeexDecode2(this.decoderHandle, encoded, encoded.Length, array);
                return array;
            }
            catch(Exception)
            {
            }
        }
        // Null here means disposed or a swallowed native failure.
        return null;
    }
}
