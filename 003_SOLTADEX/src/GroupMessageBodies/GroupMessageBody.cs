/*
 * Holds a message body as a raw byte array, which can be read out of a larger stream or written
 * back into one.
 */
namespace GroupMessageBodies
{
    using MessageBodies;
    using System;

    internal class GroupMessageBody : IMessageBody
    {
        private byte[] data;

        public GroupMessageBody(byte[] _data)
        {
            this.data = _data;
        }

        public int BodyTotalLength
        {
            get
            {
                return this.data.Length;
            }
        }

        /// <summary>
        /// Copies everything from bodyIndex to the end of the stream. For a 20-byte stream and
        /// index 4 the body is 16 bytes.
        /// </summary>
        public static GroupMessageBody FromBytesAt(byte[] stream, int bodyIndex)
        {
            byte[] destinationArray = new byte[stream.Length - bodyIndex];
            Buffer.BlockCopy(stream, bodyIndex, destinationArray, 0, destinationArray.Length);
            return new GroupMessageBody(destinationArray);
        }

        public byte[] GetBody()
        {
            return this.data;
        }

        /// <summary>
        /// The result array must hold offset plus BodyTotalLength bytes.
        /// </summary>
        public void ToStream(byte[] result, int offset)
        {
            Buffer.BlockCopy(this.data, 0, result, offset, this.data.Length);
        }
    }
}
