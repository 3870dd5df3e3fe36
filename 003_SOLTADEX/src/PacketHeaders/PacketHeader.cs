/*
 * Holds five integer header fields and packs them into a fixed 24-byte buffer: a 4-byte length
 * prefix, then each field in declaration order.
 */
using System;

namespace PacketHeaders
{
    class PacketHeader
    {
        private int senderId;
        private int messageId;
        private int fragmentIndex;
        private int fragmentCount;
        private int sequence;

        public int SenderId
        {
            get { return this.senderId; }
            set { this.senderId = value; }
        }

        public int MessageId
        {
            get { return this.messageId; }
            set { this.messageId = value; }
        }

        public int FragmentIndex
        {
            get { return this.fragmentIndex; }
            set { this.fragmentIndex = value; }
        }

        public int FragmentCount
        {
            get { return this.fragmentCount; }
            set { this.fragmentCount = value; }
        }

        public int Sequence
        {
            get { return this.sequence; }
            set { this.sequence = value; }
        }

        public byte[] Serialize()
        {
            // Six 4-byte slots, one for the length prefix and one for each of the five fields;
            // adding a field means changing this size and every offset below.
            byte[] buffer = new byte[24];
            // The prefix holds 20, the number of bytes after the prefix, not the full 24-byte
            // buffer size.
            byte[] lengthBytes = BitConverter.GetBytes(buffer.Length - 4);
            // BitConverter writes in the machine's byte order, so a reader must decode with the
            // same order.
            byte[] senderIdBytes = BitConverter.GetBytes(this.SenderId);
            byte[] messageIdBytes = BitConverter.GetBytes(this.MessageId);
            byte[] fragmentIndexBytes = BitConverter.GetBytes(this.FragmentIndex);
            byte[] fragmentCountBytes = BitConverter.GetBytes(this.FragmentCount);
            byte[] sequenceBytes = BitConverter.GetBytes(this.Sequence);
            // Offsets step by 4: length at 0, sender at 4, message at 8, fragment index at 12,
            // fragment count at 16, sequence at 20.
            Buffer.BlockCopy(lengthBytes, 0, buffer, 0, 4);
            Buffer.BlockCopy(senderIdBytes, 0, buffer, 4, 4);
            Buffer.BlockCopy(messageIdBytes, 0, buffer, 8, 4);
            Buffer.BlockCopy(fragmentIndexBytes, 0, buffer, 12, 4);
            Buffer.BlockCopy(fragmentCountBytes, 0, buffer, 16, 4);
            Buffer.BlockCopy(sequenceBytes, 0, buffer, 20, 4);
            return buffer;
        }
    }
}
