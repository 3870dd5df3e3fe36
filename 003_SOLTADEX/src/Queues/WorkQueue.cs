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
        }

        public void Enqueue(T item)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        private void Run()
        {
        }
    }
}
