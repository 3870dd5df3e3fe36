namespace Codec
{
    using aVngQGhCEZ8nH0HnGt4;
    using ByteBuffers;
    using O94cTGvi7VgUPEG6nGC;

    internal interface ConnectionState : ISessionState
    {
        byte BitDepth { get; }

        int SampleRate { get; }

        /// <summary>
        /// length is passed separately from data, so it may be less than the array length.
        /// </summary>
        TransportKind Encode(byte[] data, int length);

        FramePacket Decode(byte[] data, int length);
    }
}
