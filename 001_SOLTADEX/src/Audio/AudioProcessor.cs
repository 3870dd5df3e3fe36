namespace Audio
{
    using System.Collections.Generic;

    internal interface AudioProcessor
    {
        float Volume { get; set; }

        /// <summary>
        /// Combines the given list of buffers into one returned byte array.
        /// </summary>
        byte[] MixBuffers(IList<byte[]> buffers);
    }
}
