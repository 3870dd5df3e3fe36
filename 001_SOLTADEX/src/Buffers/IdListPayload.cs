using System;
using System.Runtime.CompilerServices;

namespace Buffers
{
    internal partial class IdListPayload : MessageBase
    {
        private ulong head;

        private ulong tail;

        private ulong[] items;

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ulong GetHead()
        {
            return this.head;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetHead(ulong value)
        {
            this.head = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ulong GetTail()
        {
            return this.tail;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetTail(ulong value)
        {
            this.tail = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ulong[] GetItems()
        {
            return this.items;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetItems(ulong[] value)
        {
            this.items = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public int GetSerializedSize()
        {
            return this.items.Length * 8 + 4 + 16 + 4;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize(byte[] buffer, int offset)
        {
            byte[] headBytes = BitConverter.GetBytes(this.head);
            Buffer.BlockCopy(headBytes, 0, buffer, offset, 8);
            byte[] tailBytes = BitConverter.GetBytes(this.tail);
            Buffer.BlockCopy(tailBytes, 0, buffer, offset + 8, 8);
            byte[] countBytes = BitConverter.GetBytes(this.items.Length);
            Buffer.BlockCopy(countBytes, 0, buffer, offset + 16, 4);
            for (int i = 0; i < this.items.Length; i++)
            {
                byte[] itemBytes = BitConverter.GetBytes(this.items[i]);
                Buffer.BlockCopy(itemBytes, 0, buffer, offset + 20 + 8 * i, 8);
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IdListPayload Deserialize(byte[] buffer, int offset, int length)
        {
            ulong head = BitConverter.ToUInt64(buffer, offset);
            ulong tail = BitConverter.ToUInt64(buffer, offset + 8);
            int count = BitConverter.ToInt32(buffer, offset + 16);
            if (count < 0 || (long)count * 8 > (long)buffer.Length - offset - 20)
            {
                throw new ArgumentOutOfRangeException(nameof(buffer));
            }
            ulong[] items = new ulong[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = BitConverter.ToUInt64(buffer, offset + 20 + i * 8);
            }
            return new IdListPayload(head, tail, items);
        }
    }
}
