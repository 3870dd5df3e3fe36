/*
 * Tracks one peer session over datagrams: each incoming framed message is stored in a queue by its
 * sequence number, consecutive fragments are joined into whole payloads, and the results go into a
 * bounded buffer. ProcessSendQueue stores a message and starts DeliverPending, which keeps calling
 * TryAssembleNext until the buffer fills or nothing complete is at the head. UpdateWindow and
 * TryBuildBatch both read acknowledgement ranges from the queue; the first sends them through the
 * sender, the second returns them as a packet. Activity times feed CheckTimeout, and Close runs
 * closed handlers at most once per session.
 */
namespace Relay.Transport
{
    internal class UdpPeerSession : Core2.ChannelBase
    {
        /// <summary>
        /// Holds received framed messages keyed by sequence; reassembly always starts at the head
        /// sequence and removes parts in order.
        /// </summary>
        private Queues.PacketQueue<Messaging.Framing.FramedMessage> _queue;

        /// <summary>
        /// Bounded store for reassembled payloads; when it reports full, DeliverPending stops
        /// assembling and leaves fragments in the queue.
        /// </summary>
        private Buffers.ChunkBuffer<byte[]> _assembledBuffer;

        /// <summary>
        /// Set after each multi-fragment reassembly to the sequence of its last part, that is, one
        /// below the new head.
        /// </summary>
        private ulong _lastAssembledSequence;

        private Networking.IDatagramSender _sender;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<Core2.ChannelBase, byte[]> _dataReceived;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddDataReceivedHandler(ESBasic.CbGeneric<Core2.ChannelBase, byte[]> handler)
        {
            // Lock-free add: build a combined delegate from a snapshot, publish it only if the
            // field still holds that snapshot, and otherwise retry with the value another thread
            // stored.
            ESBasic.CbGeneric<Core2.ChannelBase, byte[]> observed = _dataReceived;
            ESBasic.CbGeneric<Core2.ChannelBase, byte[]> snapshot;
            do
            {
                snapshot = observed;
                ESBasic.CbGeneric<Core2.ChannelBase, byte[]> combined = (ESBasic.CbGeneric<Core2.ChannelBase, byte[]>)(object)System.Delegate.Combine((System.Delegate)snapshot, (System.Delegate)handler);
                observed = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<Core2.ChannelBase, byte[]>>(ref _dataReceived, combined, snapshot);
            } while ((object)observed != (object)snapshot);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveDataReceivedHandler(ESBasic.CbGeneric<Core2.ChannelBase, byte[]> handler)
        {
            // Same retry loop as the add method, using Delegate.Remove; removing a handler that is
            // not present leaves the list unchanged.
            ESBasic.CbGeneric<Core2.ChannelBase, byte[]> observed = _dataReceived;
            ESBasic.CbGeneric<Core2.ChannelBase, byte[]> snapshot;
            do
            {
                snapshot = observed;
                ESBasic.CbGeneric<Core2.ChannelBase, byte[]> remaining = (ESBasic.CbGeneric<Core2.ChannelBase, byte[]>)(object)System.Delegate.Remove((System.Delegate)snapshot, (System.Delegate)handler);
                observed = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<Core2.ChannelBase, byte[]>>(ref _dataReceived, remaining, snapshot);
            } while ((object)observed != (object)snapshot);
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason> _closed;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddClosedHandler(ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason> handler)
        {
            ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason> observed = _closed;
            ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason> snapshot;
            do
            {
                snapshot = observed;
                ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason> combined = (ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason>)(object)System.Delegate.Combine((System.Delegate)snapshot, (System.Delegate)handler);
                observed = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason>>(ref _closed, combined, snapshot);
            } while ((object)observed != (object)snapshot);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveClosedHandler(ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason> handler)
        {
            ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason> observed = _closed;
            ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason> snapshot;
            do
            {
                snapshot = observed;
                ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason> remaining = (ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason>)(object)System.Delegate.Remove((System.Delegate)snapshot, (System.Delegate)handler);
                observed = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<Core2.ChannelBase, Channels.CloseReason>>(ref _closed, remaining, snapshot);
            } while ((object)observed != (object)snapshot);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private void RaiseDataReceived(byte[] data)
        {
            // Reads the field twice, so a handler removed between the check and the call can still
            // change what is invoked.
            if (_dataReceived != null) _dataReceived.Invoke(this, data);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] public byte GetVersion() => _version;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] public bool IsRelayed() => false;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] public bool IsClosing() => _closing;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] public System.DateTime GetCreatedTime() => _createdTime;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] public System.Net.IPEndPoint GetRemoteEndPoint() => _remoteEndPoint;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] public string GetSessionKey() => _sessionKey;

