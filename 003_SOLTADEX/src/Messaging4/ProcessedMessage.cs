/*
 * A read-only view of a message: its remote endpoint, envelope header, integer id and payload
 * bytes.
 */
using System.Net;
using System.Runtime.CompilerServices;
using App.Messages;

namespace Messaging4
{
	internal interface ProcessedMessage
	{
		[SpecialName]
		IPEndPoint RemoteEndPoint();

		IMessageEnvelope Header { get; }

		int MessageId();

		byte[] Payload();
	}
}
