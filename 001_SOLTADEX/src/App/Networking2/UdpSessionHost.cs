/*
 * Keeps per-peer UDP sessions of two kinds, a datagram session and a TCP-style session, each in
 * its own table keyed by the remote endpoint. Incoming frames enter through OnDataReceived, which
 * parses the header and sends each kind to a connection, envelope, member-list, close, heartbeat
 * or traffic handler. Two polling loops share those tables: one checks session timeouts and the
 * other pushes member lists, heartbeats and pings, until the volatile disposed flag is set.
 * Sessions leave through RemoveSession, which drops them from their table and raises
 * UdpSessionClosed. Dispose sends close frames and leaves the registry before disposing the link.
 */
namespace App.Networking2
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using ESBasic;
    using ESBasic.Helpers;
    using ESBasic.Loggers;
    using ESBasic.ObjectManagement.Managers;
    using SOLTADEX.Communication.Basic;
    using App.Networking;
    using B6xJOxRU6v9PXCjPUrn;
    using Buffers;
    using Closing;
    using Connections;
    using Framing;
    using Hosting;
    using Links;
    using Packets;
    using Protocol.Headers;
    using Protocol.Payloads.Data;
    using Protocol.Payloads.Envelope;
    using Protocol.Payloads.KeyValue;
    using Protocol.Payloads.Text;
    using Resources;
    using SessionEvents;
    using Sockets;
    using Transport2;

    internal partial class UdpSessionHost : Sessions.UdpSessionHost, UdpSocket, IUdpLink
    {
        #region 变量...
        /// <summary>
        /// Volatile so that both polling loops, on their own threads, see the change made by
        /// Dispose and leave their while loops after the current pass.
        /// </summary>
        private volatile bool disposed = false;
        private IAgileLogger logger;
        /// <summary>
        /// Receives traffic totals, member updates and enter/exit calls for sessions, keyed by the
        /// session key or remote point.
        /// </summary>
        private SessionRegistry sessionRegistry;
        private UdpTransport2 udpLink;
        /// <summary>
        /// Upper bound on the buffer length Send accepts; a longer buffer throws before any session
        /// lookup.
        /// </summary>
        private int maxPacketSize;
        /// <summary>
        /// Passed to every new DatagramSession and TcpSession when it is created.
        /// </summary>
        private int sessionTimeoutSeconds;
        /// <summary>
        /// Raises the opened and closed events by name, so a failing handler is handled by the
        /// trigger and not by the caller.
        /// </summary>
        private EventSafeTrigger eventTrigger;
        /// <summary>
        /// Holds at most one datagram session per remote endpoint; Send, HasActiveSession and the
        /// member updates read only this table.
        /// </summary>
        private SafeDictionary<IPEndPoint, DatagramSession> datagramSessionTable;
        /// <summary>
        /// Holds at most one TCP-style session per remote endpoint; a new connection request with
        /// other flags replaces the entry.
        /// </summary>
        private SafeDictionary<IPEndPoint, TcpSession> tcpSessionTable;

       #region CbGeneric<IPEndPoint, byte[]> DataReceived;...
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private  CbGeneric<IPEndPoint, byte[]> xxDataReceived;

        /// <summary>
        /// Synchronized locks on this instance, so adding and removing handlers from different
        /// threads cannot lose a delegate in the combine.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void AddDataReceivedHandler(CbGeneric<IPEndPoint, byte[]> handler)
        {
            xxDataReceived += handler;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void RemoveDataReceivedHandler(CbGeneric<IPEndPoint, byte[]> handler)
        {
            xxDataReceived -= handler;
        }
       #endregion

       #region CbGeneric<SessionBase> UdpSessionOpened;...
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private  CbGeneric<SessionBase> xxUdpSessionOpened;

        /// <summary>
        /// Raised from both CreateDatagramSession and HandleConnectionRequest, so subscribers get
        /// sessions of both kinds and can tell them apart with IsDatagramSession.
        /// </summary>
        public  event CbGeneric<SessionBase> UdpSessionOpened
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add 
            { 
                xxUdpSessionOpened += value;

            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove 
            {
                xxUdpSessionOpened -= value;

            }
        }
       #endregion

       #region CbGeneric<SessionBase, CloseReason> UdpSessionClosed;...
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private  CbGeneric<SessionBase, CloseReason> xxUdpSessionClosed;

        /// <summary>
        /// Raised only from RemoveSession, after the session has already left its table.
        /// </summary>
        public  event CbGeneric<SessionBase, CloseReason> UdpSessionClosed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add 
            { 
                xxUdpSessionClosed += value;

            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove 
            {
                xxUdpSessionClosed -= value;

            }
        }
       #endregion
        private string localMachineName;


        #endregion

        /// <summary>
        /// Returns the local machine name, the same value sent in handshake and accept datagrams
        /// and passed to the registry on Enter.
        /// </summary>
        public string ServerKey()
        {
            return this.localMachineName;
        }

        public UdpSessionHost(UdpTransport2 udpLink, int sessionTimeoutSeconds, IAgileLogger logger, SessionRegistry sessionRegistry)
            : this(udpLink, sessionTimeoutSeconds, logger, sessionRegistry, "")
        {
        }

        /// <summary>
        /// Changes the port of an existing datagram session; when no datagram session exists for
        /// the endpoint, the update is dropped.
        /// </summary>
        private void OnSessionPortUpdated(IPEndPoint remotePoint, string key, ushort port)
        {
            DatagramSession datagramSession = this.datagramSessionTable.Get(remotePoint);
            if (datagramSession != null)
            {
                datagramSession.SetPort(port);
            }
        }

        /// <summary>
        /// Closes the datagram session and the TCP session for the endpoint, either or both, with
        /// RemoteClose. Close is called with false and RemoveSession is then called directly, so
        /// each session leaves its table and raises UdpSessionClosed here.
        /// </summary>
        private void OnRemoteClose(IPEndPoint remotePoint)
        {
            DatagramSession datagramSession = this.datagramSessionTable.Get(remotePoint);
            if (datagramSession != null)
            {
                datagramSession.Close(CloseReason.RemoteClose, false);
                this.RemoveSession(datagramSession, CloseReason.RemoteClose);
            }

            TcpSession tcpSession = this.tcpSessionTable.Get(remotePoint);
            if (tcpSession != null)
            {
                tcpSession.Close(CloseReason.RemoteClose, false);
                this.RemoveSession(tcpSession, CloseReason.RemoteClose);
            }
        }

        public void Initialize()
        {
        }

        #region private void OnDataReceived(IPEndPoint remotePoint, byte[] buffer)
        /// <summary>
        /// Dispatches one received buffer on the header kind. Each payload is read starting at
        /// offset 4, using the length the header reports. Kinds 3 and any above 7 fall through the
        /// switch and are ignored.
        /// </summary>
        private void OnDataReceived(IPEndPoint remotePoint, byte[] buffer)
        {
            try
            {
                // A null header means the buffer could not be parsed, and the frame is dropped
                // without logging.
                FrameHeader header = FrameHeader.Parse(buffer);
                if (header == null)
                {
                    return;
                }

                switch (header.GetKind())
                {
                    case 0:
                        {
                            // Kind 0 is a connection request: the key comes from the payload, and
                            // a public address is built from the payload's value and port.
                            KeyValuePayload request = KeyValuePayload.Deserialize(buffer, 4, header.GetLength());
                            this.HandleConnectionRequest(header.GetFlags(), request.GetKey(), remotePoint, new AgileIPE(request.GetValue(), request.GetPort()));
                        }
                        break;
                    case 1:
                        {
                            TextPayload textPayload = TextPayload.Deserialize(buffer, 4, header.GetLength());
                            // Kind 1 creates a datagram session for the sender, using the text
                            // payload as its key.
                            this.CreateDatagramSession(remotePoint, textPayload.GetText());
                        }
                        break;
                    case 2:
                        {
                            TcpSession tcpSession = this.tcpSessionTable.Get(remotePoint);
                            // An envelope is delivered only when a TCP session exists for the
                            // sender and its flags equal the header flags. Frames that carry other
                            // flags are dropped.
                            if (tcpSession != null && tcpSession.GetFlags() == header.GetFlags())
                            {
                                EnvelopePayload envelope = EnvelopePayload.Deserialize(buffer, 4, header.GetLength());
                                tcpSession.HandleEnvelope(envelope);
                            }
                        }
                        break;
                    case 4:
                        {
                            // The id list is deserialized before the session lookup, so a
                            // malformed payload throws into the catch below even when no datagram
                            // session exists.
                            IdListPayload idList = IdListPayload.Deserialize(buffer, 4, header.GetLength());
                            DatagramSession datagramSession = this.datagramSessionTable.Get(remotePoint);
                            if (datagramSession == null)
                            {
                                return;
                            }
                            datagramSession.UpdateMembers(idList, true);
                        }
                        break;
                    case 5:
                        // Kind 5 is a remote close and tears down both kinds of session for the
                        // endpoint.
                        this.OnRemoteClose(remotePoint);
                        break;
                    case 6:
                        {
                            TcpSession tcpSession = this.tcpSessionTable.Get(remotePoint);
                            if (tcpSession != null)
                            {
                                // Kind 6 is a heartbeat, which only TCP sessions act on; for an
                                // unknown sender it is ignored.
                                tcpSession.OnHeartbeat();
                            }
                        }
                        break;
                    case 7:
                        {
                            TcpSession tcpSession = this.tcpSessionTable.Get(remotePoint);
                            // Traffic is counted only for a known TCP session whose flags match,
                            // and the check happens before the payload is deserialized.
                            if (tcpSession == null || tcpSession.GetFlags() != header.GetFlags())
                            {
                                return;
                            }
                            DataPayload payload = DataPayload.Deserialize(buffer, 4, header.GetLength());
                            // The recorded size is the payload's serialized size plus 44. For
                            // example, a payload that serializes to 100 bytes is recorded as 144.
                            ushort size = (ushort)(44 + payload.GetSerializedSize());
                            this.sessionRegistry.RecordTraffic(tcpSession.GetSessionKey(), size);
                        }
                        break;
                }
            }
            catch (Exception ee)
            {
                // Any exception from parsing or handling is logged here, so one bad datagram does
                // not propagate back into the receive path.
                this.logger.Log(ee, ResourceDecoder.ReadEmbeddedString(27494), ErrorLevel.Standard);
            }
        }
        #endregion

        #region private void TimeoutWorker()
        /// <summary>
        /// Each pass sleeps 10 ms and then calls CheckTimeOut(10) on every TCP session. On passes
        /// where i is 0, 10, 20 and so on, every datagram session gets CheckTimeOut(100), the same
        /// total as ten 10 ms sleeps. An exception is logged and the loop goes on until disposed is
        /// set.
        /// </summary>
        private void TimeoutWorker()
        {
            int i = 0;
            int interval = 10;
            while (!disposed)
            {
                try
                {
                    Thread.Sleep(10);
                    // GetAllReadonly is iterated instead of the live table, because a timeout can
                    // close a session and remove it from this table during the loop.
                    foreach (TcpSession tcpSession in this.tcpSessionTable.GetAllReadonly())
                    {
                        tcpSession.CheckTimeOut(10);
                    }

                    if (i % interval == 0)
                    {
                        foreach (DatagramSession datagramSession in this.datagramSessionTable.GetAllReadonly())
                        {
                            datagramSession.CheckTimeOut(100);
                        }
                    }
                    i++;
                }
                catch (Exception ee)
                {
                    this.logger.Log(ee, ResourceDecoder.ReadEmbeddedString(27668), ErrorLevel.Standard);
                }
            }
        }
        #endregion

        #region private void MaintenanceWorker()
        /// <summary>
        /// Each pass sleeps 100 ms and forwards every pending TCP id list to the registry. On every
        /// fiftieth pass (i = 0, 50, 100…), about 5 s of sleeps apart, it also refreshes tick
        /// counts and sends heartbeats on datagram sessions and pings on TCP sessions.
        /// </summary>
        private void MaintenanceWorker()
        {
            int i = 0;
            int interval = 50;
            while (!disposed)
            {
                try
                {
                    Thread.Sleep(100);
                    foreach (TcpSession tcpSession in this.tcpSessionTable.GetAllReadonly())
                    {
                        IdListPayload idList = tcpSession.GetPendingIdList();
                        // A null list means the session has no pending change, and nothing is sent
                        // to the registry.
                        if (idList != null)
                        {
                            this.sessionRegistry.UpdateMembers(tcpSession.GetRemotePoint(), idList);
                        }
                    }

                    if (i % interval == 0)
                    {
                        foreach (DatagramSession datagramSession in this.datagramSessionTable.GetAllReadonly())
                        {
                            // UpdateTickCount runs just before SendHeartbeat on each datagram
                            // session, in that order.
                            datagramSession.UpdateTickCount();
                            datagramSession.SendHeartbeat();
                        }

                        foreach (TcpSession tcpSession in this.tcpSessionTable.GetAllReadonly())
                        {
                            tcpSession.SendPing();
                        }
                    }
                    i++;
                }
                catch (Exception ee)
                {
                    this.logger.Log(ee, ResourceDecoder.ReadEmbeddedString(27824), ErrorLevel.Standard);
                }
            }
        }
        #endregion

        /// <summary>
        /// Applies a member list to the endpoint's datagram session with false as the second
        /// argument, while frame kind 4 uses true. With no datagram session, the list is dropped.
        /// </summary>
        private void OnMembersUpdated(IPEndPoint remotePoint, IdListPayload idList)
        {
            DatagramSession datagramSession = this.datagramSessionTable.Get(remotePoint);
            if (datagramSession != null)
            {
                datagramSession.UpdateMembers(idList, false);
            }
        }

        private void OnDatagramSessionRequested(IPEndPoint remotePoint, string key)
        {
            this.CreateDatagramSession(remotePoint, key);
        }

        #region 连接操作...
        /// <summary>
        /// Builds the datagram session, subscribes OnSessionClosed and stores it before raising the
        /// event, so handlers already find it in the table. An existing TCP session for the same
        /// endpoint is told that a datagram path is now available.
        /// </summary>
        private void CreateDatagramSession(IPEndPoint remotePoint, string key)
        {
            DatagramSession datagramSession = new DatagramSession(this.udpLink, remotePoint, key, this.sessionTimeoutSeconds);
            datagramSession.SetClosedHandler(new CbGeneric<SessionBase, CloseReason>(OnSessionClosed));
            this.datagramSessionTable.Add(remotePoint, datagramSession);

            TcpSession tcpSession = this.tcpSessionTable.Get(remotePoint);
            if (tcpSession != null)
            {
                tcpSession.SetDatagramAvailable(true);
            }

            this.eventTrigger.Action<SessionBase>(ResourceDecoder.ReadEmbeddedString(27982), this.xxUdpSessionOpened, datagramSession);
        }

        /// <summary>
        /// Closed handler given to every session, so a session that closes itself also leaves its
        /// table and raises UdpSessionClosed.
        /// </summary>
        private void OnSessionClosed(SessionBase session, CloseReason reason)
        {
            this.RemoveSession(session, reason);
        }

        /// <summary>
        /// Sends a handshake carrying the local machine name straight over the link, without
        /// creating or looking up any session.
        /// </summary>
        public void SendHandshakeTo(IPEndPoint remotePoint)
        {
            Datagram datagram = Datagram.CreateHandshake(this.localMachineName, remotePoint);
            byte[] buffer = datagram.ToBytes();
            this.udpLink.Send(buffer, remotePoint);
        }

        /// <summary>
        /// Handles a connection request. A request whose flags equal those of the existing session
        /// is ignored, and no second accept is sent. With other flags, the old session is closed as
        /// Replaced and removed before the new one is built.
        /// </summary>
        public void HandleConnectionRequest(byte flags, string key, IPEndPoint remotePoint, AgileIPE publicAddress)
        {
            TcpSession existing = this.tcpSessionTable.Get(remotePoint);
            if (existing != null)
            {
                if (existing.GetFlags() == flags)
                {
                    return;
                }

                existing.Close(CloseReason.Replaced, false);
                this.RemoveSession(existing, CloseReason.Replaced);
            }

            TcpSession tcpSession = new TcpSession(this.udpLink, flags, remotePoint, key, this.sessionTimeoutSeconds);
            // Records at creation time whether a datagram session already exists;
            // CreateDatagramSession sets the flag later if one arrives afterwards.
            tcpSession.SetDatagramAvailable(this.datagramSessionTable.Get(remotePoint) != null);
            tcpSession.SetDataHandler(new CbGeneric<SessionBase, byte[]>(OnSessionData));
            tcpSession.SetClosedHandler(new CbGeneric<SessionBase, CloseReason>(OnSessionClosed));
            // The session is stored and announced before the accept is sent and before the
            // registry entry is made.
            this.tcpSessionTable.Add(remotePoint, tcpSession);
            this.eventTrigger.Action<SessionBase>(ResourceDecoder.ReadEmbeddedString(27982), this.xxUdpSessionOpened, tcpSession);

            Datagram accept = Datagram.CreateAccept(this.localMachineName);
            byte[] buffer = accept.ToBytes();
            this.udpLink.Send(buffer, remotePoint);
            // Registers the key with the public address from the request and this host's machine
            // name.
            this.sessionRegistry.Enter(key, publicAddress, this.localMachineName);
        }
        #endregion

        #region private void OnSessionData(SessionBase session, byte[] buffer)
        /// <summary>
        /// Passes data from a TCP session on to DataReceived subscribers, keyed by the session's
        /// remote point; with no subscriber the data is dropped.
        /// </summary>
        private void OnSessionData(SessionBase session, byte[] buffer)
        {
            if (xxDataReceived != null)
            {
                 xxDataReceived(session.GetRemotePoint(), buffer);
            }
        }
        #endregion

        /// <summary>
        /// Forwards to Send unchanged.
        /// </summary>
        public void SendPayload(byte[] buffer, IPEndPoint remotePoint)
        {
            this.Send(buffer, remotePoint);
        }

        /// <summary>
        /// Sends only over an existing datagram session. An oversized buffer throws, while an
        /// endpoint with no datagram session is skipped silently, so a TCP session alone never
        /// carries data sent through here.
        /// </summary>
        public void Send(byte[] buffer, IPEndPoint remotePoint)
        {
            if (buffer.Length > this.maxPacketSize)
            {
                throw new Exception(ResourceDecoder.ReadEmbeddedString(28018));
            }

            DatagramSession datagramSession = this.datagramSessionTable.Get(remotePoint);
            if (datagramSession == null)
            {
                return;
            }
            datagramSession.SendData(buffer);
        }

        #region private void RemoveSession(SessionBase session, CloseReason reason)
        /// <summary>
        /// Picks the table from IsDatagramSession, removes the entry for the session's remote point
        /// and then raises UdpSessionClosed with the given reason.
        /// </summary>
        private void RemoveSession(SessionBase session, CloseReason reason)
        {
            if (session.IsDatagramSession())
            {
                this.datagramSessionTable.Remove(session.GetRemotePoint());
            }
            else
            {
                this.tcpSessionTable.Remove(session.GetRemotePoint());
            }

            this.eventTrigger.Action<SessionBase, CloseReason>(ResourceDecoder.ReadEmbeddedString(28062), this.xxUdpSessionClosed, session, reason);
        }
        #endregion

        #region public void CloseConnection(IPEndPoint remotePoint)
        /// <summary>
        /// Closes both kinds of session for the endpoint with LocalClose; an endpoint with neither
        /// session leaves the tables unchanged.
        /// </summary>
        public void CloseConnection(IPEndPoint remotePoint)
        {
            DatagramSession datagramSession = this.datagramSessionTable.Get(remotePoint);
            if (datagramSession != null)
            {
                datagramSession.Close(CloseReason.LocalClose, false);
                this.RemoveSession(datagramSession, CloseReason.LocalClose);
            }

            TcpSession tcpSession = this.tcpSessionTable.Get(remotePoint);
            if (tcpSession != null)
            {
                tcpSession.Close(CloseReason.LocalClose, false);
                this.RemoveSession(tcpSession, CloseReason.LocalClose);
            }
        }
        #endregion

        #region public void CloseAllSessions()
        /// <summary>
        /// Closes and removes every datagram session, then every TCP session, each with LocalClose
        /// and its own closed event, and then clears both tables.
        /// </summary>
        public void CloseAllSessions()
        {
            foreach (DatagramSession datagramSession in this.datagramSessionTable.GetAllReadonly())
            {
                datagramSession.Close(CloseReason.LocalClose, false);
                this.RemoveSession(datagramSession, CloseReason.LocalClose);
            }

            foreach (TcpSession tcpSession in this.tcpSessionTable.GetAllReadonly())
            {
                tcpSession.Close(CloseReason.LocalClose, false);
                this.RemoveSession(tcpSession, CloseReason.LocalClose);
            }
            this.tcpSessionTable.Clear();
            this.datagramSessionTable.Clear();
        }
        #endregion

        #region Session会话维持相关...
        #region public bool HasActiveSession(IPEndPoint remotePoint)
        /// <summary>
        /// Only the datagram session counts. An endpoint that has just a TCP session returns false,
        /// and the result is the session's IsConnected(1).
        /// </summary>
        public bool HasActiveSession(IPEndPoint remotePoint)
        {
            bool isConnected = false;
            DatagramSession datagramSession = this.datagramSessionTable.Get(remotePoint);
            
            if (datagramSession != null)
            {
                isConnected = datagramSession.IsConnected(1);
            }

            return isConnected;
        }
        #endregion
        #endregion

        #region List<SessionInfo> GetAllUdpClientSessions()
        /// <summary>
        /// Builds a new list from the datagram table, so later changes to the table do not alter
        /// the returned list.
        /// </summary>
        public List<SessionInfo> GetAllUdpClientSessions()
        {
            List<SessionInfo> items = new List<SessionInfo>();
            foreach (DatagramSession datagramSession in this.datagramSessionTable.GetAll())
            {
                items.Add(datagramSession.GetSessionInfo());
            }

            return items;
        }
        #endregion

        #region public List<PacketHeader> GetSessionInfos()
        /// <summary>
        /// Collects the info of each TCP session into a new list.
        /// </summary>
        public List<PacketHeader> GetSessionInfos()
        {
            List<PacketHeader> items = new List<PacketHeader>();
            foreach (TcpSession tcpSession in this.tcpSessionTable.GetAll())
            {
                items.Add(tcpSession.GetInfo());
            }

            return items;
        }
        #endregion

        #region public SessionInfo GetUdpClientSessionInfo(IPEndPoint remotePoint)
        /// <summary>
        /// Returns null when the endpoint has no datagram session.
        /// </summary>
        public SessionInfo GetUdpClientSessionInfo(IPEndPoint remotePoint)
        {
            DatagramSession datagramSession = this.datagramSessionTable.Get(remotePoint);
            if (datagramSession != null)
            {
                return datagramSession.GetSessionInfo();
            }

            return null;
        }
        #endregion

        #region public void Dispose()
        /// <summary>
        /// The flag is set first so both polling loops stop after their current pass. Each session
        /// gets a close datagram and leaves the registry under its key. The link is disposed last
        /// because SendClose sends through it. Sessions are not removed from the tables and no
        /// closed events are raised.
        /// </summary>
        public void Dispose()
        {
            this.disposed = true;

            foreach (TcpSession tcpSession in this.tcpSessionTable.GetAll())
            {
                this.SendClose(tcpSession.GetRemotePoint());
                this.sessionRegistry.Exit(tcpSession.GetSessionKey());
            }

            foreach (DatagramSession datagramSession in this.datagramSessionTable.GetAll())
            {
                this.SendClose(datagramSession.GetRemotePoint());
                this.sessionRegistry.Exit(datagramSession.GetSessionKey());
            }

            this.udpLink.Dispose();
        }
        #endregion

        /// <summary>
        /// Builds a close datagram and sends it directly over the link; the peer handles it as
        /// frame kind 5.
        /// </summary>
        private void SendClose(IPEndPoint remotePoint)
        {
            Datagram datagram = Datagram.CreateClose();
            byte[] buffer = datagram.ToBytes();
            this.udpLink.Send(buffer, remotePoint);
        }
    }
}
