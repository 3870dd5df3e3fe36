/*
 * Contract for a processor: CanProcess screens a message type, and ProcessMessage returns a result
 * Message.
 */
using ChannelRequests;

namespace App.Processing.Contracts
{
	internal interface IMessageProcessor
	{
		bool CanProcess(int messageType);
		Message ProcessMessage(Message message);
	}
}
