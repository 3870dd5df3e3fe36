using System;

/// <summary>
/// Which halves of an audio codec are created.
/// </summary>
internal enum CodecType
{
    EncodeOnly,
    DecodeOnly,
    EncodeAndDecode
}

/// <summary>
/// An audio codec that encodes one frame of 16-bit PCM and decodes one encoded frame; null means nothing came out.
/// </summary>
internal interface IAudioCodec : IDisposable
{
    bool IsDisposed { get; }

    byte[] Encode(byte[] uncompressedData);

    byte[] Decode(byte[] encodedData);
}
