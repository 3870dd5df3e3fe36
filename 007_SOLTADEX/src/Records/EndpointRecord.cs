/*
 * A record of a remote endpoint with a label, creation time, priority, retry count, traffic
 * counters, checksum, flags, sequence and acknowledgement numbers, and a timeout. Each field has a
 * getter and a same-named setter overload that stores the value as given, with no checks or
 * derived values.
 */
using System;
using System.Net;

namespace Records
{
    /// <summary>
    /// Marks the type for runtime serialization, which covers the private fields below.
    /// </summary>
    [Serializable]
    internal class EndpointRecord
    {
        public IPEndPoint RemoteEndPoint()
        {
            return this.remoteEndPoint;
        }

        /// <summary>
        /// Stays null until set, as does label; no member here builds or checks it.
        /// </summary>
        private IPEndPoint remoteEndPoint;

        public void RemoteEndPoint(IPEndPoint value)
        {
            this.remoteEndPoint = value;
        }

        public string Label()
        {
            return this.label;
        }

        private string label;

        public void Label(String value)
        {
            this.label = value;
        }

        public DateTime CreatedAt()
        {
            return this.createdAt;
        }

        /// <summary>
        /// Defaults to DateTime.MinValue; nothing here stamps the current time.
        /// </summary>
        private DateTime createdAt;

        public void CreatedAt(DateTime value)
        {
            this.createdAt = value;
        }

        public int Priority()
        {
            return this.priority;
        }

        /// <summary>
        /// Any int is accepted, including negatives; nothing here compares priorities.
        /// </summary>
        private int priority;

        public void Priority(int value)
        {
            this.priority = value;
        }

        public int Retries()
        {
            return this.retries;
        }

        private int retries;

        public void Retries(int value)
        {
            this.retries = value;
        }

        public ulong BytesSent()
        {
            return this.bytesSent;
        }

        /// <summary>
        /// The byte and packet counters start at zero and change only through their setters; no
        /// member adds to them.
        /// </summary>
        private ulong bytesSent;

        public void BytesSent(ulong value)
        {
            this.bytesSent = value;
        }

        public ulong BytesReceived()
        {
            return this.bytesReceived;
        }

        private ulong bytesReceived;

        public void BytesReceived(ulong value)
        {
            this.bytesReceived = value;
        }

        public ulong PacketsSent()
        {
            return this.packetsSent;
        }

        private ulong packetsSent;

        public void PacketsSent(ulong value)
        {
            this.packetsSent = value;
        }

        public ulong PacketsReceived()
        {
            return this.packetsReceived;
        }

        private ulong packetsReceived;

        public void PacketsReceived(ulong value)
        {
            this.packetsReceived = value;
        }

        public uint Checksum()
        {
            return this.checksum;
        }

        /// <summary>
        /// Stored as given; the class never computes it or checks it against the other fields.
        /// </summary>
        private uint checksum;

        public void Checksum(uint value)
        {
            this.checksum = value;
        }

        public ushort Flags()
        {
            return this.flags;
        }

        private ushort flags;

        public void Flags(ushort value)
        {
            this.flags = value;
        }

        public ulong SequenceNumber()
        {
            return this.sequenceNumber;
        }

        private ulong sequenceNumber;

        public void SequenceNumber(ulong value)
        {
            this.sequenceNumber = value;
        }

        public ulong AckNumber()
        {
            return this.ackNumber;
        }

        private ulong ackNumber;

        public void AckNumber(ulong value)
        {
            this.ackNumber = value;
        }

        public ulong Timeout()
        {
            return this.timeout;
        }

        /// <summary>
        /// Held as a raw ulong; this code fixes no unit for it.
        /// </summary>
        private ulong timeout;

        public void Timeout(ulong value)
        {
            this.timeout = value;
        }
    }
}
