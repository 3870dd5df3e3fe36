/*
 * Collects received bytes in a buffer and splits them into messages that end with the delimiter
 * held in the shared ConnectionState. Free space is the state's total length minus the bytes
 * buffered so far, and IsFull reports when none is left. AddBufferedBytes records newly written
 * bytes, and ReadMessage takes out one message, delimiter included, and decodes it with the
 * state's decoder.
 */
using System;
using System.Runtime.CompilerServices;
using ESBasic;
using ESBasic.Arithmetic;
using Connections;

namespace Readers
{
	internal sealed class PacketReader : ClientSessionBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public byte[] GetRawBuffer()
		{
			return this.buffer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public int GetBufferedLength()
		{
			return this.bufferedLength;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public int GetAvailableSpace()
		{
			return this.state.GetTotalLength() - this.bufferedLength;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddBufferedBytes(int count)
		{
			this.bufferedLength += count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ReadMessage()
		{
			string result = null;
			// ExecuteKMP searches the buffered bytes for the delimiter using kmpNext, which must
			// be built for that delimiter; a negative index means no message is complete yet, so
			// null is returned.
			int num = GenericKMP.ExecuteKMP<byte>(this.buffer, 0, this.bufferedLength, this.state.GetReceiveBuffer(), this.kmpNext);
			if (num >= 0)
			{
				// Example: a 2-byte delimiter found at index 5 gives a 7-byte message; with 10
				// bytes buffered, the last 3 move to the front and bufferedLength drops to 3.
				byte[] array = new byte[num + this.state.GetReceiveBuffer().Length];
				Buffer.BlockCopy(this.buffer, 0, array, 0, array.Length);
				if (this.bufferedLength != array.Length)
				{
					Buffer.BlockCopy(this.buffer, array.Length, this.buffer, 0, this.bufferedLength - array.Length);
				}
				this.bufferedLength -= array.Length;
				result = this.state.GetDecoder().GetString(array, 0, array.Length);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string PeekMessage()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsFull()
		{
			return this.state.GetTotalLength() == this.bufferedLength;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset()
		{
			this.bufferedLength = 0;
		}

		private ConnectionState state;

		private int bufferedLength;

		private byte[] buffer;

		private int[] kmpNext;
	}
}
