/*
 * Encodes one byte array of audio into a list of byte arrays, so one input can yield several
 * outputs or none.
 */
using System;
using System.Collections.Generic;
namespace SOLTADEX.Passive.OSPlatform
{
    /// <summary>
    /// 音频编码器。
    /// </summary>
    public interface IAudioEncoder : IDisposable
    {
        bool IsDisposed { get; }

        List<byte[]> Encode(byte[] data);
    }
}
