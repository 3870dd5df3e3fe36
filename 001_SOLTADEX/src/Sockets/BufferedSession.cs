/*
 * A client session that allocates its own byte buffer of the requested size and passes the stream,
 * endpoint, handler and last parameter to ClientSessionBase.
 */
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using ESBasic;
using ESBasic.Arithmetic;

namespace Sockets
{
	internal sealed class BufferedSession : ClientSessionBase
	{
		private byte[] buffer;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BufferedSession(NetworkStream stream, IPEndPoint remoteEndPoint, int bufferSize, CbGeneric<ClientSession, ChannelRequests.Message> messageHandler, int baseParameter) : base(stream, remoteEndPoint, messageHandler, baseParameter)
		{
			// A negative bufferSize makes this allocation throw.
			this.buffer = new byte[bufferSize];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public byte[] GetBuffer()
		{
			return this.buffer;
		}
	}
}
