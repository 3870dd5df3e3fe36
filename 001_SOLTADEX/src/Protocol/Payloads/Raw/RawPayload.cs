using System;
using System.Runtime.CompilerServices;

namespace Protocol.Payloads.Raw
{
	internal partial class RawPayload : MessageBase
	{
		private byte[] data;

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public byte[] GetData()
		{
			return this.data;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public int GetSerializedSize()
		{
			return this.data.Length;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Serialize(byte[] buffer, int offset)
		{
			Buffer.BlockCopy(this.data, 0, buffer, offset, this.data.Length);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RawPayload Deserialize(byte[] buffer, int offset)
		{
			byte[] array = new byte[buffer.Length - offset];
			Buffer.BlockCopy(buffer, offset, array, 0, array.Length);
			return new RawPayload(array);
		}
	}
}
