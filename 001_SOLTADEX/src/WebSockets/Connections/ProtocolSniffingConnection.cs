/*
 * Sniffs a client connection's first bytes to choose between a WebSocket upgrade and the plain
 * header-plus-body protocol, then extracts complete messages from one receive buffer. Bytes land
 * in Buffer and are counted with ConsumeBytes; ReadFrame returns null until a full message is
 * present. In WebSocket mode the handshake is answered, frames parsed and fragments joined, and
 * EncodeOutgoing frames outgoing data only after an upgrade was detected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using SOLTADEX.Communication.Basic;
using Resources;
using DataBuffer = ESBasic.DataBuffer;
namespace WebSockets.Connections
{
	
	internal sealed class ProtocolSniffingConnection : ClientSessionBase
	{
		private int headerSize;
		
		private int bufferedCount;
		
		private byte[] buffer;
		
		private bool? upgradeDetected;
		
		private bool completed;
		
		private List<byte[]> fragments;
		
		
		public bool? UpgradeDetected
		{
			get
			{
				return this.upgradeDetected;
			}
			set
			{
				this.upgradeDetected = value;
			}
		}
		
		public bool Completed
		{
			get
			{
				return this.completed;
			}
		}
		
		public ProtocolSniffingConnection(Stream stream, int bufferSize, int headerSize, IPEndPoint remoteEndPoint, ESBasic.CbGeneric<ClientSession, Message> messageHandler, int option)
			: base(stream, remoteEndPoint, messageHandler, option)
		{
			this.headerSize = 0;
			this.bufferedCount = 0;
			this.upgradeDetected = null;
			this.completed = false;
			this.fragments = new List<byte[]>();
			this.headerSize = headerSize;
			this.buffer = new byte[bufferSize];
		}
		
		public byte[] Buffer
		{
			get
			{
				return this.buffer;
			}
		}
		
		public int BytesBuffered
		{
			get
			{
				return this.bufferedCount;
			}
		}
		
		public int BytesRemaining
		{
			get
			{
				return this.buffer.Length - this.bufferedCount;
			}
		}
		
		public void ConsumeBytes(int count)
		{
			this.bufferedCount += count;
		}
		
		public FramePacket ReadFrame()
		{
			if (!this.upgradeDetected.HasValue)
			{
				string text = EncodingProvider.GetInstance().GetString(this.buffer, 0, this.bufferedCount);
				// A one-character decode is too short to classify, so the decision waits for more
				// bytes.
				if (text.Length == 1)
				{
					return null;
				}
				// Lowercasing makes the match against the embedded marker case-insensitive; once
				// set, later calls skip this block.
				this.upgradeDetected = text.ToLower().Contains(ResourceDecoder.ReadEmbeddedString(31142));
				if (this.upgradeDetected.Value)
				{
					HandshakeRequest request = new HandshakeRequest(text);
					// Handshake bytes are dropped so frame parsing starts at offset 0 on the next
					// call.
					this.bufferedCount = 0;
					byte[] response = EncodingProvider.GetInstance().GetBytes(request.BuildResponse());
					this.GetStream().Write(response, 0, response.Length);
					return null;
				}
			}
			if (this.upgradeDetected.Value)
			{
				int frameLength = 0;
				FrameParser frame = FrameParser.Parse(this.buffer, this.bufferedCount, out frameLength);
				if (frame == null)
				{
					return null;
				}
				// Opcode 8 is the WebSocket close frame; it sets Completed and is left in the
				// buffer.
				if (frame.Header.OpCode == 8)
				{
					this.completed = true;
					return null;
				}
				this.RemoveFromBuffer(frameLength);
				// Non-final fragments are queued until a frame with Fin arrives.
				if (!frame.Header.Fin)
				{
					this.fragments.Add(frame.GetPayload());
					return null;
				}
				this.fragments.Add(frame.GetPayload());
				byte[] data = null;
				// A single fragment is used directly; otherwise payloads are concatenated in
				// arrival order, so 3 and 5 bytes give an 8-byte array.
				if (this.fragments.Count == 1)
				{
					data = this.fragments[0];
				}
				else
				{
					int totalLength = 0;
					for (int i = 0; i < this.fragments.Count; i++)
					{
						totalLength += this.fragments[i].Length;
					}
					data = new byte[totalLength];
					int offset = 0;
					for (int j = 0; j < this.fragments.Count; j++)
					{
						System.Buffer.BlockCopy(this.fragments[j], 0, data, offset, this.fragments[j].Length);
						offset += this.fragments[j].Length;
					}
				}
				this.fragments.Clear();
				ClientConnection message = ClientConnection.Parse(data, 0);
				// The client type read from the payload is kept only if it is WxSocket; otherwise
				// the transport decides, an SslStream meaning SecureWebSocket.
				if (message.GetClientType() != ClientType.WxSocket)
				{
					message.SetClientType(this.GetStream() is SslStream ? ClientType.SecureWebSocket : ClientType.WebSocket);
				}
				return new FramePacket(message, data, message.GetHeaderLength(), this.GetEndPoint());
			}
			if (this.bufferedCount < this.headerSize)
			{
				return null;
			}
			ClientConnection header = ClientConnection.Parse(this.buffer, 0);
			// A header with no body is a complete message by itself.
			if (header.GetBodyLength() == 0)
			{
				this.RemoveFromBuffer(header.GetHeaderLength());
				return new FramePacket(header, (DataBuffer)null, this.GetEndPoint());
			}
			if (header.GetBodyLength() < 0)
			{
				return null;
			}
			// Both the fixed headerSize and the parsed header length must be covered; with
			// headerSize 12, header length 16 and body 100, 116 bytes are needed.
			if ((long)this.bufferedCount < (long)this.headerSize + header.GetBodyLength() || (long)this.bufferedCount < (long)header.GetHeaderLength() + header.GetBodyLength())
			{
				return null;
			}
			byte[] body = new byte[header.GetBodyLength()];
			System.Buffer.BlockCopy(this.buffer, header.GetHeaderLength(), body, 0, header.GetBodyLength());
			this.RemoveFromBuffer(header.GetHeaderLength() + header.GetBodyLength());
			return new FramePacket(header, body, 0, this.GetEndPoint());
		}
		
		/// <summary>
		/// Shifts leftover bytes to the front: with 30 buffered and 20 removed, bytes 20 to 29 move
		/// to 0 to 9 and the count becomes 10.
		/// </summary>
		private void RemoveFromBuffer(int length)
		{
			if (this.bufferedCount != length)
			{
				System.Buffer.BlockCopy(this.buffer, length, this.buffer, 0, this.bufferedCount - length);
			}
			this.bufferedCount -= length;
		}
		
		public override void EncodeOutgoing(ref byte[] data)
		{
			if (!this.upgradeDetected.HasValue || !this.upgradeDetected.Value)
			{
				return;
			}
			FrameParser frame = new FrameParser(data, true);
			data = frame.ToBytes();
		}
		
		public bool IsBufferFull()
		{
			return this.buffer.Length == this.bufferedCount;
		}
		
		public void ClearBuffer()
		{
			this.bufferedCount = 0;
		}
	}
}
