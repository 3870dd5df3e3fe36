/*
 * Disposable audio decoder that turns one byte array into decoded bytes, with an IsDisposed check.
 */
using System;

namespace SOLTADEX.Passive.OSPlatform
{
    /// <summary>
    /// 音频解码器。
    /// </summary>
    public interface IAudioDecoder : IDisposable
    {
        bool IsDisposed { get; }

        byte[] Decode(byte[] data);
    }
}
