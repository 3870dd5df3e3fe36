/*
 * Holds a four-byte packet header: major version, minor version and a 16-bit payload length. Parse
 * reads the header from a byte array and WriteTo writes it back into one. Each value has a
 * same-named getter and setter overload.
 */
using System;

namespace Packets3
{
    internal partial class PacketHeader
    {
        private byte majorVersion;

        public PacketHeader(byte majorVersion, byte minorVersion, ushort payloadLength)
        {
            this.majorVersion = majorVersion;
            this.minorVersion = minorVersion;
            this.payloadLength = payloadLength;
        }

        public byte MajorVersion()
        {
            return this.majorVersion;
        }

        public void MajorVersion(byte value)
        {
            this.majorVersion = value;
        }

        private byte minorVersion;

        public byte MinorVersion()
        {
            return this.minorVersion;
        }

        public void MinorVersion(byte value)
        {
            this.minorVersion = value;
        }

        private ushort payloadLength;

        public ushort PayloadLength()
        {
            return this.payloadLength;
        }

        public void PayloadLength(ushort value)
        {
            this.payloadLength = value;
        }

        public static PacketHeader Parse(byte[] data)
        {
            // Fewer than four bytes cannot hold the header, so this falls through to return null.
            if (data.Length >= 4)
            {
                byte major = data[0];
                byte minor = data[1];
                ushort length = BitConverter.ToUInt16(data, 2);
                // The payload must fit after the header. For a 10-byte array, length 6 passes (6 +
                // 4 = 10) and length 7 returns null.
                if (length + 4 <= data.Length)
                {
                    return new PacketHeader(major, minor, length);
                }
            }

            return null;
        }

        /// <summary>
        /// 将当前内容序列化到指定的字节数组<paramref name="buffer"></paramref>。
        /// </summary>
        public void WriteTo(byte[] buffer)
        {
            // BitConverter uses the machine's byte order, matching Parse. The buffer needs at
            // least four bytes, and only the first four are written.
            var lengthBytes = BitConverter.GetBytes(payloadLength);
            buffer[0] = majorVersion;
            buffer[1] = minorVersion;
            buffer[2] = lengthBytes[0];
            buffer[3] = lengthBytes[1];
        }
    }
}
