/*
 * Splits a frame's two-byte header into flag bits, a 4-bit opcode, a mask bit and a 7-bit length,
 * and packs those fields back into two bytes. Only the constructor sets the fields and the getters
 * only read them, so BuildHeader returns exactly the two bytes that were parsed.
 */
using System.Runtime.CompilerServices;

namespace App.FrameCodec
{
	internal class FrameHeader
	{
		private bool fin;

		private bool rsv1;

		private bool rsv2;

		private bool rsv3;

		private sbyte opcode;

		private bool masked;

		private sbyte payloadLength;

		/// <summary>
		/// Reads the first two bytes of a frame: the flags and opcode, then the mask bit and the
		/// 7-bit payload length.
		/// </summary>
		public FrameHeader(byte[] data)
		{
			// data must hold at least two bytes, and any bytes after index 1 are ignored.
			this.fin = (data[0] & 128) != 0;
			this.rsv1 = (data[0] & 64) != 0;
			this.rsv2 = (data[0] & 32) != 0;
			this.rsv3 = (data[0] & 16) != 0;
			// Masking to 4 and 7 bits keeps both sbyte fields non-negative, from 0 to 15 and from
			// 0 to 127.
			this.opcode = (sbyte)(data[0] & 15);
			this.masked = (data[1] & 128) != 0;
			this.payloadLength = (sbyte)(data[1] & 127);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool GetFin()
		{
			return this.fin;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool GetRsv1()
		{
			return this.rsv1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool GetRsv2()
		{
			return this.rsv2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool GetRsv3()
		{
			return this.rsv3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public sbyte GetOpcode()
		{
			return this.opcode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public bool GetMasked()
		{
			return this.masked;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public sbyte GetPayloadLength()
		{
			return this.payloadLength;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] BuildHeader()
		{
			byte[] array = new byte[2];
			if (this.fin)
			{
				array[0] ^= 128;
			}
			if (this.rsv1)
			{
				array[0] ^= 64;
			}
			if (this.rsv2)
			{
				array[0] ^= 32;
			}
			if (this.rsv3)
			{
				array[0] ^= 16;
			}
			// XOR onto a zeroed array works like OR here because no two fields share a bit; for
			// example, fin with opcode 1, no mask and length 5 gives 0x81, 0x05.
			array[0] ^= (byte)this.opcode;
			if (this.masked)
			{
				array[1] ^= 128;
			}
			array[1] ^= (byte)this.payloadLength;
			return array;
		}
	}
}
