/*
 * Describes a disposable channel that has a settable AgileIPE address, reports whether it is busy
 * and its queue length, and accepts messages through TrySend.
 */
using SOLTADEX.Communication.Basic;
using System;
using System.Runtime.CompilerServices;
using Connections.Engine;
using Messaging4;

namespace ChannelState2
{
	internal interface IBusyChannel : ChannelDescriptor, IDisposable
	{
		[SpecialName]
		AgileIPE Address();

		[SpecialName]
		void Address(AgileIPE p0);

		[SpecialName]
		bool IsBusy();

		/// <summary>
		/// TrySend takes a flag and an ActionTypeOnChannelIsBusy value along with the message, and
		/// returns a bool.
		/// </summary>
		bool TrySend(ProcessedMessage p0, bool p1, ActionTypeOnChannelIsBusy p2);

		int QueueLength();
	}
}
