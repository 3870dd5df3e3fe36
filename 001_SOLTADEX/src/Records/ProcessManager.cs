/*
 * Times each forwarded call and folds the results into per-code statistics. CallTracker.BeginCall
 * numbers a call, builds a CallRecord that starts a Stopwatch, and keeps the record in a table of
 * in-progress calls. EndCall stops the record, removes it from that table and passes it to the
 * OperationStats for its code, creating that entry on first use. Each number from BeginCall has to
 * be passed to EndCall once for its record to leave the table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using ESBasic.ObjectManagement.Managers;
using Records;
using Snapshots;
using Statistics;


namespace Records
{
    #region class CallRecord

    internal partial class CallRecord
    {
        #region Fields

        Stopwatch watch;
        /// <summary>
        /// Holds the call number from CallTracker.BeginCall, not a thread id.
        /// </summary>
        int threadId;
        OperationKind info;
        DateTime startTime;		//process start execution time
        /// <summary>
        /// Holds the statistics code, and ToString prints this value under the ThreadId label.
        /// </summary>
        int procId;
        /// <summary>
        /// Stays zero until Stop runs.
        /// </summary>
        int execTime;			//process execution time

        #endregion Fields

        /// <summary>
        /// Starts timing the call; Stop fixes the elapsed time.
        /// </summary>
        internal CallRecord(int id, int code, OperationKind kind)
        {
            this.threadId = id;
            this.procId = code;
            this.info = kind;
            this.startTime = DateTime.Now;
            // The elapsed time comes from this Stopwatch and not from startTime, so changes to the
            // system clock don't affect it.
            this.watch = Stopwatch.StartNew();
        }

        #region Properties

        public int GetId()
        {
            return this.threadId;
        }

        public void SetId(int value)
        {
            this.threadId = value;
        }

        public OperationKind GetKind()
        {
            return this.info;
        }

        public DateTime GetStartedAt()
        {
            return this.startTime;
        }

        public int GetCode()
        {
            return this.procId;
        }

        public int GetElapsedMs()
        {
            return this.execTime;
        }

        #endregion Properties

        #region Methods

        internal void Stop()
        {
            watch.Stop();
            // Truncated to whole milliseconds. The int cast wraps for calls longer than about 24.8
            // days.
            this.execTime = (int)watch.ElapsedMilliseconds;
        }

        public override string ToString()
        {
            return string.Format("ThreadId:{0}, TimeStamp:{1}, ExecutionTime:{2}, Info:{3}", this.procId, this.startTime, this.execTime, this.info);
        }

        #endregion Methods

    }

    #endregion class CallRecord
}

namespace Tracking
{
    #region class CallTracker

    /// <summary>
    /// 登记每次调用并按类型统计执行情况。
    /// </summary>
    internal class CallTracker : TrackerBase
    {
        #region Fields

        /// <summary>
        /// 按调用类型编号统计的执行情况
        /// </summary>
        SafeDictionary<int, OperationStats> clientDict;

        /// <summary>
        /// mark the process execute number
        /// </summary>
        int processNumber;

        /// <summary>
        /// 进行中的调用记录
        /// </summary>
        SafeDictionary<int, CallRecord> productRecordDict;

        #endregion Fields

        #region Methods

        /// <summary>
        /// 当一个API函数 start时，登记一条调用记录，并返回其编号。
        /// </summary>
        /// <param name="threadId"></param>
        /// <param name="api">Identify the API function.</param>
        public int BeginCall(int threadId, OperationKind api)
        {
            // Atomic, so concurrent calls get distinct numbers starting at 1. The threadId
            // argument is the code and goes into the record's code slot.
            int num = System.Threading.Interlocked.Increment(ref processNumber);
            CallRecord record = new CallRecord(num, threadId, api);

            // The record stays here until EndCall, so GetRecords lists only calls still running.
            productRecordDict.Add(num, record);

            return num;
        }

        /// <summary>		
        /// 当一个API函数 finish时，统计该API从start到finish之间执行的总时间。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="isExptionOccurForAPIExcute"></param>
        public void EndCall(int index, bool isExptionOccurForAPIExcute)
        {
            CallRecord record = productRecordDict.Get(index);
            record.Stop();

            productRecordDict.Remove(index);

            // The first ended call of a code creates its entry, and that call's kind becomes the
            // entry's kind.
            bool isfirstRecord = !clientDict.Contains(record.GetCode());
            if (isfirstRecord)
            {
                clientDict.Add(record.GetCode(), new OperationStats(record.GetCode(), record.GetKind()));
            }

            OperationStats clientCounter = clientDict.Get(record.GetCode());

            // Counts the call, and only successful calls are queued as recent calls.
            clientCounter.Record(record, isExptionOccurForAPIExcute);
        }

        public List<CallRecord> GetRecords()
        {
            return productRecordDict.GetAll();
        }

        public List<OperationStats> GetAllStatistics()
        {
            return clientDict.GetAll();
        }

        public Snapshot CreateSnapshot()
        {
            return new Snapshot();
        }

        #endregion Methods
    }

    #endregion class CallTracker
}
