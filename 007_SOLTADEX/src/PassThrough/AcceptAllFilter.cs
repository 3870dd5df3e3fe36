namespace PassThrough
{
    /// <summary>
    /// A filter that accepts every message.
    /// </summary>
    internal sealed class AcceptAllFilter : IFilter
    {
        /// <summary>
        /// This always returns true.
        /// </summary>
        public bool AcceptsAll(Message p) { return true; }

        /// <summary>
        /// This always returns true.
        /// </summary>
        public bool AcceptsAny(Message p0) { return true; }

    }
}
