/*
 * Provides a reliable, windowed channel over a datagram sender. Send splits a byte array into
 * fragments no larger than maxPayloadSize, gives each one a rising sequence number, stores its
 * bytes in pendingQueue and transmits it. Peer reports arriving through SetPeerState prune
 * pendingQueue and resend the lost sequences they list. Periodic AdjustCongestionWindow calls
 * resend the oldest pending packet and, after each 10000 reported bytes, rescale congestionWindow
 * from the ratio of sent to resent packets. Sending waits while the pending count reaches the
 * window or the sequence runs maxOutstanding ahead of the peer's first reported value, and
 * CheckTimeout or the 30-second resend age closes the channel through Close.
 */
namespace ReliableUdpTransport
{
    using Channels;
    using Collections2;
    using Core2;
    using ESBasic;
    using ESBasic.Collections;
    using Fragmentation;
    using Messaging.Framing;
    using Messaging.Statistics;
    using Networking;
    using Packets;
    using Records;
    using SessionTelemetry;
    using System;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Tables;

    /// <summary>
    /// Senders work under sendLocker and report handling under ackLocker; closed is volatile so a
    /// sender polling in EnqueueFragment sees a close made on another thread.
    /// </summary>
    internal class ReliableChannel : ChannelBase
    {
        /// <summary>
        /// Limit on how far lastSequence plus the next packets may run past the peer's first
        /// reported value before IsBlocked holds the sender.
        /// </summary>
        private int maxOutstanding;
        // 每个分片的最大数据长度
        private int maxPayloadSize;

        /// <summary>
        /// 最近分配的包序号
        /// </summary>
        private ulong lastSequence;

        /// <summary>
        /// Serializes Send and SetMtu, so the fragments of one message take consecutive sequence
        /// numbers and maxPayloadSize cannot change in the middle of a split.
        /// </summary>
        private object sendLocker;
        private IDatagramSender sender;
        /// <summary>
        /// Latest accepted peer report; its first value is the lower bound IsBlocked measures
        /// against, and SetPeerState ignores reports with a lower first value.
        /// </summary>
        private StatisticsPacket peerStatistics;
        /// <summary>
        /// Sent packets keyed by sequence, kept until a peer report removes them, so that their
        /// bytes can be resent.
        /// </summary>
        private PacketQueue<SessionStats> pendingQueue;
        /// <summary>
        /// Multicast delegate that is changed only through the compare-exchange loops in
        /// AddClosedHandler and RemoveClosedHandler.
        /// </summary>
        private CbGeneric<ChannelBase, ChannelCloseReason> closedHandler;

        /// <summary>
        /// 是否已经关闭
        /// </summary>
        private volatile bool closed;

        private DateTime createdAt;
        private IPEndPoint remoteEndPoint;

        /// <summary>
        /// 标示连接
        /// </summary>
        private string token;

        /// <summary>
        /// 发送窗口大小
        /// </summary>
        private int congestionWindow;

        /// <summary>
        /// 重发的包总数，用于计算丢包率
        /// </summary>
        private uint resentCount;

        /// <summary>
        /// Set true by SetPeerState and never cleared in this class.
        /// </summary>
        private bool ready;

        /// <summary>
        /// 最后一次收到数据的时间
        /// </summary>
        private DateTime lastActivity;

        /// <summary>
        /// 当前使用的发送包大小
        /// </summary>
        private ushort mtu;

        /// <summary>
        /// 发送的字节数
        /// </summary>
        private int bytesSinceAdjust;

        /// <summary>
        /// 上次调整窗口时的重发总数
        /// </summary>
        private ulong resentCountAtLastAdjust;

        /// <summary>
        /// 上次调整窗口以来发送的包数
        /// </summary>
        private int sentSinceAdjust;

        /// <summary>
        /// 上一次丢包报告中已重发的序号
        /// </summary>
        private SortedArray<ulong> lastLostSequences;

        /// <summary>
        /// Scratch set filled while one loss report is handled, then swapped with
        /// lastLostSequences.
        /// </summary>
        private SortedArray<ulong> currentLostSequences;
        /// <summary>
        /// Guards pendingQueue pruning and the swap of the two lost-sequence sets while a report is
        /// handled.
        /// </summary>
        private object ackLocker;

