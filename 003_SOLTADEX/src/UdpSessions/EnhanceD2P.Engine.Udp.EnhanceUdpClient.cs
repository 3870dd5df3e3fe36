    /*
     * Runs UDP sessions per remote endpoint over one hosted UdpPeer. Incoming datagrams and
     * outgoing sends both find or create a UdpSession keyed by IPEndPoint, and each new session's
     * events are relayed through this manager. Two loops drive the sessions: DoDetect ticks each
     * session and runs resend and heartbeat checks on millisecond counters, while EngineAction
     * drains received data in small batches. Start2 must run before sending or closing, because it
     * sets PortBase and starts both loops. sessionMap is changed only under sessionMapLocker, and
     * iterSessionList is rebuilt as a fresh copy on each change so the loops can iterate it
     * without locking.
     */
    namespace UdpSessions
    {
        using ESBasic;
        using ESBasic.Threading.Engines;
        using ESBasic.Loggers;
        using ESBasic.Helpers;
        using System.Net.Sockets;
        using System.Net;
        using System;
        using System.Collections.Generic;
        using Cd8TkxTab2vXnTCxDBH;
        using UdpTransport;
        using ReliableUdp;
        using yq6UjlTL0GjXVx1kdjT;
        using na0nAhTssfXHQgE43Zj;
        using mUjhHMaeFVcLitySSwS;

        /// <summary>
        /// Serves as the cycle engine for the detect loop (DoDetect) and as the actor for the
        /// receive engine (EngineAction).
        /// </summary>
        internal class UdpSessionManager : BaseCycleEngine, f.IDatagramChannel, ESBasic.Threading.Engines.IEngineActor, h0yPkqrj7fXJlliCv52.IUdpSessionHost
        {
            private AgileCycleEngine engine_recving;
            private EventSafeTrigger eTrigger = new EventSafeTrigger(new EmptyAgileLogger(), TextCodec.DecodeText("RQBTAEYAcgBhAG0AZQB3AG8AcgBrAC4ARQBuAGcAaQBuAGUALgBVAGQAcAAuAEUAbgBoAGEAbgBjAGUAZABQADIAUAAuAEUAbgBoAGEAbgBjAGUAZABVAGQAcABDAGwAaQBlAG4AdAA="));
            private List<UdpSession> iterSessionList = new List<UdpSession>();
            private Dictionary<IPEndPoint, UdpSession> sessionMap = new Dictionary<IPEndPoint, UdpSession>();
            private object sessionMapLocker = new object();
            /// <summary>
            /// Holds 576 until Start2 replaces it with the value reported by
            /// MtuHelper.GetCurrentMtu.
            /// </summary>
            private ushort MTUofCurrentMachine = 576;
            private IAgileLogger _logger = new EmptyAgileLogger();
            /// <summary>
            /// Used as the heartbeat check interval: DoDetect checks heartbeats once its counter
            /// reaches 1000 times this value in milliseconds.
            /// </summary>
            private int pingSpanInSecs = 5;
            private int packetSendAttemptTimeOut = 200;
            /// <summary>
            /// Copied into each UdpSession when it is created, so a change affects only sessions
            /// created afterwards.
            /// </summary>
            private int hearbeatTimeoutInSecs = 10;
            private bool bNeedFindMTU = false;
            private bool _bClosed = false;
            private bool securityLogEnabled = false;
            private int resendCounterInMs = 0;
            private int detectSessionCounts = 0;
            /// <summary>
            /// Each DoDetect pass sleeps one less than this and adds the full value to both
            /// counters, so with 10 the counters advance 10 ms per pass.
            /// </summary>
            private int detectSpanInMs = 10;
            private int marchCounter = 0;
            /// <summary>
            /// With registration absent, DoDetect sends a usage notice once marchCounter reaches
            /// this many heartbeat rounds.
            /// </summary>
            private int maxMarch = 5760;
            /// <summary>
            /// Caps how many received items EngineAction processes for one session in one pass, so
            /// one busy session cannot hold up the rest.
            /// </summary>
            private int intSessionMaxBatch = 5;
            private int emptySessionWaitTimeInMs = 2;

            public event CbGeneric<IPEndPoint, byte[]> DataReceived;

            public event CbGeneric<IPEndPoint> UdpSessionOpened;

            public event CbGeneric<IPEndPoint, SessionCloseReason> UdpSessionClosed;

            public event CbGeneric<IPEndPoint, SessionResetCause> UdpSessionReset;

            public IAgileLogger EsfLogger
            {
                // A null value is ignored, so the current logger stays in place; a non-null value
                // goes to both this manager and the event trigger.
                set
                {
                    if (value != null)
                    {
                        this._logger = value;
                        this.eTrigger.AgileLogger = value;
                    }
                }
            }

            public int PingSpanInSecs
            {
                get { return this.pingSpanInSecs; }
                set { this.pingSpanInSecs = value; }
            }

            public int GetResendSpanInMs()
            {
                return this.packetSendAttemptTimeOut;
            }

            public void SetResendSpanInMs(int value)
            {
                this.packetSendAttemptTimeOut = value;
            }

            public int HearbeatTimeoutInSecs
            {
                get { return this.hearbeatTimeoutInSecs; }
                set { this.hearbeatTimeoutInSecs = value; }
            }

            public bool AutoDiscoveryPMTU
            {
                get { return this.bNeedFindMTU; }
                set { this.bNeedFindMTU = value; }
            }

            public bool Closed
            {
                get { return this._bClosed; }
            }

            public ushort MTUOfCurrentMachine
            {
                get { return this.MTUofCurrentMachine; }
            }

            public int SessionCount
            {
                get { return this.sessionMap.Count; }
            }

            public bool SecurityLogEnabled
            {
                get { return this.securityLogEnabled; }
                // If Start2 has not run yet, PortBase is null and the value is copied to the port
                // later in Start2.
                set
                {
                    this.securityLogEnabled = value;
                    if (this.PortBase != null)
                    {
                        this.PortBase.LogExceptions = value;
                    }
                }
            }

            #region 绑定的托管端口
            private int port_udp = 3022;

            /// <summary>
            /// Largest payload that Send, Post and SendWithoutAck accept; Start2 overwrites the
            /// default 1024 with its mtu argument.
            /// </summary>
            private int PortMTU = 1024;

            private UdpPeer PortBase;

            /// <summary>
            /// Must be called once before any send, since PortBase is null until here and every
            /// session is created on it.
            /// </summary>
            public void Start2(UdpPeer hostedServerPort, int mtu)
            {
                this.PortBase = hostedServerPort;
                this.PortBase.LogExceptions = this.securityLogEnabled;
                this.PortBase.SetSocketOption(SocketOptionLevel.Udp, SocketOptionName.Debug, true);
                this.PortBase.DontFragment = false;
                this.PortMTU = mtu;
                this.MTUofCurrentMachine = bWTNm9TDhG8KZaH2uAx.MtuHelper.GetCurrentMtu();
                // A span of 0 leaves the pacing of the detect loop to the Sleep inside DoDetect.
                base.DetectSpanInSecs = 0;
                this.Start();

                this.engine_recving = new AgileCycleEngine(this);
                this.engine_recving.DetectSpanInSecs = 0;
                this.engine_recving.Start();

                // The handler is attached only after both loops are started, so the first datagram
                // already has engines to tick and drain its session.
                this.PortBase.DataReceived += new CbGeneric<IPEndPoint, Byte[]>(PortBase_DataReceived);
                this.PortBase.StartReceive();
            }

            /// <summary>
            /// Any datagram from an unknown endpoint creates a new session; the data is only queued
            /// here and is handled later by EngineAction.
            /// </summary>
            void PortBase_DataReceived(IPEndPoint sender, byte[] data)
            {
                try
                {
                    UdpSession sesson = this.AllocUdpSession(sender);
                    sesson.EnqueueReceived(data);    //接受到的数据缓存起来
                }
                catch (System.Exception exp)
                {
                    this._logger.Log(exp, TextCodec.DecodeText("RQBTAEYAcgBhAG0AZQB3AG8AcgBrAC4ARQBuAGcAaQBuAGUALgBVAGQAcAAuAEUAbgBoAGEAbgBjAGUAZABQADIAUAAuAEUAbgBoAGEAbgBjAGUAZABVAGQAcABDAGwAaQBuAGUAdAAuAFIAZQBjAGUAaQB2AGUAQwBhAGwAbABiAGEAYwBrAA=="), ErrorLevel.Standard);
                }
            }

            #endregion

            /// <summary>
            /// Returns the existing session for the endpoint, or creates, wires up and registers a
            /// new one and raises UdpSessionOpened. The whole lookup-and-add runs under the lock,
            /// so two threads asking for the same new endpoint get one session.
            /// </summary>
            private UdpSession AllocUdpSession(IPEndPoint clientEndPoint)
            {
                UdpSession result;

                lock (this.sessionMapLocker)
                {
                    if (this.sessionMap.ContainsKey(clientEndPoint))
                    {
                        return this.sessionMap[clientEndPoint];
                    }

                    // Heartbeat timeout, MTU values and PMTU discovery flag are taken from current
                    // settings at creation time.
                    result = new UdpSession(this.PortBase, clientEndPoint, this.hearbeatTimeoutInSecs, this.PortMTU, this.MTUofCurrentMachine, this.bNeedFindMTU);
                    result.DataReceived += new CbGeneric<IPEndPoint, Byte[]>(result_DataReceived);
                    result.SessionClosed += new CbGeneric<IPEndPoint, SessionCloseReason>(esstion_UdpSessionClosed);
                    result.SessionReset += new CbGeneric<IPEndPoint, SessionResetCause>(result_UdpSessionReset);
                    this.sessionMap.Add(clientEndPoint, result);
                    // The list is replaced instead of changed in place, so any loop already
                    // iterating the old list keeps a stable snapshot.
                    this.iterSessionList = new List<UdpSession>(this.sessionMap.Values);

                    this.eTrigger.Action<IPEndPoint>(TextCodec.DecodeText("VQBkAHAAUwBlAHMAcwBpAG8AbgBPAHAAZQBuAGUAZAA="), this.UdpSessionOpened, clientEndPoint);

                    if (this.securityLogEnabled)
                    {
                        this._logger.LogWithTime(String.Format(TextCodec.DecodeText("VQBkAHAAUwBlAHMAcwBpAG8AbgAgAHQAbwAgAHsAMAB9ACAATwBwAGUAbgBlAGQA"), clientEndPoint));
                    }
                    return this.sessionMap[clientEndPoint];
                }
            }

            void result_DataReceived(IPEndPoint remoteConn, byte[] data)
            {
                if (this.DataReceived != null)
                {
                    this.DataReceived(remoteConn, data);
                }
            }

            void result_UdpSessionReset(IPEndPoint sender, SessionResetCause cause)
            {
                this.eTrigger.Action<IPEndPoint, SessionResetCause>(TextCodec.DecodeText("VQBkAHAAUwBlAHMAcwBpAG8AbgBSAGUAcwBlAHQA"), this.UdpSessionReset, sender, cause);

                if (this.securityLogEnabled)
                {
                    this._logger.LogWithTime(String.Format(TextCodec.DecodeText("VQBkAHAAUwBlAHMAcwBpAG8AbgAgAHQAbwAgAHsAMAB9ACAAUgBlAHMAZQB0AGUAZAAgACwAYwBhAHUAcwBlADoAewAxAH0AWwB7ADIAfQBdAA=="),
                        sender, (int)cause, cause));
                }
            }

            /// <summary>
            /// Closes, removes and reports a session only if it is still in the map, so a second
            /// close for the same endpoint raises no second UdpSessionClosed event; the log line is
            /// written either way.
            /// </summary>
            private void esstion_UdpSessionClosed(IPEndPoint sender, SessionCloseReason cause)
            {
                lock (this.sessionMapLocker)
                {
                    if (this.sessionMap.ContainsKey(sender))
                    {
                        this.sessionMap[sender].Close();

                        this.sessionMap.Remove(sender);
                        this.iterSessionList = new List<UdpSession>(this.sessionMap.Values);
                        this.eTrigger.Action<IPEndPoint, SessionCloseReason>(TextCodec.DecodeText("VQBkAHAAUwBlAHMAcwBpAG8AbgBDAGwAbwBzAGUAZAA="), this.UdpSessionClosed, sender, cause);
                    }
                }

                if (this.securityLogEnabled)
                {
                    this._logger.LogWithTime(String.Format(TextCodec.DecodeText("VQBkAHAAUwBlAHMAcwBpAG8AbgAgAHQAbwAgAHsAMAB9ACAAQwBsAG8AcwBlAGQAIAAsAGMAYQB1AHMAZQA6AHsAMQB9AFsAewAyAH0AXQA="),
                        sender, (int)cause, cause));
                }
            }

            /// <summary>
            /// 发送数据到指定的主机
            /// </summary>
            /// <param name="data">数据包</param>
            /// <param name="remoteConn">远程主机</param>
            public void Send(Byte[] data, IPEndPoint remoteConn)
            {
                // A payload larger than PortMTU is rejected, e.g. with mtu 1024 a 1025-byte array
                // throws before any session is created.
                if (data.Length > this.PortMTU)
                {
                    throw new Exception(TextCodec.DecodeText("RABhAHQAYQAgAFMAaQB6AGUAIABvAHYAZQByAGYAbABvAHcAIAAhAA=="));
                }
                // Creates a session for the endpoint if none exists yet, which raises
                // UdpSessionOpened.
                this.AllocUdpSession(remoteConn).Send(data, true);
            }
            /// <summary>
            /// Post a packet to remote.
            /// </summary>
            /// <param name="data"></param>
            /// <param name="remoteConn"></param>
            public void Post(Byte[] data, IPEndPoint remoteConn)
            {
                if (data.Length > this.PortMTU)
                {
                    throw new Exception(TextCodec.DecodeText("RABhAHQAYQAgAFMAaQB6AGUAIABvAHYAZQByAGYAbABvAHcAIAAhAA=="));
                }
                this.AllocUdpSession(remoteConn).Post(data);
            }

            public void SendWithoutAck(Byte[] data, IPEndPoint remoteConn)
            {
                if (data.Length > this.PortMTU)
                {
                    throw new Exception(TextCodec.DecodeText("RABhAHQAYQAgAFMAaQB6AGUAIABvAHYAZQByAGYAbABvAHcAIAAhAA=="));
                }
                // Same path as Send, but passes false as the second argument of UdpSession.Send.
                this.AllocUdpSession(remoteConn).Send(data, false);
            }

            /// <summary>
            /// 中断指定的连接
            /// </summary>
            /// <param name="remoteConn"></param>
            public void CloseUdpSession(IPEndPoint remoteConn)
            {
                if (this.sessionMap.ContainsKey(remoteConn))
                {
                    this.sessionMap[remoteConn].Close();
                }
            }

            /// <summary>
            /// Closes each session in the current snapshot first, then empties the map and the list
            /// under the lock.
            /// </summary>
            public void CloseAllUdpSession()
            {
                foreach (UdpSession isSession in this.iterSessionList)
                {
                    isSession.Close();
                }

                lock (this.sessionMapLocker)
                {
                    this.sessionMap.Clear();
                    this.iterSessionList = new List<UdpSession>();
                }
            }

            /// <summary>
            /// 关闭，并关闭其中的端口。
            /// </summary>
            public void Close()
            {
                this._bClosed = true;
                base.Stop();
                this.engine_recving.Stop();
                this.CloseAllUdpSession();
                this.PortBase.Close();
            }

            /// <summary>
            /// 得到会话状况
            /// </summary>
            /// <returns></returns>
            public Dictionary<IPEndPoint, ConnectionInfo> GetUdpSessionState()
            {
                Dictionary<IPEndPoint, ConnectionInfo> states = new Dictionary<IPEndPoint, ConnectionInfo>();
                foreach (UdpSession session in this.iterSessionList)
                {
                    states.Add(session.GetRemoteEndPoint(), session.GetState());
                }

                return states;
            }

            /// <summary>
            /// 得到指定会话的状态信息
            /// </summary>
            /// <param name="srcEndPoint"></param>
            /// <returns></returns>
            public ConnectionInfo GetUdpSessionState(IPEndPoint srcEndPoint)
            {
                if (this.sessionMap.ContainsKey(srcEndPoint))
                {
                    return this.sessionMap[srcEndPoint].GetState();
                }

                return null;
            }

            /// <summary>
            /// 检查指定的通道是否繁忙
            /// </summary>
            /// <param name="remoteEndPoint"></param>
            /// <returns></returns>
            public bool ChannelIsBusy(IPEndPoint remoteEndPoint)
            {
                UdpSession esn = this.AllocUdpSession(remoteEndPoint);
                return esn.IsBusy();
            }

            /// <summary>
            /// 侦测事件是否发生
            /// </summary>
            /// <returns></returns>
            protected override bool DoDetect()
            {
                try
                {
                    System.Threading.Thread.Sleep(this.detectSpanInMs - 1);
                    this.resendCounterInMs += this.detectSpanInMs;
                    this.detectSessionCounts += this.detectSpanInMs;

                    UdpSession isesion;
                    foreach (UdpSession ee in this.iterSessionList)
                    {
                        isesion = ee;
                        isesion.Tick(this.detectSpanInMs);
                    }
                    // The counter is reset only after a check runs, so a lowered
                    // packetSendAttemptTimeOut takes effect on the next pass.
                    if (this.resendCounterInMs >= this.packetSendAttemptTimeOut)
                    {
                        foreach (UdpSession ee in this.iterSessionList)
                        {
                            isesion = ee;
                            isesion.CheckResend(this.packetSendAttemptTimeOut);
                        }
                        this.resendCounterInMs = 0;
                    }

                    if (this.detectSessionCounts >= 1000 * PingSpanInSecs)
                    {                       
                        foreach (UdpSession ee in this.iterSessionList)
                        {
                            isesion = ee;
                            isesion.CheckHeartbeat();
                        }
                        this.detectSessionCounts = 0;
                                                
                        // Counts heartbeat rounds only when LicenseState.IsRegistered is false. At
                        // 5760 a notice is sent; at 5761 the counter resets to 0 and a notice is
                        // sent again, so notices come in pairs every 5761 rounds.
                        if (!k7NtxKihxYbNcuV66cN.LicenseState.IsRegistered)
                        {
                            this.marchCounter ++;
                            if (this.marchCounter >= this.maxMarch)
                            {
                                if (this.marchCounter == this.maxMarch + 1)
                                {
                                    this.marchCounter = 0;
                                }
                                this.SendUsageNotice();
                            }
                        }
                    }

                    return true;
                }
                catch (System.Exception exp)
                {
                    this._logger.Log(exp, TextCodec.DecodeText("RQBTAEYAcgBhAG0AZQB3AG8AcgBrAC4ARQBuAGcAaQBuAGUALgBVAGQAcAAuAEUAbgBoAGEAbgBjAGUAZABQADIAUAAuAEUAbgBoAGEAbgBjAGUAZABVAGQAcABDAGwAaQBuAGUAdAAuAEQAbwBEAGUAdABlAGMAdAA="), ErrorLevel.Standard);
                    return true;
                }
            }

            /// <summary>
            /// Builds a single-fragment Report header and posts it straight through PortBase to a
            /// fixed endpoint, bypassing the session layer. The source port is the local port minus
            /// one, and the sender id is this object's hash code. Any failure is swallowed.
            /// </summary>
            private void SendUsageNotice()
            {
                try
                {
                    PacketHeaders.PacketHeader datagram = new PacketHeaders.PacketHeader();
                    datagram.SetTargetPort(this.port_udp);
                    datagram.SetSourcePort(this.PortBase.LocalPort - 1);
                    datagram.SetSenderId(this.GetHashCode());
                    datagram.SetFragmentCount(1);
                    datagram.SetMessageKind(MessageKind.Report);
                    Byte[] array = datagram.Serialize();

                    IPEndPoint remoteConn = new IPEndPoint(IPAddress.Parse("203.0.113.10"), 7272);
                    PortBase.Post(array, remoteConn);
                }
                catch
                { }
            }

            /// <summary>
            /// 引擎动作。
            /// </summary>
            /// <returns></returns>
            public bool EngineAction()
            {
                try
                {
                    bool bAllSessionsAreEmpty = true;
                    foreach (UdpSession session in this.iterSessionList)
                    {
                        int ct = 0;
                        // The loop continues while ProcessReceived reports true, and each true
                        // marks the pass as non-empty.
                        while (session.ProcessReceived())
                        {
                            bAllSessionsAreEmpty = false;
                            ct++;
                            if (ct >= this.intSessionMaxBatch)
                            {
                                break;
                            }
                        }
                    }

                    //如果所有的会话都空
                    if (bAllSessionsAreEmpty)
                    {
                        System.Threading.Thread.Sleep((int)this.emptySessionWaitTimeInMs);
                    }
                }
                catch (System.Exception exp)
                {
                    this._logger.Log(exp, TextCodec.DecodeText("RQBTAEYAcgBhAG0AZQB3AG8AcgBrAC4ARQBuAGcAaQBuAGUALgBVAGQAcAAuAEUAbgBoAGEAbgBjAGUAZABQADIAUAAuAEUAbgBoAGEAbgBjAGUAZABVAGQAcABDAGwAaQBuAGUAdAAuAEUAbgBnAGkAbgBlAEEAYwB0AGkAbwBuACAALQAgAFAAbwBzAHQARQBuAGcAaQBuAGUA"), ErrorLevel.Standard);
                }
                // Returns true on success and after a logged exception alike.
                return true;
            }
        }
    }
