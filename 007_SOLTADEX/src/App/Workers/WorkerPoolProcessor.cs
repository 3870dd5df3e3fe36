/*
 * Runs received messages on a pool of worker threads. The constructor configures and starts a
 * WorkerEngine with the given thread count. Enqueue hands a message to the engine, and the engine
 * calls Process, which passes each message to the callback given at construction.
 */
using ESBasic.Loggers;
using ESBasic.Threading.Engines;
using SOLTADEX.Communication.Basic;
using ESBasic;

namespace App.Workers {
    internal class WorkerPoolProcessor : IWorkProcesser<CFm92tFBFhEyrFTQcoS.Message> {
        WorkerEngine<CFm92tFBFhEyrFTQcoS.Message> workerEngine;

        CbGeneric<CFm92tFBFhEyrFTQcoS.Message> cbMessageReceived;
        public WorkerPoolProcessor(int count, CbGeneric<CFm92tFBFhEyrFTQcoS.Message> cbMsgReceived)
        {
            workerEngine = new WorkerEngine<CFm92tFBFhEyrFTQcoS.Message>();
            cbMessageReceived = cbMsgReceived;
            workerEngine.WorkerThreadCount = count;
            workerEngine.WorkProcesser = this;//The engine will call the methods defined in the IWorkProcesser interface.
            workerEngine.Initialize(100000);
            workerEngine.Start();
        }

        public void Process(CFm92tFBFhEyrFTQcoS.Message work)
        {
            cbMessageReceived(work);
        }

        public void Enqueue(CFm92tFBFhEyrFTQcoS.Message work)
        {
            workerEngine.AddWork(work);
        }

        /// <summary>
        /// Reports the engine's WorkCount as activeCount and its MaxWaitWorkCount as waitingCount.
        /// </summary>
        public void GetQueueStatus(out int activeCount, out int waitingCount)
        {
            activeCount = workerEngine.WorkCount;
            waitingCount = workerEngine.MaxWaitWorkCount;
        }
    }
}
