/*
 * Takes a logger and a listener through setters, gets and sets a SessionHandle, and transforms one
 * ProcessedMessage into another.
 */
using ESBasic.Loggers;
using System.Runtime.CompilerServices;
using Channels.Messaging;
using Messaging.Dispatch;
using Messaging4;

namespace Diagnostics
{
	internal interface LoggingComponentBase
	{
		[SpecialName]
		void Logger(IAgileLogger p0);

		[SpecialName]
		SessionHandle Formatter();

		[SpecialName]
		void Formatter(SessionHandle p0);

		[SpecialName]
		void Appender(IServerListener p0);

		ProcessedMessage Transform(ProcessedMessage p0);
	}
}
