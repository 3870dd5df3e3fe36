/*
 * Items go into a fixed-size circular queue and are handed one at a time to the callback given to
 * Initialize, so Initialize must run before Enqueue. Enqueue adds the item and then tries to drain
 * the queue on the calling thread. A volatile flag checked again under a lock lets only one caller
 * drain at a time. Other callers return right after enqueuing and leave their item to the thread
 * already draining. WaitWhileFull and IsFull let producers hold off while the queue has no free
 * slot.
 */
namespace AsyncQueueing
{
    using ESBasic;
    using ESBasic.ObjectManagement;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// 异步分发队列。数据先放入队列，再依次交给回调处理。
    /// 必须先调用Initialize来初始化队列，才能发送数据。
    /// </summary>
    /// <typeparam name="TItem">需要转发的目标数据类型</typeparam>
    internal class QueuedDispatcher<TItem>
    {
        private CircleQueue<TItem> queue;
        private CbGeneric<TItem> dispatchHandler;

        private byte[] buffer;

        /// <summary>
        /// 异步发送：是否正在发送数据。
        /// </summary>
        private volatile bool isSending;

        /// <summary>
        /// 异步发送线程的同步对象。
        /// </summary>
        private object lock_Send;

        public byte[] Buffer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return buffer; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// 初始化异步发送队列。
        /// </summary>
        /// <param name="queueSize">异步发送队列的大小</param>
        /// <param name="getDatagram">模拟的UDP Datagram包的索取方式的响应函数</param>
        /// <param name="bufferSize"></param>
        public void Initialize(int queueSize, CbGeneric<TItem> getDatagram, int bufferSize)
        {
            queue = new CircleQueue<TItem>(queueSize);
            dispatchHandler = getDatagram;
        }

        public bool IsDispatching
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isSending; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WaitWhileFull()
        {
            while (queue.Full)
            {
                // Polls every 5 ms until a draining thread has dequeued at least one item.
                Thread.Sleep(5);//如果队列已经满了，则等待空闲出来了。
            }
        }

        public bool IsFull
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return queue.Full; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// 异步发送数据
        /// </summary>
        /// <param name="datagram">要发送的数据</param>
        public void Enqueue(TItem datagram)
        {
            queue.Enqueue(datagram);
            SendFromQueue();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendFromQueue()
        {
            // Cheap check without the lock: if another thread is already draining, it will also
            // pick up the item just enqueued.
            if (this.isSending || this.queue.Count == 0)
            {
                return;
            }

            lock (this.lock_Send)
            {
                // Checked again under the lock so two callers that both passed the first check
                // cannot both start draining.
                if (this.isSending)
                {
                    return;
                }
                this.isSending = true;
            }

            try
            {
                while (this.queue.Count > 0)
                {
                    TItem data = this.queue.Dequeue();
                    // The handler runs on the thread that won the flag, so that Enqueue call does
                    // not return until the queue is empty.
                    this.dispatchHandler(data);
                }
            }
            finally
            {
                // Cleared even when the handler throws, otherwise no later Enqueue would ever
                // drain again.
                this.isSending = false;
            }
            // An item enqueued by another thread after the loop ended but before the flag was
            // cleared was skipped by that thread's early return; this call picks it up.
            SendFromQueue();
        }
    }
}
