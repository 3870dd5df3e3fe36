using Records;
using Snapshots;
using Statistics;
using System.Collections.Generic;

namespace Tracking
{
    /// <summary>
    /// Returns List&lt;T&gt;, so callers can change the result; the contract does not say whether
    /// it is a copy.
    /// </summary>
    internal interface TrackerBase
    {
        List<OperationStats> GetAllStatistics();

        List<CallRecord> GetRecords();

        Snapshot CreateSnapshot();
    }
}