        private string _sessionKey;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] public int GetMaxWindow() => _window;

        private int _window;

        private System.DateTime _lastActivity;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] public System.DateTime GetLastActivity() => _lastActivity;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] internal bool IsPaused() => _paused;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName] internal void SetPaused(bool paused) => _paused = paused;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ProcessSendQueue(Messaging.Framing.FramedMessage message)
        {
            // Receiving a message counts as activity, which postpones the 30-second timeout in
            // CheckTimeout.
            _lastActivity = System.DateTime.Now;
            // Stored by its own sequence, so messages that arrive out of order wait in the queue
            // until the gap before them is filled.
            _queue.Put(message.GetSequence(), message);
            // Delivery is attempted only when the queue has something at its head; a message that
            // leaves a gap before it does not start assembly.
            if (_queue.Peek() != null) DeliverPending();
        }

        private bool _paused;

        private bool _delivering;

        private object _deliverLock;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Touch() => _lastActivity = System.DateTime.Now;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private void DeliverPending()
        {
            // Cheap early exits before taking the lock; the second check of _delivering inside the
            // lock makes sure only one thread claims the delivery loop.
            if (_assembledBuffer.IsFull()) return;
            if (_delivering) return;
            lock (_deliverLock)
            {
                if (_delivering) return;
                _delivering = true;
            }
            // Assembles payloads until the buffer is full or the head holds no complete message; a
            // later call continues from where this one stopped.
            while (!_assembledBuffer.IsFull())
            {
                byte[] data = TryAssembleNext();
                if (data == null) break;
                _assembledBuffer.Add(data);
            }
            // Cleared without the lock, so a thread that returned early while this loop ran does
            // not retry; its message is picked up by the next call.
            _delivering = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private byte[] TryAssembleNext()
        {
            // Returns null when the head is empty or incomplete; a whole message is returned at
            // once, and a head that is neither whole nor a first fragment raises a protocol error.
            Messaging.Framing.FramedMessage first = _queue.Peek();
            if (first == null) return null;
            if (first.Kind() == Fragments.FragmentPosition.Whole)
            {
                _queue.Dequeue();
                return first.Payload().GetPureData();
            }
            if (first.Kind() != Fragments.FragmentPosition.First)
            {
                // The error text is built from a localized format string filled with the head's
                // sequence, its fragment kind as a number, and the queue's object sequence.
                string message = string.Format(App.Localization.ResourceStringLoader.LoadResourceString(48882), first.GetSequence(), (int)(byte)first.Kind(), _queue.GetObjectSequence());
                throw new ProtocolExceptions.ProtocolException(message);
            }
            bool complete = false;
            int total = first.Payload().Length;
            // count is the number of parts examined, including the first; part n is at head + n -
            // 1, so the scan starts at head + 1 and stops at a missing entry or at a Last
            // fragment.
            uint count = 2u;
            Messaging.Framing.FramedMessage current = _queue.GetAt(_queue.GetHeadSequence() + count - 1ul);
            while (current != null)
            {
                total += current.Payload().Length;
                if (current.Kind() == Fragments.FragmentPosition.Last)
                {
                    complete = true;
                    break;
                }
                count++;
                current = _queue.GetAt(_queue.GetHeadSequence() + count - 1ul);
            }
            // With no Last fragment reached yet, nothing is removed and the fragments stay queued
            // until later parts arrive.
            if (!complete) return null;
            // Example: parts of 100, 100 and 40 bytes give total 240 and count 3, and the copies
            // land at offsets 0, 100 and 200.
            byte[] data = new byte[total];
            int offset = 0;
            for (uint index = 0u; index < count; index++)
            {
                Messaging.Framing.FramedMessage part = _queue.Dequeue();
                System.Buffer.BlockCopy(part.Payload().Data, part.Payload().Offset, data, offset, part.Payload().Length);
                offset += part.Payload().Length;
            }
            _lastAssembledSequence = _queue.GetHeadSequence() - 1ul;
            return data;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateWindow(int byteCount)
        {
            ulong first;
            ulong last;
            // Collects acknowledgement data from the queue with a limit of 50, returning the
            // sequence list and the range bounds through first and last.
            System.Collections.Generic.List<ulong> acks = _queue.CollectAcks(50, out first, out last);
            // A single entry equal to the previous one is repeated at most once every 2000 bytes;
            // for example, after 500-byte calls it is sent on the fourth, then the counter resets.
            // A new single entry is sent at once.
            if (acks.Count == 1)
            {
                if (acks[0] == _lastSingleAck)
                {
                    _singleAckBytes += byteCount;
                    if (_singleAckBytes >= 2000)
                    {
                        SendAck(first, last, acks.ToArray());
                        _singleAckBytes = 0;
                    }
                    return;
                }
                _lastSingleAck = acks[0];
                _singleAckBytes = 0;
                SendAck(first, last, acks.ToArray());
                return;
            }
            // With more than one entry, an ack is sent each time the bytes since the last ack
            // reach the window, and the window is adjusted every 2000 bytes from the acks counted
            // in that interval.
            _intervalBytes += byteCount;
            _bytesSinceAck += byteCount;
            if (_bytesSinceAck >= _window)
            {
                SendAck(first, last, acks.ToArray());
                _ackedSequences.Add(acks);
                _ackedCount += acks.Count;
                _bytesSinceAck = 0;
            }
            if (_intervalBytes >= 2000)
            {
                AdjustWindow();
                _intervalBytes = 0;
                _ackedCount = 0;
                // The interval counters are reset together so that the next adjustment uses only
                // acks from the new interval.
                _ackedSequences.Clear();
            }
        }

        private int _bytesSinceAck;

        private int _intervalBytes;

        private ESBasic.Collections.SortedArray<ulong> _ackedSequences;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SendAck(ulong first, ulong last, ulong[] sequences)
        {
            // Encodes the range bounds and the sequence list into a packet and sends it as one
            // datagram to the peer.
            Packets.Packet packet = Packets.Packet.FromKeys(first, last, sequences);
            byte[] bytes = packet.ToBytes();
            _sender.Send(bytes, _remoteEndPoint);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AdjustWindow()
        {
            // Adjustment needs more than one recorded ack batch; otherwise the window stays as it
            // is.
            if (_ackedSequences.Count <= 1) return;
            int minWindow = 10;
            int maxWindow = 1000;
            // The ratio compares acked sequences with 2.5 per recorded batch and is clamped to
            // between 0.9 and 1.2; for example, 30 acks over 8 batches give 1.5, clamped to 1.2,
            // so a window of 100 becomes 120.
            float ratio = _ackedCount / (float)(_ackedSequences.Count * 2.5);
            if (ratio < 0.9) ratio = 0.9f;
            if (ratio > 1.2) ratio = 1.2f;
            _window = (int)(ratio * _window);
            // The result is kept between 10 and 1000.
            if (_window > maxWindow) _window = maxWindow;
            if (_window < minWindow) _window = minWindow;
        }

        private int _ackedCount;

        private int _singleAckBytes;

        private ulong _lastSingleAck;

        /// <summary>
        /// Counts calls that were skipped because only a single entry was pending; volatile because
        /// TryBuildBatch can run on threads other than the one that last wrote it.
        /// </summary>
        private volatile int _batchSkipCount;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Messaging.Statistics.StatisticsPacket TryBuildBatch()
        {
            // Returns nothing while paused or when both range bounds are zero, which is taken as
            // nothing to report.
            if (_paused) return null;
            ulong first;
            ulong last;
            System.Collections.Generic.List<ulong> acks = _queue.CollectAcks(50, out first, out last);
            if (first == 0ul && last == 0ul) return null;
            // A lone entry is reported only on every 51st call (50 skips, then one packet); more
            // than one entry is reported at once and resets the skip counter.
            if (acks.Count == 1)
            {
                if (_batchSkipCount < 50)
                {
                    _batchSkipCount++;
                    return null;
                }
                _batchSkipCount = 0;
                return new Messaging.Statistics.StatisticsPacket(first, last, acks.ToArray());
            }
            _batchSkipCount = 0;
            return new Messaging.Statistics.StatisticsPacket(first, last, acks.ToArray());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Telemetry.SessionRecord CreateSessionInfo()
        {
            ulong first;
            ulong last;
            // Only the range bounds are used here; the list of sequences is not passed on to the
            // record.
            System.Collections.Generic.List<ulong> acks = _queue.CollectAcks(1, out first, out last);
            return new Telemetry.SessionRecord(_version, _remoteEndPoint, _sessionKey, _createdTime, _window, first, last, _queue.GetObjectSequence());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CheckTimeout()
        {
            // Uses local wall-clock time, the same clock that ProcessSendQueue and Touch use to
            // update _lastActivity.
            if ((System.DateTime.Now - _lastActivity).TotalSeconds > 30d) Close(Channels.CloseReason.Timeout, true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Close(Channels.CloseReason reason, bool notify)
        {
            // The _closing flag makes a second Close do nothing, so handlers run at most once;
            // with notify false the session is marked closing without calling them.
            if (_closing) return;
            _closing = true;
            if (notify && _closed != null) _closed.Invoke(this, reason);
        }

        private byte _version;

        private volatile bool _closing;

        private System.DateTime _createdTime;

        private System.Net.IPEndPoint _remoteEndPoint;
    }
}
