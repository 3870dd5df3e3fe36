/*
 * Decodes a byte array, returning bytes, and separately raises FrameDecoded with a byte array.
 */
using System;
using ESBasic;

namespace SOLTADEX.Passive.OSPlatform
{
    /// <summary>
    /// 视频解码器。
    /// </summary>
    public interface IVideoDecoder : IDisposable
    {
        byte[] Decode(byte[] data);

        event CbGeneric<byte[]> FrameDecoded;
    }
}
