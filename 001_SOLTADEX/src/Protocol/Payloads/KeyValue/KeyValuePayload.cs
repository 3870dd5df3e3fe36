using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace Protocol.Payloads.KeyValue
{
    internal partial class KeyValuePayload : MessageBase
    {
        private string key;

        private string value;

        private int priority;

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string GetKey()
        {
            return this.key;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetKey(string value)
        {
            this.key = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string GetValue()
        {
            return this.value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetValue(string value)
        {
            this.value = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public int GetPriority()
        {
            return this.priority;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetPriority(int value)
        {
            this.priority = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public int GetSerializedSize()
        {
            byte[] valueBytes = Encoding.UTF8.GetBytes(this.value);
            byte[] keyBytes = Encoding.UTF8.GetBytes(this.key);
            return 12 + valueBytes.Length + keyBytes.Length;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize(byte[] buffer, int offset)
        {
            byte[] priorityBytes = BitConverter.GetBytes(this.priority);
            byte[] valueBytes = Encoding.UTF8.GetBytes(this.value);
            byte[] valueLengthBytes = BitConverter.GetBytes(valueBytes.Length);
            byte[] keyBytes = Encoding.UTF8.GetBytes(this.key);
            byte[] keyLengthBytes = BitConverter.GetBytes(keyBytes.Length);
            Buffer.BlockCopy(priorityBytes, 0, buffer, offset, 4);
            Buffer.BlockCopy(valueLengthBytes, 0, buffer, offset + 4, 4);
            Buffer.BlockCopy(valueBytes, 0, buffer, offset + 8, valueBytes.Length);
            Buffer.BlockCopy(keyLengthBytes, 0, buffer, offset + 8 + valueBytes.Length, 4);
            Buffer.BlockCopy(keyBytes, 0, buffer, offset + 12 + valueBytes.Length, keyBytes.Length);
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static KeyValuePayload Deserialize(byte[] buffer, int offset, int length)
        {
            int priority = BitConverter.ToInt32(buffer, offset);
            int valueLength = BitConverter.ToInt32(buffer, offset + 4);
            string value = Encoding.UTF8.GetString(buffer, offset + 8, valueLength);
            int keyLength = BitConverter.ToInt32(buffer, offset + 8 + valueLength);
            string key = Encoding.UTF8.GetString(buffer, offset + 8 + valueLength + 4, keyLength);
            return new KeyValuePayload(key, value, priority);
        }
    }
}
