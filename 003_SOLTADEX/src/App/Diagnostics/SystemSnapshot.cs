/*
 * Gathers process counters, handles, bounds, memory figures and owner data into one structure that
 * keeps its fields in declared order for marshaling, with nested Extent and OwnerInfo values
 * stored inline.
 */
using System.Runtime.InteropServices;

namespace App.Diagnostics;

using App.Geometry;
using App.Security;

internal struct SystemSnapshot
{
    public int Version;
    /// <summary>
    /// The nint fields are pointer-sized, so the struct's size and every later offset differ
    /// between 32-bit and 64-bit processes.
    /// </summary>
    public nint ProcessHandle;
    public int ThreadCount;
    public int Priority;
    public int ProcessorMask;
    public int SessionId;
    public int ExitCode;
    public int StartTick;
    /// <summary>
    /// Marshals as exactly three 32-bit integers stored inline; on the managed side this is a
    /// separate array that starts null until assigned.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I4)]
    public int[] LowCounters;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I4)]
    public int[] HighCounters;
    public Extent MinBounds;
    public Extent MaxBounds;
    public Extent Scale;
    public int WorkingSetSize;
    public int PeakWorkingSet;
    public int PagedPoolUsage;
    public nint ParentHandle;
    public int BasePriority;
    public int KernelTime;
    public int UserTime;
    public int IoReadCount;
    public nint IoWriteHandle;
    public int IoWriteCount;
    public int IoOtherCount;
    public int PageFaults;
    public int QuotaPagedPool;
    public int QuotaNonPagedPool;
    public int PagefileUsage;
    public int PeakPagefileUsage;
    public int HandleCount;
    public int Uptime;
    public OwnerInfo Owner;
}
