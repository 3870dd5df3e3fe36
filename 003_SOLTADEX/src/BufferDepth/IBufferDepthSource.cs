namespace BufferDepth
{
    /// <summary>
    /// What AdaptiveBuffer implements; nothing calls it through this interface.
    /// </summary>
    internal interface IBufferDepthSource
    {
    }
}