        /// <summary>
        /// Lock-free add: reads the delegate, combines it with handler and publishes the result
        /// only if closedHandler still holds the value read; otherwise the value found becomes the
        /// new comparand and the loop retries, so concurrent adds are not lost.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddClosedHandler(CbGeneric<ChannelBase, ChannelCloseReason> handler)
        {
            CbGeneric<ChannelBase, ChannelCloseReason> generic = closedHandler;
            while (true)
            {
                CbGeneric<ChannelBase, ChannelCloseReason> objB = generic;
                CbGeneric<ChannelBase, ChannelCloseReason> objA = (CbGeneric<ChannelBase, ChannelCloseReason>) Delegate.Combine(objB, handler);
                generic = Interlocked.CompareExchange<CbGeneric<ChannelBase, ChannelCloseReason>>(ref closedHandler, objA, objB);
                if (ReferenceEquals(generic, objB))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Mirrors AddClosedHandler, using Delegate.Remove with the same retry loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveClosedHandler(CbGeneric<ChannelBase, ChannelCloseReason> handler)
        {
            CbGeneric<ChannelBase, ChannelCloseReason> generic = closedHandler;
            while (true)
            {
                CbGeneric<ChannelBase, ChannelCloseReason> source = generic;
                CbGeneric<ChannelBase, ChannelCloseReason> objA = (CbGeneric<ChannelBase, ChannelCloseReason>) Delegate.Remove(source, handler);
                generic = Interlocked.CompareExchange<CbGeneric<ChannelBase, ChannelCloseReason>>(ref closedHandler, objA, source);
                if (ReferenceEquals(generic, source))
                {
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsReliable() => 
            true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsClosed() => 
            this.closed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime GetCreatedAt() => 
            this.createdAt;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IPEndPoint GetRemoteEndPoint() => 
            this.remoteEndPoint;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetToken() => 
            this.token;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCongestionWindow() => 
            this.congestionWindow;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetSentPacketCount() => 
            this.resentCount;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetReadyState() => 
            this.ready;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime GetLastActivity() => 
            this.lastActivity;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ushort GetMtu() => 
            this.mtu;

        /// <summary>
        /// closed is set before the handlers run, so a handler that calls Close again returns at
        /// once; handlers run on the caller's thread and receive this channel and the reason.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close(ChannelCloseReason reason, bool raiseEvent)
        {
            if (this.closed)
            {
                return;
            }
            this.closed = true;
            if (raiseEvent && this.closedHandler != null)
            {
                this.closedHandler(this, reason);
            }
        }

        /// <summary>
        /// A closed channel drops the data without any error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(byte[] data)
        {
            if (this.closed)
            {
                return;
            }
            lock (this.sendLocker)
            {
                this.SendFragments(data);
            }
        }

        /// <summary>
        /// Example with maxPayloadSize 1000: 800 bytes go as one Whole fragment; 2500 bytes give
        /// count 2 + 1 = 3, sent as First (0..999), Middle (1000..1999) and Last (2000..2499, 500
        /// bytes); 2000 bytes give count 2, a First and a Last of 1000 each.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendFragments(byte[] data)
        {
            if (data.Length <= this.maxPayloadSize)
            {
                this.EnqueueFragment(data, 0, data.Length, FragmentPosition.Whole);
                return;
            }
            int count = (data.Length / this.maxPayloadSize) + (((data.Length % this.maxPayloadSize) == 0) ? 0 : 1);
            for (int i = 0; i < count; i++)
            {
                int offset = i * this.maxPayloadSize;
                if (i < (count - 1))
                {
                    FragmentPosition position = (i == 0) ? FragmentPosition.First : FragmentPosition.Middle;
                    this.EnqueueFragment(data, offset, this.maxPayloadSize, position);
                }
                else
                {
                    this.EnqueueFragment(data, offset, data.Length - offset, FragmentPosition.Last);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnqueueFragment(byte[] data, int offset, int count, FragmentPosition position)
        {
            if (this.closed)
            {
                return;
            }
            // Polls every 2 ms until IsBlocked clears, and leaves early if the channel closes
            // meanwhile.
            while (this.IsBlocked(1))
            {
                Thread.Sleep(2);
                if (this.closed)
                {
                    return;
                }
            }
            // A Middle or Last fragment arriving while no sequence has yet been assigned is
            // dropped, because no earlier packet exists to start its message.
            if ((this.lastSequence == 0UL) && ((position == FragmentPosition.Middle) || (position == FragmentPosition.Last)))
            {
                return;
            }
            // Incremented before sending, so the first packet gets sequence 1 and 0 keeps meaning
            // that nothing was sent; a failed send still consumes its number.
            this.lastSequence += 1UL;
            try
            {
                this.SendPacket(this.lastSequence, data, offset, count, position);
            }
            catch (Exception)
            {
                // Any exception from building or sending the packet closes the channel with
                // SendError and raises the closed event.
                this.Close(ChannelCloseReason.SendError, true);
            }
        }

        /// <summary>
        /// Example: lastSequence 100, peer first value 60 and packetCount 1 give 41, so sending
        /// waits whenever maxOutstanding is 41 or less.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsBlocked(int packetCount)
        {
            if (this.IsWindowFull(packetCount))
            {
                return true;
            }
            return ((ulong) (((long) this.lastSequence) + packetCount - ((long) this.peerStatistics.FirstValue()))) >= ((ulong) ((long) this.maxOutstanding));
        }

        /// <summary>
        /// True when the pending packets reach congestionWindow, or when pendingQueue itself
        /// reports no room for packetCount more.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsWindowFull(int packetCount) => 
            ((this.pendingQueue.Count() >= this.congestionWindow) || this.pendingQueue.IsFull(packetCount));

        /// <summary>
        /// The bytes are queued under their sequence before transmission so that loss reports and
        /// AdjustCongestionWindow can resend the same bytes; sentSinceAdjust feeds
        /// RecalculateWindow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendPacket(ulong sequence, byte[] data, int offset, int count, FragmentPosition position)
        {
            DataBuffer buffer = new DataBuffer(data, offset, count);
            byte[] bytes = Packet.Create(sequence, buffer, position).ToBytes();
            this.pendingQueue.Add(sequence, new SessionStats(bytes, sequence));
            this.sender.Send(bytes, this.remoteEndPoint);
            this.sentSinceAdjust++;
        }

        /// <summary>
        /// For each entry of the table, in order, sends two heartbeats of that size, waiting 400 ms
        /// before the first and 100 ms before the second.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProbeMtu()
        {
            for (int index = 0; index < Crc16Table.Table().Length; index++)
            {
                ushort size = Crc16Table.Table()[index];
                Thread.Sleep(400);
                this.SendHeartbeat(size);
                Thread.Sleep(100);
                this.SendHeartbeat(size);
            }
        }

        /// <summary>
        /// Requests a raw payload of size minus 40 minus 4 bytes; for example, 1500 gives 1456.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendHeartbeat(ushort size)
        {
            this.sender.Send(Packet.FromRawPayload((ushort) ((size - 40) - 4)).ToBytes(), this.remoteEndPoint);
        }

        /// <summary>
        /// The MTU only grows, and a size not above the current one is ignored. Example: 1500 sets
        /// maxPayloadSize to 1456 minus FramedMessage.HeaderLength. Holding sendLocker keeps a
        /// running Send from seeing the size change partway through a split.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMtu(ushort size)
        {
            lock (this.sendLocker)
            {
                if (size <= this.mtu)
                {
                    return;
                }
                this.mtu = size;
                this.maxPayloadSize = (this.mtu - 40) - 4 - FramedMessage.HeaderLength;
            }
        }

        /// <summary>
        /// On each call the oldest pending packet is resent, unless its LastSeen time is over 30
        /// seconds old, in which case the channel closes with ResendTimeout instead. Each resend
        /// raises resentCount, which RecalculateWindow reads as loss. sentBytes accumulate until
        /// they reach 10000, then the window is recalculated and the byte, resend and sent
        /// baselines restart from that point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AdjustCongestionWindow(int sentBytes)
        {
            if (this.closed)
            {
                return;
            }
            SessionStats first = this.pendingQueue.PeekFirst();
            if (first != null)
            {
                if ((DateTime.Now - first.LastSeen()).TotalSeconds > 30.0)
                {
                    this.Close(ChannelCloseReason.ResendTimeout, true);
                    return;
                }
                this.sender.Send(first.Payload(), this.remoteEndPoint);
                this.resentCount++;
            }
            this.bytesSinceAdjust += sentBytes;
            if (this.bytesSinceAdjust < 10000)
            {
                return;
            }
            this.RecalculateWindow();
            this.bytesSinceAdjust = 0;
            this.resentCountAtLastAdjust = this.resentCount;
            this.sentSinceAdjust = 0;
        }

        /// <summary>
        /// lost counts the resends since the last adjustment. With no sends and no loss the window
        /// is kept; with loss only it shrinks to 80 percent; with sends only it grows by 20
        /// percent. Otherwise the factor is sent / (2 × lost), clamped to 0.9..1.2: 100 sent and 40
        /// lost give 1.25, clamped to 1.2, so a window of 50 becomes 60; 60 sent and 50 lost give
        /// 0.6, raised to 0.9.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RecalculateWindow()
        {
            int lost = (int) (this.resentCount - this.resentCountAtLastAdjust);
            if ((this.sentSinceAdjust == 0) && (lost == 0))
            {
            }
            else if (this.sentSinceAdjust == 0)
            {
                this.congestionWindow = (int) (this.congestionWindow * 0.8);
            }
            else if (lost == 0)
            {
                this.congestionWindow = (int) (this.congestionWindow * 1.2);
            }
            else
            {
                float ratio = ((float) this.sentSinceAdjust) / ((float) (lost * 2));
                if (ratio < 0.9)
                {
                    ratio = 0.9f;
                }
                if (ratio > 1.2)
                {
                    ratio = 1.2f;
                }
                this.congestionWindow = (int) (this.congestionWindow * ratio);
            }
            // The result is held between 20 and 200, and at an MTU of 0x1100 (4352) or more it is
            // at least 100.
            if (this.congestionWindow > 200)
            {
                this.congestionWindow = 200;
            }
            if (this.congestionWindow < 20)
            {
                this.congestionWindow = 20;
            }
            if ((this.mtu >= 0x1100) && (this.congestionWindow < 100))
            {
                this.congestionWindow = 100;
            }
        }

        /// <summary>
        /// lastActivity and ready are updated for every report, but a report whose first value is
        /// below the stored one goes no further, so the stored first value never decreases.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPeerState(StatisticsPacket statistics, bool isReady)
        {
            this.lastActivity = DateTime.Now;
            if (isReady)
            {
                this.ready = true;
            }
            if (statistics.FirstValue() < this.peerStatistics.FirstValue())
            {
                return;
            }
            this.peerStatistics = statistics;
            this.HandleLossReport(statistics.FirstValue(), statistics.SecondValue(), statistics.Samples());
        }

        /// <summary>
        /// Example with the lost list [5, 8]: entries up to 4 are removed, 5 is resent if still
        /// pending, entries 6 and 7 are removed, and then 8 is resent; entries after the last
        /// listed sequence stay queued.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleLossReport(ulong first, ulong second, ulong[] lostSequences)
        {
            // An empty loss list only removes everything up to the first value from the pending
            // queue.
            if (lostSequences.Length == 0)
            {
                lock (this.ackLocker)
                {
                    this.pendingQueue.RemoveUpTo(first);
                }
                return;
            }
            lock (this.ackLocker)
            {
                for (int index = 0; index < lostSequences.Length; index++)
                {
                    ulong sequence = lostSequences[index];
                    if (index == 0)
                    {
                        this.pendingQueue.RemoveUpTo(sequence - 1UL);
                    }
                    SessionStats packet = this.pendingQueue.Get(sequence);
                    // A sequence resent for the previous report is skipped here, so a loss listed
                    // in two reports in a row is resent once, and resent again on the third.
                    if ((packet != null) && !this.lastLostSequences.Contains(sequence))
                    {
                        this.sender.Send(packet.Payload(), this.remoteEndPoint);
                        this.currentLostSequences.Add(sequence);
                        this.resentCount++;
                    }
                    if (index < (lostSequences.Length - 1))
                    {
                        this.pendingQueue.RemoveRange(sequence + 1UL, lostSequences[index + 1] - 1UL);
                    }
                }
                // The swap reuses both sets: this report's resends become the skip set for the
                // next report, and the old set is emptied for reuse.
                SortedArray<ulong> previous = this.lastLostSequences;
                this.lastLostSequences = this.currentLostSequences;
                this.currentLostSequences = previous;
                this.currentLostSequences.Clear();
            }
        }

        /// <summary>
        /// firstPending stays 0 when nothing is pending; the fixed zero arguments are passed as
        /// they stand.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EndpointRecord GetStatistics()
        {
            ulong firstPending = 0UL;
            SessionStats first = this.pendingQueue.PeekFirst();
            if (first != null)
            {
                firstPending = first.SessionId();
            }
            return new EndpointRecord(this.remoteEndPoint, this.token, this.createdAt, this.congestionWindow, this.pendingQueue.Count(), firstPending, (ulong) this.resentCount, this.lastSequence, this.peerStatistics.SecondValue(), 0u, this.mtu, 0UL, 0UL, 0UL);
        }

        /// <summary>
        /// lastActivity is refreshed only by SetPeerState, so this closes the channel with
        /// ReceiveTimeout once no peer report has arrived for over 30 seconds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckTimeout()
        {
            if ((DateTime.Now - this.lastActivity).TotalSeconds > 30.0)
            {
                this.Close(ChannelCloseReason.ReceiveTimeout, true);
            }
        }

        /// <summary>
        /// Sends a timestamp packet directly to the peer, outside pendingQueue and the window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FlushQueue()
        {
            this.sender.Send(Packet.FromTimestamp().ToBytes(), this.remoteEndPoint);
        }
    }
}
