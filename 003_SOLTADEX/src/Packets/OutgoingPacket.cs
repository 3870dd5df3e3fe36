/*
 * Pairs a destination endpoint with either a Message or a bare MessageType. A packet built from a
 * Message gets type Lj17K4lAZ, which IsInvalidType reports as true. A packet built from a type
 * alone must not use Lj17K4lAZ and carries no Message. The setters can change all three fields
 * afterwards, so these rules hold only at construction.
 */
namespace Packets
{
	using bh;
	using lgjVhR7s6H0CILXBOsd;
	using System;
	using System.Net;

	internal class OutgoingPacket
	{
		private IPEndPoint destination;

		private Message message;

		private MessageType messageType;
		/// <summary>
		/// Always tags the packet with Lj17K4lAZ, whatever the message holds.
		/// </summary>
		public OutgoingPacket(IPEndPoint address, Message msg)
		{
			this.messageType = MessageType.Lj17K4lAZ;
			this.destination = address;
			this.message = msg;
		}

		/// <summary>
		/// Leaves message null; passing Lj17K4lAZ throws instead of returning a packet.
		/// </summary>
		public OutgoingPacket(IPEndPoint address, MessageType invalidType)
		{
			this.destination = address;
			this.messageType = invalidType;
			if (invalidType == MessageType.Lj17K4lAZ)
			{
				throw new Exception(TextCodec.DecodeText("VABoAGUAIABDAHQAbwByACAAagB1AHMAdAAgAHMAdQBwAHAAbwByAHQAIABJAG4AdgBhAGwAaQBkACAATQBlAHMAcwBhAGcAZQAgACEA"));
			}
		}

		public IPEndPoint Destination
		{
			get
			{
				return this.destination;
			}
			set
			{
				this.destination = value;
			}
		}
		
		public Message Message
		{
			get
			{
				return this.message;
			}
			set
			{
				this.message = value;
			}
		}

		public MessageType MessageType
		{
			get
			{
				return this.messageType;
			}
			set
			{
				this.messageType = value;
			}
		}
		
		/// <summary>
		/// True for every packet made by the Message constructor, unless MessageType is later set
		/// to something else.
		/// </summary>
		public bool IsInvalidType()
		{
			return this.messageType == MessageType.Lj17K4lAZ;
		}
	}
}
