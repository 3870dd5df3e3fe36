/*
 * Holds a read-only snapshot of one connection: when it was recorded, four status flags and a
 * details object, which ToString joins into a single line.
 */
using System;

namespace ConnectionStatus
{
    /// <summary>
    /// 连接的状态信息
    /// </summary>
    internal class ConnectionState
    {
        public DateTime Timestamp
        {
            get;
        }
        public bool IsStale
        {
            get;
        }
        public bool IsReady
        {
            get;
        }
        public bool IsOpen
        {
            get;
        }
        public bool HasError
        {
            get;
        }
        public jUCBDeQgGQEJJkYWAn9.ProbeDetails Details
        {
            get;
        }
        public override string ToString()
        {
            // The placeholders follow the argument order, not the label text, so IsOpen prints as
            // Occupying, IsReady as Clienting, IsStale as unUsedForLongTime, Timestamp as
            // createTime and HasError as DeathLine.
            return string.Format("Occupying: {0}, Clienting: {1}, unUsedForLongTime: {2}, createTime: {3}, DeathLine: {4},GF5taaXF2hG: {5}",IsOpen, IsReady,IsStale,Timestamp,HasError,Details);
        }
    }
}
