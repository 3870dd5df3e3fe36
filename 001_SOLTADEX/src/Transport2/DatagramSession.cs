/*
 * Runs one reliable session over a UdpSocket. Outgoing data is split into fragments, each numbered
 * with the next sequence id, encoded as a datagram, kept in the receipts ring buffer under that
 * id, and sent. Sending waits while the window is full or the sequence runs too far past the last
 * acknowledged head. Incoming acks update lastAck and resend listed missing ids. Timer ticks
 * resend the oldest stored record, close the session after 30 seconds, and resize the window every
 * 10 seconds. sendLock serializes sending with MTU changes, and ackLock guards receipt updates
 * from acks.
 */
namespace Transport2
{
	using B6xJOxRU6v9PXCjPUrn;
	using Buffers;
	using Co62s5Q5nQZZRuQ7I4A;
	using ESBasic;
	using ESBasic.Collections;
	using Lookup;
	using Protocol.Payloads.Envelope;
	using Receipts;
	using RingBuffering;
	using SAGh37RgDU06U8SdKB1;
	using System;
	using System.Net;
	using System.Threading;
	using zxcEFXR8mtaWV8oeeBE;

	internal class DatagramSession : SessionEvents.SessionBase
	{
		/// <summary>
		/// Limit on how far sequence may run past lastAck's head before sending waits.
		/// </summary>
		private int maxAheadCount;
		private int fragmentSize;
		/// <summary>
		/// Last id assigned; it is incremented before use, so the first datagram carries id 1.
		/// </summary>
		private ulong sequence;
		private object sendLock;
		private UdpSocket socket;
		private IdListPayload lastAck;
		private RingBuffer<ReceiptRecord> receipts;
		private volatile bool closed;
		private DateTime createTime;
		private IPEndPoint remoteEndPoint;
		private string sessionId;
		private int windowSize;
		private uint resendCount;
		private bool connected;
		private DateTime lastActiveTime;
		private ushort mtu;
		/// <summary>
		/// These three counters cover one 10-second window adjustment period and are reset by
		/// OnTimerTick after each adjustment.
		/// </summary>
		private int elapsedMilliseconds;
		private ulong lastResendCount;
		private int sentCount;
		/// <summary>
		/// Ids resent for the previous ack and for the current one; the two sets swap after each
		/// ack.
		/// </summary>
		private SortedArray<ulong> resentLastRound;
		private SortedArray<ulong> resentThisRound;
		private object ackLock;

		public event CbGeneric<SessionEvents.SessionBase, Closing.CloseReason> Closed;

		public bool IsReliable => true;

		public bool IsClosed => closed;

		public DateTime CreateTime => createTime;

		public IPEndPoint RemoteEndPoint => remoteEndPoint;

		public string SessionID => sessionId;

		public int WindowSize => windowSize;

		public uint ResendCount => resendCount;

		public bool Connected => connected;

		public DateTime LastActiveTime => lastActiveTime;

		public ushort Mtu => mtu;

		public void Close(Closing.CloseReason reason, bool raiseEvent)
		{
			// A second Close returns here, so Closed is raised at most once per session from this
			// path.
			if (closed)
			{
				return;
			}
			closed = true;
			if (raiseEvent && Closed != null)
			{
				Closed(this, reason);
			}
		}

		public void Send(byte[] data)
		{
			if (closed)
			{
				return;
			}
			// Holding the lock keeps one message's fragments on consecutive ids and stops
			// UpdateMtu changing fragmentSize mid-message.
			lock (sendLock)
			{
				SendFragments(data);
			}
		}

		private void SendFragments(byte[] data)
		{
			if (data.Length > fragmentSize)
			{
				// Ceiling division; for example, 2500 bytes with fragmentSize 1000 gives 3
				// fragments: START at 0, PAYLOAD at 1000, and END at 2000 with 500 bytes. Exactly
				// 2000 bytes gives START and END, 1000 each.
				int num = data.Length / fragmentSize + ((data.Length % fragmentSize != 0) ? 1 : 0);
				for (int i = 0; i < num; i++)
				{
					if (i == 0)
					{
						SendFragment(data, i * fragmentSize, fragmentSize, FragmentPosition.START);
					}
					else if (i < num - 1)
					{
						SendFragment(data, i * fragmentSize, fragmentSize, FragmentPosition.PAYLOAD);
					}
					else
					{
						SendFragment(data, i * fragmentSize, data.Length - (i * fragmentSize), FragmentPosition.END);
					}
				}
			}
			else
			{
				// Data no longer than fragmentSize, including empty data, goes out as one SINGLE
				// datagram.
				SendFragment(data, 0, data.Length, FragmentPosition.SINGLE);
			}
		}

