namespace Packets2
{
    using System;
    using System.Runtime.CompilerServices;
    using App.FrameCodec;
    
    internal partial class Packet
    {
        /// <summary>
        /// Frame Header
        /// </summary>
        private FrameHeader header;
        /// <summary>
        /// Extended payload length field, min is zero, it maybe is 2Bytes or 8Bytes.
        /// </summary>
        private byte[] extendedPayloadLength;
        /// <summary>
        /// Masking key field, default length is 4Bytes.if no Masking key,it default to Byte[0];
        /// </summary>
        private byte[] maskingKey;
        /// <summary>
        /// Payload data
        /// </summary>
        private byte[] payloadData;

        private Packet(FrameHeader header, byte[] extendedPayloadLength, byte[] maskingKey, byte[] payloadData)
        {
            this.header = header;
            this.extendedPayloadLength = extendedPayloadLength;
            this.maskingKey = maskingKey;
            this.payloadData = payloadData;
        }

        /// <summary>
        /// Get Frame header.
        /// </summary>
        internal FrameHeader Header
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.header;
            }
        }
        
        /// <summary>
        /// Decodes a frame from the received bytes. Returns null when the bytes do not yet hold a whole frame.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        /// <param name="sizeOfDecoded"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Packet Parse(byte[] data, int length, out int sizeOfDecoded)
        {
            FrameHeader frameHeader;
            byte[] buffer;
            byte[] buffer2;
            byte[] dataBuffer;
            
            // sizeOfDecoded stays zero whenever null is returned, so the caller must keep the
            // bytes and call again once more have arrived.
            sizeOfDecoded = 0;
            
            // Two bytes are the smallest frame header, so anything shorter cannot yet be parsed.
            if (length < 2)
            {
                return null;
            }
            frameHeader = new FrameHeader(data);
            buffer = new byte[0];
            buffer2 = new byte[0];
            dataBuffer = new byte[0];
            // A 7-bit length of 126 means the real length follows in the next 2 bytes, and 127
            // means it follows in the next 8 bytes.
            if (frameHeader.GetPayloadLength() == 126)
            {
                buffer = new byte[2];
                if (length < 4)
                {
                    return null;
                }
                Buffer.BlockCopy(data, 2, buffer, 0, 2);
            }
            else if (frameHeader.GetPayloadLength() == 127)
            {
                buffer = new byte[8];
                if (length < 10)
                {
                    return null;
                }
                Buffer.BlockCopy(data, 2, buffer, 0, 8);
            }
            if (frameHeader.GetMasked())
            {
                buffer2 = new byte[4];
                // The masking key follows the extended length, so it needs 2 + extended length + 4
                // bytes, e.g. 8 bytes when the extended length is 2 bytes.
                if (length < buffer.Length + 6)
                {
                    return null;
                }
                Buffer.BlockCopy(data, buffer.Length + 2, buffer2, 0, 4);
            }
            if (buffer.Length == 0)
            {
                // Here the 7-bit value is the payload length, e.g. a masked 5-byte payload needs 2
                // + 4 + 5 = 11 bytes.
                if (length < buffer.Length + buffer2.Length + 2 + frameHeader.GetPayloadLength())
                {
                    return null;
                }
                dataBuffer = new byte[(int) frameHeader.GetPayloadLength()];
                Buffer.BlockCopy(data, buffer.Length + buffer2.Length + 2, dataBuffer, 0, dataBuffer.Length);
            }
            else if (buffer.Length == 2)
            {
                // The 16-bit length is big-endian, e.g. bytes 0x01 0x00 give 256.
                int num = buffer[0] * 256 + buffer[1];
                if (length < buffer.Length + buffer2.Length + 2 + num)
                {
                    return null;
                }
                dataBuffer = new byte[num];
                Buffer.BlockCopy(data, buffer.Length + buffer2.Length + 2, dataBuffer, 0, dataBuffer.Length);
            }
            else
            {
                // The 64-bit length is assembled big-endian, so a top byte of 0x80 or more makes
                // num2 negative.
                long num2 = 0L;
                for (int index = 0; index < 8; index++)
                {
                    num2 = (num2 << 8) | buffer[index];
                }
                // The check is done by subtraction rather than adding num2 to the header size, so
                // a huge declared length cannot overflow the sum; negative lengths are rejected
                // here too.
                if (num2 < 0L || num2 > (long) length - (buffer.Length + buffer2.Length + 2))
                {
                    return null;
                }
                dataBuffer = new byte[num2];
                Buffer.BlockCopy(data, buffer.Length + buffer2.Length + 2, dataBuffer, 0, dataBuffer.Length);
            }
            // Unmasking runs after the copy, so the caller's buffer is left unchanged.
            if (frameHeader.GetMasked())
            {
                dataBuffer = ApplyMask(dataBuffer, buffer2);
            }
            // This is the number of bytes the frame used; any bytes after it belong to the next
            // frame.
            sizeOfDecoded = buffer.Length + buffer2.Length + 2 + dataBuffer.Length;
            return new Packet(frameHeader, buffer, buffer2, dataBuffer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ApplyMask(byte[] data, byte[] key)
        {
            // The 4-byte key repeats over the payload, so byte i uses key[i % 4]. Applying the
            // mask a second time gives back the original bytes.
            for (int i = 0; i < data.Length; i++)
            {
                // This changes the array in place, and the same array is returned.
                data[i] = (byte) (data[i] ^ key[i % 4]);
            }
            return data;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] CopyBytes(byte[] source, int offset, int count)
        {
            byte[] buffer = null;
            buffer = new byte[count];
            Buffer.BlockCopy(source, offset, buffer, 0, count);
            return ((buffer != null) ? buffer : new byte[count]);
        }
        /// <summary>
        /// Concatenates the header, the extended payload length, the masking key and the payload data.
        /// </summary>
        /// <returns></returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Serialize()
        {
            int num = 0;
            byte[] buffer;
            // The total size is the fixed 2-byte header plus the optional fields plus the payload.
            // A field that is absent adds 0 because it is an empty array.
            buffer = new byte[(2 + this.extendedPayloadLength.Length) + this.maskingKey.Length + this.payloadData.Length];
            // Only the first 2 bytes from BuildHeader are copied, and the extended length is
            // written right after them.
            Buffer.BlockCopy(this.header.BuildHeader(), 0, buffer, num, 2);
            num += 2;
            
            Buffer.BlockCopy(this.extendedPayloadLength, 0, buffer, 2, this.extendedPayloadLength.Length);
            num += this.extendedPayloadLength.Length;
            Buffer.BlockCopy(this.maskingKey, 0, buffer, 2 + this.extendedPayloadLength.Length, this.maskingKey.Length);
            num += this.maskingKey.Length;
            Buffer.BlockCopy(this.payloadData, 0, buffer, (2 + this.extendedPayloadLength.Length) + this.maskingKey.Length, this.payloadData.Length);
            return buffer;
        }

        /// <summary>
        /// Get the PayloadData of Data Frame.
        /// </summary>
        public byte[] Content
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.payloadData;
            }
        }
    }
}
