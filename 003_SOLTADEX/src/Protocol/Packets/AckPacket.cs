/*
 * Holds the acknowledgement state of a reliable UDP link (a timestamp, a resend count, the highest
 * id received, a receive cache count and a sliding window size) and converts it to and from a
 * fixed 32-byte layout. ToStream and FromStream must agree on the offsets 0, 8, 16, 24 and 28, and
 * BodyTotalLength reports how many bytes a caller must reserve.
 */
using System;
using System.Text;
using ContentBase = MessageBodies.IMessageBody;

namespace Protocol.Packets
{
    /// <summary>
    /// Ack for UDP's Reliability
    /// </summary>
    internal class AckPacket : ContentBase
    {
        /// <summary>
        /// The parameterless constructor leaves this at the creation time.
        /// </summary>
        private DateTime timestamp = DateTime.Now;
        private ulong resendCount = 0;
        private ulong maxIdReceived;
        private uint recvCacheCount = 0;
        private int slideWindowSize = 0;

        public AckPacket()
        { 
        
        }

        public AckPacket(DateTime dt, ulong _resendCount, ulong maxIDReceived, uint recvCacheCount, int _slideWindowSize)
        {
            this.timestamp = dt;
            this.resendCount = _resendCount;
            this.maxIdReceived = maxIDReceived;
            this.recvCacheCount = recvCacheCount;
            this.slideWindowSize = _slideWindowSize;
        }

        public int BodyTotalLength
        {
            // 8 (timestamp as double) + 8 + 8 + 4 + 4 = 32 bytes, matching the offsets used by
            // ToStream and FromStream.
            get { return sizeof(double) + sizeof(ulong) +sizeof(ulong)+ sizeof(uint) + sizeof(int); }
        }

        public DateTime GetTimestamp()
        {
            return this.timestamp;
        }
        public ulong GetResendCount()
        {
            return this.resendCount;
        }

        public ulong GetMaxIdReceived()
        {
            return this.maxIdReceived;
        }

        public uint GetRecvCacheCount()
        {
            return this.recvCacheCount;
        }

        public int GetSlideWindowSize()
        {
            return this.slideWindowSize;
        }

        public void ToStream(byte[] buffer, int offset)
        {
            // The timestamp is written as milliseconds since a fixed reference date read from
            // ResourceStrings, and FromStream parses the same string to restore it; the buffer
            // needs at least 32 bytes from offset.
            TimeSpan ts = this.timestamp - DateTime.Parse(ResourceStrings.GetString("MgAwADEAMAAtADAAMQAtADAAMQAgADAAMAA6ADAAMAA6ADAAMAA="));
            double tvalue = ts.TotalMilliseconds;

            // BitConverter uses the byte order of the running machine, so both ends must share
            // that order.
            byte[] bts = BitConverter.GetBytes(tvalue);
            Buffer.BlockCopy(bts, 0, buffer, offset, 8);

            bts = BitConverter.GetBytes(this.resendCount);
            Buffer.BlockCopy(bts, 0, buffer, offset+8, 8);

            bts = BitConverter.GetBytes(this.maxIdReceived);
            Buffer.BlockCopy(bts, 0, buffer, offset+16, 8);

            bts = BitConverter.GetBytes(this.recvCacheCount);
            Buffer.BlockCopy(bts, 0, buffer, offset + 24, 4);

            bts = BitConverter.GetBytes(this.slideWindowSize);
            Buffer.BlockCopy(bts, 0, buffer, offset + 28, 4);
        }

        public static AckPacket FromStream(byte[] buffer, int offset)
        {
            double dValue = BitConverter.ToDouble(buffer, offset);
            // AddMilliseconds reverses the subtraction in ToStream; a date before the reference
            // gives a negative value that still round-trips.
            DateTime dt = DateTime.Parse(ResourceStrings.GetString("MgAwADEAMAAtADAAMQAtADAAMQAgADAAMAA6ADAAMAA6ADAAMAA=")).AddMilliseconds(dValue);

            ulong sendCount = BitConverter.ToUInt64(buffer, offset+8);
            ulong maxRecvID = BitConverter.ToUInt64(buffer, offset + 16);
            uint recvCacheCount = BitConverter.ToUInt32(buffer, offset +24);
            int slideWindowSize = BitConverter.ToInt32(buffer, offset+28);

            AckPacket ack = new AckPacket(dt, sendCount, maxRecvID, recvCacheCount,slideWindowSize);

            return ack;
        }

    }
}
