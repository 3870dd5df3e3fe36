using System.Net;

namespace Sessions3
{
    internal interface SessionBase
    {
        /// <summary>
        /// Closed handlers receive the session itself and the close reason, so one handler can
        /// serve many sessions.
        /// </summary>
        void AddClosedHandler(ESBasic.CbGeneric<SessionBase, Closing.CloseReason> handler);

        void RemoveClosedHandler(ESBasic.CbGeneric<SessionBase, Closing.CloseReason> handler);

        bool IsConnected { get; }

        IPEndPoint RemoteEndPoint { get; }

        string DisplayName { get; }

        void Close(Closing.CloseReason reason, bool notify);
    }
}
