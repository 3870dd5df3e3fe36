/*
 * Compresses 16-bit mono PCM into Speex frames through a native encoder handle that the
 * constructor creates and Dispose frees once. Encode takes exactly one frame of sampleRate/50
 * samples. It returns a trimmed copy of the encoder output, an empty array when the encoder
 * reports zero bytes, or null after disposal or on an exception. The pipeline-facing Encode
 * overload gathers input in frameQueue and passes each whole frame to the first. One lock
 * serializes Encode and Dispose, so the handle is not freed during a call.
 */
namespace Audio.Encoding;

using ESBasic.ObjectManagement;
using Speex.Native;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

class SpeexEncoder: IAudioEncoder, SOLTADEX.Passive.OSPlatform.IAudioEncoder, IDisposable
{
    private BatchQueue<byte> frameQueue;
    private IntPtr encoderHandle;
    private int frameSize;
    private int maxEncodedSize;
    private object syncLock = new object();
    private volatile bool disposed;
    public bool IsDisposed => this.disposed;

    public SpeexEncoder(int quality, int sampleRate)
    {
        // One frame is 20 ms of 16-bit mono audio: 320 samples, 640 bytes at 16000 Hz. An encoded
        // frame is never longer than the PCM it came from.
        int samples = sampleRate / 50;
        this.frameSize = samples * 2;
        this.maxEncodedSize = this.frameSize;
        this.frameQueue = new BatchQueue<byte>();
        this.encoderHandle = SpeexNative.SpeexEncoderInitialize2(sampleRate, quality, 2, samples, false, false);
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
            // Waits half a second while holding the lock before freeing the native encoder; an
            // Encode call blocked on the lock then sees disposed and returns null.
            Thread.Sleep(500);
            SpeexNative.SpeexEncoderDispose(this.encoderHandle);
        }
    }

    public byte[] Encode(byte[] frame)
    {
        lock (this.syncLock)
        {
            if (this.disposed)
            {
                return null;
            }
            // A wrong length throws instead of returning null; for example, 600 bytes at 16000 Hz
            // throws because a frame must be 640.
            if (frame.Length != this.frameSize)
            {
                throw new ArgumentException(string.Format("不正确的帧大小：[{0}]", frame.Length));
            }
            try
            {
                byte[] array = new byte[this.maxEncodedSize];
                int num = SpeexNative.SpeexEncode2(this.encoderHandle, frame, array);
                if (num == 0)
                {
                    return new byte[0];
                }
                // The native call fills a frame-sized scratch buffer and returns the count it
                // used, so only those bytes are copied out (for example, 38 of 640).
                byte[] array2 = new byte[num];
                Buffer.BlockCopy(array, 0, array2, 0, num);
                return array2;
            }
            catch(Exception)
            {
            }
        }
        return null;
    }

    /// <summary>
    /// The audio pipeline's form: input of any length is gathered in frameQueue, and each whole
    /// frame is encoded.
    /// </summary>
    List<byte[]> SOLTADEX.Passive.OSPlatform.IAudioEncoder.Encode(byte[] data)
    {
        List<byte[]> encoded = new List<byte[]>();
        this.frameQueue.Enqueue(data);
        for (byte[] frame = this.frameQueue.Dequeue(this.frameSize); frame != null; frame = this.frameQueue.Dequeue(this.frameSize))
        {
            // Entries can be null if the encoder is disposed between frames or the native call
            // throws.
            encoded.Add(this.Encode(frame));
        }
        return encoded;
    }
}
