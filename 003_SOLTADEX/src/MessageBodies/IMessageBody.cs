namespace MessageBodies
{
    /// <summary>
    /// A message body that knows its length and writes itself into a buffer.
    /// </summary>
    internal interface IMessageBody
    {
        int BodyTotalLength { get; }

        void ToStream(byte[] buffer, int offset);
    }
}
