/*
 * Reads and writes a fixed four-byte message header made of the gram type, the identity, then two
 * 0xFF bytes that Parse requires.
 */
namespace Headers
{
    internal class MessageHeader
    {
        private byte gramType = 0;
        private byte identity = 0;
        public const int HeaderLength = 4;

        public MessageHeader(byte gramType, byte _identity)
        {
            this.gramType = gramType;
            this.identity = _identity;
        }

        /// <summary>
        /// Returns null rather than throwing when the stream is under four bytes or bytes 2 and 3
        /// are not both 0xFF. For example, {1, 7, 0xFF, 0xFF} parses to gram type 1, identity 7.
        /// </summary>
        public static MessageHeader Parse(byte[] stream)
        {
            if (((stream.Length < 4) || (stream[2] != 0xff)) || (stream[3] != 0xff))
            {
                return null;
            }
            byte type = stream[0];
            byte num2 = stream[1];
            return new MessageHeader(type, num2);
        }

        /// <summary>
        /// Touches only the first four bytes, so result must be at least HeaderLength long.
        /// </summary>
        public void WriteTo(byte[] result)
        {
            result[0] = this.gramType;
            result[1] = this.identity;
            result[2] = 0xff;
            result[3] = 0xff;
        }

        public byte GetGramType()
        {
            return this.gramType;
        }

        public void SetGramType(byte value)
        {
            this.gramType = value;
        }

        public byte GetIdentity()
        {
            return this.identity;
        }

        public void SetIdentity(byte value)
        {
            this.identity = value;
        }
    }
}
