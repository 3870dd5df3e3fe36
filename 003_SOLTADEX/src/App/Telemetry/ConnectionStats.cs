/*
 * Holds connection counters with Pack = 2, so the two shorts sit at offsets 12 and 14 and the
 * struct totals 40 bytes.
 */
using System.Runtime.InteropServices;

namespace App.Telemetry;

[StructLayout(LayoutKind.Sequential, Pack = 2)]
[ComVisible(false)]
internal struct ConnectionStats
{
    public int ActiveOpens;
    public int PassiveOpens;
    public int AttemptFails;
    public short ResetCount;
    public short CurrentConnections;
    public int SegmentsIn;
    public int SegmentsOut;
    public int RetransmitCount;
    public int ErrorCount;
    public int DroppedCount;
    public int PendingCount;
}
