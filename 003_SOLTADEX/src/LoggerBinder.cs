/*
 * Stores a logger, a session handle and a server listener set by the caller, and wraps each
 * message passed to TransformItem in a new ProcessedMessageWrapper.
 */
using ESBasic;
using ESBasic.Loggers;
using Newtonsoft.Json;
using SOLTADEX.Communication.Basic;
using System.Runtime.CompilerServices;

internal class LoggerBinder : LoggingComponentBase
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetLogger(IAgileLogger logger)
	{
		this.logger = logger;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public SessionHandle GetSession()
	{
		return this.session;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetSession(SessionHandle session)
	{
		this.session = session;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void AttachListener(IServerListener listener)
	{
		this.serverListener = listener;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ProcessedMessage TransformItem(ProcessedMessage message)
	{
		// Returns a new wrapper around the given message, not the message itself.
		return new ProcessedMessageWrapper(message);
	}
}
