using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace App.Net.Text
{
    /// <summary>
    /// Splits what a text connection reads into messages, each ending with one of the end tokens.
    /// </summary>
    internal class TokenStreamReader
    {
        private NetworkStream stream;
        private int maxMessageSize;
        private List<byte[]> endTokens;

        public TokenStreamReader(NetworkStream stream, int maxMessageSize, List<byte[]> endTokens)
        {
            this.stream = stream;
            this.maxMessageSize = maxMessageSize;
            this.endTokens = endTokens;
        }

        public NetworkStream GetStream() { return this.stream; }

        public int GetMaxMessageSize() { return this.maxMessageSize; }

        /// <summary>
        /// The first message held in buffer[0, length), end token included, taken out of the
        /// buffer; null while no end token has arrived.
        /// </summary>
        public byte[] ReadMessage(byte[] buffer, ref int length)
        {
            int end = -1;
            foreach (byte[] token in this.endTokens)
            {
                int index = IndexOf(buffer, length, token);
                if (index >= 0 && (end < 0 || index + token.Length < end))
                {
                    end = index + token.Length;
                }
            }
            if (end < 0)
            {
                return null;
            }
            byte[] message = new byte[end];
            Buffer.BlockCopy(buffer, 0, message, 0, end);
            Buffer.BlockCopy(buffer, end, buffer, 0, length - end);
            length -= end;
            return message;
        }

        private static int IndexOf(byte[] buffer, int length, byte[] token)
        {
            for (int i = 0; i + token.Length <= length; i++)
            {
                int j = 0;
                while (j < token.Length && buffer[i + j] == token[j])
                {
                    j++;
                }
                if (j == token.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// A text connection: the read buffer and the part of a message received so far. The buffer
    /// starts at the receive buffer size and grows up to one byte past the largest message.
    /// </summary>
    internal class TextConnectionContext : ConnectionContext
    {
        private TokenStreamReader reader;
        private byte[] buffer;
        private int length;

        /// <summary>
        /// idleTimeout: seconds the connection may stay silent, 0 for no limit (the only value
        /// the listeners give).
        /// </summary>
        public TextConnectionContext(TokenStreamReader reader, IPEndPoint remoteEndPoint, int receiveBufferSize, int idleTimeout)
            : base(reader.GetStream(), remoteEndPoint)
        {
            this.reader = reader;
            this.buffer = new byte[receiveBufferSize];
        }

        public byte[] GetBuffer() { return this.buffer; }

        public int GetOffset() { return this.length; }

        public int GetCount() { return this.buffer.Length - this.length; }

        public void OnBytesRead(int count)
        {
            this.length += count;
            int limit = this.reader.GetMaxMessageSize() + 1;
            if (this.length == this.buffer.Length && this.buffer.Length < limit)
            {
                Array.Resize(ref this.buffer, Math.Min(this.buffer.Length * 2, limit));
            }
        }

        public byte[] ReadMessage() { return this.reader.ReadMessage(this.buffer, ref this.length); }

        public bool IsMessageTooLarge() { return this.length > this.reader.GetMaxMessageSize(); }

        public bool IsBufferFull() { return this.length == this.buffer.Length; }
    }
}