		private void SendFragment(byte[] data, int offset, int count, FragmentPosition position)
		{
			if (closed)
			{
				return;
			}
			// Polls every 2 ms until the window allows one more datagram, giving up if the session
			// closes meanwhile.
			while (IsSendBlocked(1))
			{
				Thread.Sleep(2);
				if (closed)
				{
					return;
				}
			}
			// A PAYLOAD or END fragment is dropped if no id has been assigned yet.
			if (sequence == 0L && (position == FragmentPosition.PAYLOAD || position == FragmentPosition.END))
			{
				return;
			}
			sequence++;
			try
			{
				SendDatagram(sequence, data, offset, count, position);
			}
			catch (Exception)
			{
				// Any exception while encoding or sending closes the session and raises Closed;
				// the id stays consumed.
				Close(Closing.CloseReason.EXCEPTION_THROWED, true);
			}
		}

		private bool IsSendBlocked(int count)
		{
			if (IsWindowFull(count))
			{
				return true;
			}
			// Example: sequence 150, count 1, head 100, maxAheadCount 50 gives 51 >= 50, so
			// sending waits. If the head is past sequence + count, the negative difference becomes
			// a huge ulong and also blocks.
			return (ulong)((long)sequence + count - (long)lastAck.GetHead()) >= (ulong)(long)maxAheadCount;
		}

		public bool IsWindowFull(int count)
		{
			return receipts.CountFilled() >= windowSize || receipts.hcgz2RETPP(count);
		}

		private void SendDatagram(ulong id, byte[] data, int offset, int count, FragmentPosition position)
		{
			DataBuffer dataBuffer = new DataBuffer(data, offset, count);
			Datagram datagram = Datagram.E7rd7Mopen(id, dataBuffer, position);
			byte[] array = datagram.R2idvAaGr6();
			// The record is stored under its id before the socket send, so the timer and
			// ResendMissing can find it by id.
			receipts.SetAt(id, new ReceiptRecord(array, id));
			socket.Send(array, remoteEndPoint);
			sentCount++;
		}

		private void ProbeMtu()
		{
			// Each table size is probed twice, 400 ms and then 100 ms apart, blocking the caller
			// about 500 ms per entry.
			for (int i = 0; i < ValueTable.GetTable().Length; i++)
			{
				ushort num = ValueTable.GetTable()[i];
				Thread.Sleep(400);
				SendMtuProbe(num);
				Thread.Sleep(100);
				SendMtuProbe(num);
			}
		}

		public void SendMtuProbe(ushort size)
		{
			ushort num = (ushort)(size - 40 - 4);
			Datagram datagram = Datagram.EO2djLMuQx(num);
			byte[] array = datagram.R2idvAaGr6();
			socket.Send(array, remoteEndPoint);
		}

		public void UpdateMtu(ushort size)
		{
			lock (sendLock)
			{
				// mtu only grows, so repeated or smaller probe replies change nothing.
				// fragmentSize takes off the same 40 and 4 as SendMtuProbe, plus the envelope
				// header.
				if (size <= mtu)
				{
					return;
				}
				mtu = size;
				fragmentSize = mtu - 40 - 4 - EnvelopePayload.HeaderSize;
			}
		}

		public void OnTimerTick(int interval)
		{
			if (closed)
			{
				return;
			}
			// Only the oldest stored record is resent per tick. If it was first sent over 30
			// seconds ago, the session closes.
			ReceiptRecord head = receipts.PeekHead();
			if (head != null)
			{
				if ((DateTime.Now - head.GetSentAt()).TotalSeconds > 30.0)
				{
					Close(Closing.CloseReason.PING_TIMEOUT, true);
					return;
				}
				socket.Send(head.GetPayload(), remoteEndPoint);
				resendCount++;
			}
			elapsedMilliseconds += interval;
			if (elapsedMilliseconds < 10000)
			{
				return;
			}
			AdjustWindowSize();
			elapsedMilliseconds = 0;
			lastResendCount = resendCount;
			sentCount = 0;
		}

