using System;
using System.Runtime.CompilerServices;
using System.Net;

namespace Protocol.Headers
{
    [Serializable]
    internal class PacketHeader
    {
        private byte version;

        private IPEndPoint endpoint;

        private string label;

        private DateTime timestamp;

        private ulong id;

        private ulong sequence;

        private int length;

        private uint checksum;

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public byte GetVersion()
        {
            return this.version;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetVersion(byte value)
        {
            this.version = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public IPEndPoint GetEndpoint()
        {
            return this.endpoint;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetEndpoint(IPEndPoint value)
        {
            this.endpoint = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string GetLabel()
        {
            return this.label;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetLabel(string value)
        {
            this.label = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public DateTime GetTimestamp()
        {
            return this.timestamp;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetTimestamp(DateTime value)
        {
            this.timestamp = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ulong GetId()
        {
            return this.id;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetId(ulong value)
        {
            this.id = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ulong GetSequence()
        {
            return this.sequence;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetSequence(ulong value)
        {
            this.sequence = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public int GetLength()
        {
            return this.length;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetLength(int value)
        {
            this.length = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public uint GetChecksum()
        {
            return this.checksum;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetChecksum(uint value)
        {
            this.checksum = value;
        }
    }
}
