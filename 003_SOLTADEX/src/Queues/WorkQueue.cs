using System;

namespace Queues
{
    /// <summary>
    /// Items are handled one at a time by the handler on a background loop. The capacity bounds the
    /// underlying circular queue.
    /// </summary>
    internal class WorkQueue<T> where T : class
    {
        private ESBasic.ObjectManagement.CircleQueue<T> queue;
        private bool running;
        /// <summary>
        /// This is the pause between loop passes.
        /// </summary>
        private int interval;
        private Action<T> handler;

        public WorkQueue(Action<T> handler, int capacity, int interval)
        {
            this.handler = handler;
            this.interval = interval;
            this.queue = new ESBasic.ObjectManagement.CircleQueue<T>(capacity);
        }

        public void Enqueue(T item)
        {
            this.queue.Enqueue(item);
        }

        /// <summary>
        /// Starts the loop on the thread pool; a second Start while running does nothing.
        /// </summary>
        public void Start()
        {
            if (this.running)
            {
                return;
            }
            this.running = true;
            System.Threading.Tasks.Task.Run(new Action(this.Run));
        }

        /// <summary>
        /// The loop ends after the item in hand; items still queued are dropped.
        /// </summary>
        public void Stop()
        {
            this.running = false;
            this.queue.Clear();
        }

        private void Run()
        {
            while (this.running)
            {
                // Null means the queue is empty: wait one interval before looking again.
                T item = this.queue.Dequeue();
                if (item == null)
                {
                    if (this.running)
                    {
                        System.Threading.Thread.Sleep(this.interval);
                    }
                    continue;
                }
                this.handler(item);
            }
        }
    }
}
