/*
 * Wraps a WorkerEngine so that messages are queued and then passed to a caller-supplied handler on
 * worker threads. The constructor configures and starts the engine at once, so Enqueue can be used
 * as soon as construction returns, and the engine calls Process, which forwards each message to
 * the handler.
 */
using ESBasic.Threading.Engines;

namespace WorkProcessing
{
    internal class WorkQueueProcessor : ESBasic.Threading.Engines.IWorkProcesser<ChannelRequests.Message>
    {
        private ESBasic.Threading.Engines.WorkerEngine<ChannelRequests.Message> workerEngine;

        private ESBasic.CbGeneric<ChannelRequests.Message> processHandler;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public WorkQueueProcessor(int workerThreadCount, ESBasic.CbGeneric<ChannelRequests.Message> handler)
        {
            workerEngine = new ESBasic.Threading.Engines.WorkerEngine<ChannelRequests.Message>();
            processHandler = handler;
            workerEngine.WorkerThreadCount = workerThreadCount;
            // Registering this object is what routes queued messages into Process; it is set
            // before Start so that no work can be dequeued without a processor.
            workerEngine.WorkProcesser = this;
            workerEngine.Initialize(100000);
            workerEngine.Start();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Process(ChannelRequests.Message message)
        {
            processHandler(message);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Enqueue(ChannelRequests.Message message)
        {
            workerEngine.AddWork(message);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetWorkCounts(out int workCount, out int maxWaitWorkCount)
        {
            workCount = workerEngine.WorkCount;
            maxWaitWorkCount = workerEngine.MaxWaitWorkCount;
        }
    }
}
