/*
 * Stores listeners, a room handler and a logger passed in through setters, and meets
 * IMessageProcessor by accepting every message type while handing back null for each message. No
 * member of the class reads any of the stored references.
 */
using ESBasic.Loggers;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using DRRCpG3wF4kgYDOuF3s;
using dvolXr3WslsYsJC5V3K;
using eauO1n0fxco4MKH1PCC;
using GQulqmJs6gchHEF0Dm2;
using PKIUlrJLdjispoOqXWo;
using uiBs0CJrnQ8kmS8oaQW;

namespace App.Messaging2
{
	internal class P2PMessageProcessor : IMessageProcessor
	{
		private ConnectionEventArgs connectionListener;

		private SessionMessage sessionListener;

		private ConnectionArgs transferListener;

		private DeliveryReport deliveryListener;

		private IAgileLogger logger;

		/// <summary>
		/// Unlike the other fields, this one is protected, so subclasses can reach the room passed
		/// to SetRoomHandler.
		/// </summary>
		protected P2PSessionMessageTypeRoom channelContext;

		public P2PMessageProcessor()
		{
		}

		public void SetConnectionListener(ConnectionEventArgs connectionEventArgs)
		{
			this.connectionListener = connectionEventArgs;
		}

		public void SetRoomHandler(P2PSessionMessageTypeRoom room)
		{
			this.channelContext = room;
		}

		public void SetSessionListener(SessionMessage sessionMessage)
		{
			this.sessionListener = sessionMessage;
		}

		public void SetTransferListener(ConnectionArgs connectionArgs)
		{
			this.transferListener = connectionArgs;
		}

		public void SetDeliveryListener(DeliveryReport deliveryReport)
		{
			this.deliveryListener = deliveryReport;
		}

		public void SetLogger(IAgileLogger agileLogger)
		{
			this.logger = agileLogger;
		}

		/// <summary>
		/// Returns true for any value, including zero and negatives, without looking at the room or
		/// listeners.
		/// </summary>
		public bool CanProcess(int messageType)
		{
			return true;
		}

		/// <summary>
		/// Ignores its argument, null included, and always yields null.
		/// </summary>
		public ProcessedMessage ProcessMessage(ProcessedMessage message)
		{
			return null;
		}
	}
}
