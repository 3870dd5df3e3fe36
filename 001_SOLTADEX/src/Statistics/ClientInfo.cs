using System.Collections.Generic;
using System.Threading;
using ESBasic.ObjectManagement;
using Records;

namespace Statistics
{
    /// <summary>
    /// 统计某类调用的执行情况
    /// </summary>
    internal partial class OperationStats
    {
        #region Fields

        /// <summary>
        /// Holds only recent successful calls; failed calls are counted but never queued.
        /// </summary>
        CircleQueue<CallRecord> recordQueue;
        /// <summary>
        /// Holds the call code these stats belong to.
        /// </summary>
        int threadId;		//The code of the calls counted here.
        OperationKind kind;

        /// <summary>
        /// The number of calls.
        /// </summary>
        long incomingNumber;

        /// <summary>
        /// The number of calls that ended with an exception.
        /// </summary>
        long outgoingNumber;

        #endregion Fields

        /// <summary>
        /// The size of the recent-calls queue is given nowhere in the tree, so the queue is not
        /// created here: until it is, Record of a successful call and GetRecentCalls throw.
        /// </summary>
        internal OperationStats(int code, OperationKind kind)
        {
            this.threadId = code;
            this.kind = kind;
        }

        #region Properties

        public int GetCode()
        {
            return threadId;
        }

        public void SetCode(int value)
        {
            threadId = value;
        }

        public OperationKind GetKind()
        {
            return kind;
        }

        public long GetTotalCalls()
        {
            return incomingNumber;
        }

        public long GetFailedCalls()
        {
            return outgoingNumber;
        }

        public List<CallRecord> GetRecentCalls()
        {
            return recordQueue.GetAll();
        }

        #endregion Properties

        #region Methods

        internal void Record(CallRecord process, bool isExceptionOccurForMethodExcute)
        {
            // Every call, failed or not, raises the total, so the total always includes the
            // failures.
            Interlocked.Increment(ref this.incomingNumber);
            if (isExceptionOccurForMethodExcute)
            {
                Interlocked.Increment(ref this.outgoingNumber);
                // Returns early so a failed call's record never appears among the recent calls.
                return;
            }
            this.recordQueue.Enqueue(process);
        }

        public override string ToString()
        {
            // Reads the counters without Interlocked, so the text may lag a concurrent update.
            return string.Format("ThreadId:{0}, IncomingNumber:{1}, OutgoingNumber:{2}", this.threadId, this.incomingNumber, this.outgoingNumber);
        }

        #endregion Methods
    }
}

namespace Snapshots
{
    #region class Snapshot

    internal class Snapshot
    {
        #region Fields

        int bytesRecvd;

        int bytesSent;

        int handleInfoed;

        int handleQueryed;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Returns the received-bytes counter.
        /// </summary>
        public int GetTotal()
        {
            return bytesRecvd;
        }

        public int GetActive()
        {
            return bytesSent;
        }

        public int GetFailed()
        {
            return handleInfoed;
        }

        public int GetCompleted()
        {
            return handleQueryed;
        }
        #endregion Properties

        #region Methods

        public override string ToString()
        {
            return string.Format("BytesRecvd:{0}, BytesSent: {1}, HandleInfos:{2}, HandleQuerys:{3}", this.bytesRecvd, this.bytesSent, this.handleInfoed, this.handleQueryed);
        }

        #endregion Methods

    }

    #endregion class Snapshot
}