		private void AdjustWindowSize()
		{
			// Resends during the period. Example with 100 sent: 40 resends gives 100/80 = 1.25,
			// clamped to 1.2, so window 50 becomes 60; 100 resends gives 0.5, raised to 0.9, so 50
			// becomes 45. With nothing sent and nothing resent, only the 20..200 clamp applies.
			int num = (int)(resendCount - lastResendCount);
			if (!(sentCount == 0 && num == 0))
			{
				if (sentCount == 0)
				{
					windowSize = (int)(windowSize * 0.8);
				}
				else if (num == 0)
				{
					windowSize = (int)(windowSize * 1.2);
				}
				else
				{
					float num2 = (float)sentCount / (float)(num * 2);
					if (num2 < 0.9)
						num2 = 0.9f;
					if (num2 > 1.2)
						num2 = 1.2f;
					windowSize = (int)(windowSize * num2);
				}
			}
			if (windowSize > 200)
				windowSize = 200;
			if (windowSize < 20)
				windowSize = 20;
			int num3 = 100;
			// A large mtu keeps the window at 100 or more.
			if (mtu >= 4352 && windowSize < num3)
			{
				windowSize = num3;
			}
		}

		public void OnAckReceived(IdListPayload ack, bool confirmConnection)
		{
			// Even a stale ack counts as activity for CheckTimeout.
			lastActiveTime = DateTime.Now;
			if (confirmConnection)
				connected = true;
			// Acks whose head is older than the stored one are ignored; an equal head is accepted.
			if (ack.GetHead() < lastAck.GetHead())
			{
				return;
			}
			lastAck = ack;
			ResendMissing(ack.GetHead(), ack.GetTail(), ack.GetItems());
		}

		private void ResendMissing(ulong head, ulong tail, ulong[] missing)
		{
			if (missing.Length == 0)
			{
				// With nothing missing, every id up to the tail was received, so all of them are confirmed.
				lock (ackLock)
				{
					receipts.Pq4zq4sNN2(tail);
				}
				return;
			}
			lock (ackLock)
			{
				for (int i = 0; i < missing.Length; i++)
				{
					ulong id = missing[i];
					if (i == 0)
					{
						// Example, missing [5, 8]: Pq4zq4sNN2(4), resend 5, LfszEIwcIv(6, 7),
						// resend 8. No range call follows the last missing id.
						receipts.Pq4zq4sNN2(id - 1);
					}
					ReceiptRecord record = receipts.GetAt(id);
					// An id resent for the previous ack is skipped this time, so back-to-back acks
					// reporting the same gap do not resend it twice in a row.
					if (record != null && !resentLastRound.Contains(id))
					{
						socket.Send(record.GetPayload(), remoteEndPoint);
						resentThisRound.Add(id);
						resendCount++;
					}
					if (i < missing.Length - 1)
					{
						receipts.LfszEIwcIv(id + 1, missing[i + 1] - 1);
					}
				}
				// Swapping the two sets reuses them, so no new set is allocated per ack.
				SortedArray<ulong> sortedArray = resentLastRound;
				resentLastRound = resentThisRound;
				resentThisRound = sortedArray;
				resentThisRound.Clear();
			}
		}

		public SQUrkXRled2FhOHWPSU GetStatistics()
		{
			ulong headId = 0uL;
			ReceiptRecord head = receipts.PeekHead();
			if (head != null)
			{
				headId = head.GetId();
			}
			return new SQUrkXRled2FhOHWPSU(remoteEndPoint, sessionId, createTime, windowSize, receipts.CountFilled(), headId, (ulong)resendCount, sequence, lastAck.GetTail(), 0u, mtu, 0uL, 0uL, 0uL);
		}

		public void CheckTimeout()
		{
			// Only acks update lastActiveTime, so 30 seconds without any ack closes the session.
			TimeSpan timeSpan = DateTime.Now - lastActiveTime;
			if (timeSpan.TotalSeconds > 30.0)
			{
				Close(Closing.CloseReason.SESSION_TIMEOUT, true);
			}
		}

		public void SendHeartbeat()
		{
			// Heartbeats are not numbered or stored in receipts, so they are never resent.
			Datagram datagram = Datagram.YkKdG5Npel();
			byte[] array = datagram.R2idvAaGr6();
			socket.Send(array, remoteEndPoint);
		}
	}
}
