/*
 * Wraps a native Speex audio library to turn fixed-size frames of 16-bit PCM into compressed bytes
 * and back. The constructor sizes frames from the sample rate and initialises the native encoder
 * and/or decoder according to the CodecType. Encode and Decode convert between byte and short
 * arrays around the native calls, and Dispose releases the same native halves. The native
 * functions take no handle, so no argument ties the state they act on to an instance.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

internal class SpeexCodec : IDisposable, IAudioCodec
{
    private int frameSize;
    private int encodedFrameSize;
    private CodecType useType;
    private volatile bool isDisposed;
    private bool silenceDetect;

    public SpeexCodec(int sampleRate, int quality, CodecType useType)
    {
        // Defaults that the following lines replace, except silenceDetect, which stays true and is
        // passed to native initialisation.
        this.frameSize = 160;
        this.encodedFrameSize = 200;
        this.useType = CodecType.EncodeAndDecode;
        this.isDisposed = false;
        this.silenceDetect = true;
        // Quality outside 0 to 10 throws before any native call is made.
        if ((quality < 0) || (quality > 10))
        {
            throw new Exception(StringDecoder.Decode("cQB1AGEAbABpAHQAeQAgAHYAYQBsAHUAZQAgAG0AdQBzAHQAIABiAGUAIABiAGUAdAB3AGUAZQBuACAAMAAgAGEAbgBkACAAMQAwAC4A"));
        }
        // Frames are a fiftieth of a second. At 8000 Hz that gives 160 samples and a 200-byte
        // encoded buffer; at 16000 Hz it gives 320 and 400.
        this.frameSize = sampleRate / 50;
        this.encodedFrameSize = (this.frameSize * 200) / 160;
        this.useType = useType;
        // The shared setup runs before the encoder and decoder are initialised.
        InitializeSpeex(sampleRate, this.encodedFrameSize, this.silenceDetect);
        if (this.useType != CodecType.DecodeOnly)
        {
            InitializeEncoder(quality);
        }
        if (this.useType != CodecType.EncodeOnly)
        {
            InitializeDecoder();
        }
    }

    public byte[] Decode(byte[] encodedData)
    {
        // Returns null for an encode-only codec, after Dispose, or when anything throws, including
        // a null input.
        if ((this.useType != CodecType.EncodeOnly) && !this.isDisposed)
        {
            try
            {
                // Output is always frameSize samples, so the result is frameSize * 2 bytes
                // whatever the input length.
                short[] pcmData = new short[this.frameSize];
                Decode2(encodedData.Length, encodedData, pcmData);
                return this.ToBytes(pcmData);
            }
            catch (Exception)
            {
                return null;
            }
        }
        return null;
    }

    public byte[] Encode(byte[] uncompressedData)
    {
        if ((this.useType == CodecType.DecodeOnly) || this.isDisposed)
        {
            return null;
        }
        // Input must be exactly one frame of 16-bit samples, e.g. 320 bytes at 8000 Hz. This check
        // sits outside the try, so bad input throws rather than returning null.
        if (uncompressedData.Length != (this.frameSize * 2))
        {
            throw new ArgumentException(StringDecoder.Decode("SQBuAHYAYQBsAGkAZAAgAEQAYQB0AGEAIABMAGUAbgBnAHQAaAAuAA=="));
        }
        try
        {
            short[] pcmData = this.ToShorts(uncompressedData);
            byte[] dst = new byte[this.encodedFrameSize];
            int count = Encode(pcmData, dst);
            // A zero count from the native encoder yields an empty array rather than null, so
            // callers can tell it apart from failure.
            if (count == 0)
            {
                return new byte[0];
            }
            // The native call writes into a maximum-size buffer; only the count bytes it reports
            // are copied out.
            byte[] buffer3 = new byte[count];
            Buffer.BlockCopy(dst, 0, buffer3, 0, count);
            return buffer3;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public void Dispose()
    {
        // The flag is set first so new Encode and Decode calls return null. The pause gives calls
        // already past that check time to finish before native state is released.
        this.isDisposed = true;
        Thread.Sleep(500);
        if (this.useType != CodecType.DecodeOnly)
        {
            DisposeEncoder();
        }
        if (this.useType != CodecType.EncodeOnly)
        {
            DisposeDecoder();
        }
    }

    [DllImport("AudioEngineCore.dll", EntryPoint="Decode")]
    internal static extern void Decode2(int length, byte[] encoded, short[] pcmData);
    [DllImport("AudioEngineCore.dll", EntryPoint="DisposeDecoder")]
    private static extern void DisposeDecoder();
    [DllImport("AudioEngineCore.dll", EntryPoint="DisposeEncoder")]
    private static extern void DisposeEncoder();
    [DllImport("AudioEngineCore.dll", EntryPoint="Encode")]
    private static extern int Encode(short[] pcmData, byte[] dst);
    [DllImport("AudioEngineCore.dll", EntryPoint="InitializeDecoder")]
    private static extern void InitializeDecoder();
    [DllImport("AudioEngineCore.dll", EntryPoint="InitializeEncoder")]
    private static extern void InitializeEncoder(int quality);
    [DllImport("AudioEngineCore.dll", EntryPoint="InitializeSpeex")]
    private static extern void InitializeSpeex(int sampleRate, int encodedFrameSize, bool returnWideBand);
    [DllImport("AudioEngineCore.dll", EntryPoint="SilenceDetect")]
    internal static extern void SilenceDetectNative(bool silenceRemove);
    private short[] ToShorts(byte[] buffer)
    {
        // Each pair of bytes becomes one short in the platform's byte order; Encode has already
        // ensured the length is even.
        short[] numArray = new short[buffer.Length / 2];
        int num = 0;
        for (int i = 0; i < buffer.Length; i += 2)
        {
            numArray[num] = BitConverter.ToInt16(buffer, i);
            num++;
        }
        return numArray;
    }

    private byte[] ToBytes(short[] data)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            for (int i = 0; i < data.Length; i++)
            {
                // Each sample is written as two bytes in the platform's byte order, mirroring
                // ToShorts.
                byte[] bytes = BitConverter.GetBytes(data[i]);
                stream.Write(bytes, 0, 2);
            }
            return stream.ToArray();
        }
    }

    public bool IsDisposed
    {
        get
        {
            return this.isDisposed;
        }
    }

    public bool SilenceDetect
    {
        get
        {
            return this.silenceDetect;
        }
        set
        {
            // Updates both the managed flag and the native setting; the native call is made even
            // after Dispose.
            this.silenceDetect = value;
            SilenceDetectNative(value);
        }
    }
}
