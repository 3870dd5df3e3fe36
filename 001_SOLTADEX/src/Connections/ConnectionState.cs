/*
 * Holds the values one connection's reader shares: the decoder that turns message bytes into text,
 * the network stream, the delimiter bytes PacketReader searches for, and the total length that
 * caps how many bytes it may buffer.
 */
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Codecs;

namespace Connections
{
	internal sealed class ConnectionState
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Decoder GetDecoder()
		{
			return this.decoder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDecoder(Decoder value)
		{
			this.decoder = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NetworkStream GetStream()
		{
			return this.stream;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetStream(NetworkStream value)
		{
			this.stream = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] GetReceiveBuffer()
		{
			return this.receiveBuffer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetReceiveBuffer(byte[] value)
		{
			this.receiveBuffer = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetTotalLength()
		{
			return this.totalLength;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTotalLength(int value)
		{
			this.totalLength = value;
		}

		private Decoder decoder;

		private NetworkStream stream;

		/// <summary>
		/// ReadMessage searches for this sequence and includes all of it at the end of each message
		/// it returns.
		/// </summary>
		private byte[] receiveBuffer;

		/// <summary>
		/// PacketReader measures free space and fullness against this value, so it should not
		/// exceed the reader's buffer length.
		/// </summary>
		private int totalLength;
	}
}
