using System.IO;
using System.Net;

namespace ChannelRequests
{
    /// <summary>
    /// A message on a channel between a client and the server: a header and the serialized
    /// contract it carries. On the wire the header comes first, then the body's length and the body.
    /// </summary>
    internal class Message
    {
        public Message(MessageHeader header, byte[] body)
        {
            this.Header = header;
            this.Body = body ?? new byte[0];
        }

        public MessageHeader Header { get; private set; }

        public byte[] Body { get; private set; }

        /// <summary>
        /// The endpoint the message came from; null for a message built here.
        /// </summary>
        public IPEndPoint SourceAddress { get; set; }

        public byte[] ToStream()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(this.Header.MessageType);
            writer.Write(this.Header.MessageID);
            writer.Write(this.Header.UserID ?? "");
            writer.Write(this.Header.DestUserID ?? "");
            writer.Write(this.Body.Length);
            writer.Write(this.Body);
            return stream.ToArray();
        }

        /// <summary>
        /// Reads one message; a stream that ends or breaks off throws.
        /// </summary>
        public static Message Read(BinaryReader reader, int maxLengthOfBody)
        {
            MessageHeader header = new MessageHeader(reader.ReadInt32(), reader.ReadInt32(), reader.ReadString(), reader.ReadString());
            int length = reader.ReadInt32();
            if (length < 0 || length > maxLengthOfBody)
            {
                throw new InvalidDataException("Message body of " + length + " bytes.");
            }

            byte[] body = reader.ReadBytes(length);
            if (body.Length < length)
            {
                throw new EndOfStreamException();
            }

            return new Message(header, body);
        }
    }
}
