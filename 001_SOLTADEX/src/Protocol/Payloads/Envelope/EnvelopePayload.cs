using System;
using System.Runtime.CompilerServices;

namespace Protocol.Payloads.Envelope
{
    internal partial class EnvelopePayload : MessageBase
    {
        public static int HeaderSize;

        private ulong nonce;

        private FragmentPosition kind;

        private ESBasic.DataBuffer body;

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public int GetSerializedSize()
        {
            return this.body.Length + EnvelopePayload.HeaderSize;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ulong GetNonce()
        {
            return this.nonce;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public FragmentPosition GetKind()
        {
            return this.kind;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ESBasic.DataBuffer GetBody()
        {
            return this.body;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize(byte[] buffer, int offset)
        {
            byte[] nonceBytes = BitConverter.GetBytes(this.nonce);
            Buffer.BlockCopy(nonceBytes, 0, buffer, offset, 8);
            buffer[offset + 8] = (byte)this.kind;
            Buffer.BlockCopy(this.body.Data, this.body.Offset, buffer, offset + 12, this.body.Length);
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EnvelopePayload Deserialize(byte[] buffer, int offset, int length)
        {
            ulong nonce = BitConverter.ToUInt64(buffer, offset);
            FragmentPosition kind = (FragmentPosition)buffer[offset + 8];
            ESBasic.DataBuffer body = new ESBasic.DataBuffer(buffer, offset + 12, length - 12);
            return new EnvelopePayload(nonce, body, kind);
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static EnvelopePayload()
        {
            EnvelopePayload.HeaderSize = 12;
        }
    }
}
