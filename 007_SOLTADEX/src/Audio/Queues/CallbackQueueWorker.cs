/*
 * Runs a handler on a background task for each item taken from a fixed-capacity circular queue,
 * sleeping idleSleepMs whenever the queue yields null. Stop sets a flag and drops pending items,
 * and the loop exits at its next check.
 */
namespace Audio.Queues;

using ESBasic.ObjectManagement;
using System;
using System.Threading;

class CallbackQueueWorker<T> where T: class
{
    private CircleQueue<T> queue;
    private bool stopped;
    private int idleSleepMs;
    private Action<T> handler;
    public CallbackQueueWorker(Action<T> handler, int capacity, int idleSleepMs)
    {
        this.stopped = false;
        this.idleSleepMs = 10;
        this.handler = handler;
        this.idleSleepMs = idleSleepMs;
        this.queue = new CircleQueue<T>(capacity);
        System.Threading.Tasks.Task.Run(ProcessLoop);
    }

    public void Enqueue(T item)
    {
        this.queue.Enqueue(item);
    }

    public void ClearPending()
    {
        this.queue.Clear();
    }

    public void Stop()
    {
        this.stopped = true;
        this.queue.Clear();
    }

    private void ProcessLoop()
    {
        while (!this.stopped)
        {
            T item = this.queue.Dequeue();
            // A null item means nothing was dequeued, which is why T is constrained to reference
            // types.
            if (item == null)
            {
                if (!this.stopped)
                {
                    Thread.Sleep(this.idleSleepMs);
                }
                continue;
            }
            this.handler(item);
        }
    }
}
