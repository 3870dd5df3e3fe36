/*
 * Manages one connection from this component to another user's multimedia device of a single type,
 * through a ConferenceClient taken from a MultimediaManager. BeginConnect runs synchronous checks
 * and reports failures through ConnectEnded, then hands the real connect to ConnectMain on a
 * worker task; every teardown funnels into DisconnectWithOptionalPack. A lock object serializes
 * ConnectMain, teardown and Dispose, while the volatile state field is read without it by
 * Connected and the polling loops. With AutoReconnect on, losing the link because either side went
 * offline starts Reconnect, which waits until both sides are online and reruns ConnectMain.
 * Subclasses hook in through BeforeConnect, OnConnectSucceed, OnDisconnect and by overriding
 * MultimediaDeviceType.
 */
using ESBasic;
using ESBasic.Helpers;
using ESBasic.Loggers;
using SOLTADEX.Contracts;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using MultimediaConference;
using AccessControl;
using Multimedia.Client;
using App.Localization;
using SOLTADEX;

namespace SOLTADEX.Passive
{
    /// <summary>
    /// 呼叫器和连接器的父类。包含了设备连接管理的核心逻辑。
    /// </summary>
    public class BaseConnectorComponent : System.ComponentModel.Component, IMultimediaConnector
    {
        #region 字段

        /// <summary>
        /// Serializes ConnectMain, DisconnectWithOptionalPack and Dispose; Monitor locks are
        /// reentrant, so Dispose and ConnectMain can call Disconnect while already holding it.
        /// </summary>
        private object m_syncOpLocker = new object();
        /// <summary>
        /// Volatile because it is written on worker tasks and read without the lock by Connected,
        /// LogForISGP and BeginConnect.
        /// </summary>
        internal volatile ConnectionState state;
        internal MultimediaManager multimediaManager;
        internal ConferenceClient peerLink;
        protected IAgileLogger soltadexLogger;
        private bool m_securityLogEnabled;
        private bool m_isDisposed;
        /// <summary>
        /// Set by BeginConnect before the attempt starts and kept after a disconnect, so Reconnect
        /// and the offline callbacks still know which user to match.
        /// </summary>
        internal string ownerId;
        private bool m_autoReconnect;
        /// <summary>
        /// Only has an effect when DisconnectWithOptionalPack runs between BeginConnect and
        /// ConnectMain taking the lock; once ConnectMain holds the lock, a disconnect waits for it
        /// instead.
        /// </summary>
        private volatile bool m_connectCanceled;
        /// <summary>
        /// True only while Reconnect is running; ConnectMain reads it to raise
        /// AutoReconnectSucceed/AutoReconnectFailed instead of ConnectEnded.
        /// </summary>
        private bool m_autoReconnecting;
        private System.ComponentModel.IContainer components;

        #endregion

        #region 事件

        /// <summary>
        /// 当与目标设备的连接断开时，触发该事件。
        /// </summary>
        [Description("当与目标设备的连接断开时，触发该事件。")]
        [Category("SOLTADEX")]
        public event CbGeneric<string, ConnectorDisconnectedType> Disconnected;

        /// <summary>
        /// 当连接对方设备的尝试结束时，触发此事件。事件参数说明了连接的结果。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当连接对方设备的尝试结束时，触发此事件。事件参数说明了连接的结果。")]
        public event CbGeneric<string, ConnectResult> ConnectEnded;

        /// <summary>
        /// 在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。")]
        public event CbGeneric<string> AutoReconnectStart;

        /// <summary>
        /// 在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。
        /// </summary>
        [Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。")]
        [Category("SOLTADEX")]
        public event CbGeneric<string> AutoReconnectSucceed;

        /// <summary>
        /// 在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。")]
        public event CbGeneric<string, ConnectResult> AutoReconnectFailed;

        /// <summary>
        /// 订阅用于记录日志的事件。
        /// </summary>
        private void SubscribeLogEvent()
        {
            // Each handler below writes a log line only when m_securityLogEnabled is true, and
            // that flag is copied from the manager in BeginConnect, so nothing is logged before
            // the first BeginConnect.
            this.AutoReconnectStart += BaseConnectorComponent_BeginReconnect;
            this.ConnectEnded += new CbGeneric<string, ConnectResult>(BaseConnectorComponent_ConnectDestPCEnded);
            this.AutoReconnectFailed += new CbGeneric<string, ConnectResult>(BaseConnectorComponent_ReconnectFail);
            this.AutoReconnectSucceed += new CbGeneric<string>(BaseConnectorComponent_ReconnectSuccess);
            this.Disconnected += new CbGeneric<string, ConnectorDisconnectedType>(BaseConnectorComponent_Disconnected);

        }

        /// <summary>
        /// The format arguments are owner ID, device type and the failing result, in that order.
        /// </summary>
        private void BaseConnectorComponent_ReconnectFail(string destUserID, ConnectResult result)
        {
            if (this.m_securityLogEnabled)
            {
                string msg = string.Format(ResourceStringLoader.LoadResourceString(13240), this.OwnerID, this.MultimediaDeviceType, result);
                soltadexLogger.LogWithTime(msg);
            }
        }

        private void BaseConnectorComponent_ReconnectSuccess(string destUserID)
        {
            if (this.m_securityLogEnabled)
            {
                string msg = string.Format(ResourceStringLoader.LoadResourceString(13434), this.OwnerID, this.MultimediaDeviceType);
                soltadexLogger.LogWithTime(msg);
            }
        }

        private void BaseConnectorComponent_BeginReconnect(string destUserID)
        {
            if (this.m_securityLogEnabled)
            {
                string msg = string.Format(ResourceStringLoader.LoadResourceString(13594), this.OwnerID, this.MultimediaDeviceType);
                soltadexLogger.LogWithTime(msg);
            }
        }

        /// <summary>
        /// Here the third format argument is the disconnect type rather than a connect result.
        /// </summary>
        private void BaseConnectorComponent_Disconnected(string destUserID, ConnectorDisconnectedType type)
        {
            if (this.m_securityLogEnabled)
            {
                string msg = string.Format(ResourceStringLoader.LoadResourceString(13750), this.OwnerID, this.MultimediaDeviceType, type);
                soltadexLogger.LogWithTime(msg);
            }
        }

        private void BaseConnectorComponent_ConnectDestPCEnded(string destUserID, ConnectResult result)
        {
            if (this.m_securityLogEnabled)
            {
                string msg = string.Format(ResourceStringLoader.LoadResourceString(13942), this.OwnerID, this.MultimediaDeviceType, result);
                soltadexLogger.LogWithTime(msg);
            }
        }

        #endregion


        #region Dispose

        /// <summary>
        /// 资源释放
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Taking the lock makes Dispose wait for a connect in progress in ConnectMain, and the
            // flag check makes a second Dispose a no-op.
            lock (this.m_syncOpLocker)
            {
                if (this.m_isDisposed)
                {
                    return;
                }

                // Set before Disconnect so that a waiting ConnectMain or a running Reconnect loop
                // sees the component as disposed and stops.
                this.m_isDisposed = true;

                // Uses GuestActiveDisconnect, which never triggers auto reconnect; if the state is
                // Connecting it only marks the attempt as canceled.
                this.Disconnect();

                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
        }     

        [Description("连接器是否已经被释放？")]
        [Category("SOLTADEX")]
        public bool IsDisposed
        {
            get
            {
                return this.m_isDisposed;
            }
        }

        #endregion

        #region 属性

        [Description("设备主人的UserID。")]
        [Category("SOLTADEX")]
        public string OwnerID
        {
            get
            {
                return this.ownerId;
            }
        }

        [Description("与目标设备是否已连接？")]
        [Category("SOLTADEX")]
        public bool Connected
        {
            get
            {
                // Reads the volatile state without the lock, so the value can change right after
                // it is returned.
                return this.state == ConnectionState.Connected;
            }
        }

        /// <summary>
        /// Takes effect when a disconnect happens, and the Reconnect loop rechecks it on each pass,
        /// so clearing it stops a reconnect that is waiting.
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。")]
        public bool AutoReconnect
        {
            get
            {
                return this.m_autoReconnect;
            }
            set
            {
                m_autoReconnect = value;
            }
        }

        [Description("多媒体设备类型")]
        [Category("SOLTADEX")]
        public virtual MultimediaDeviceType MultimediaDeviceType
        {
            get
            {
                return MultimediaDeviceType.Camera;
            }
        }
        #endregion

        #region CoreProperty
        /// <summary>
        /// 设置该连接器相应的MultimediaManager对象。
        /// </summary>
        /// <param name="mgr"></param>
        public void SetMultimediaManager(IMultimediaManager mgr)
        {
            // The cast to the concrete MultimediaManager throws InvalidCastException for any other
            // IMultimediaManager implementation; call this before BeginConnect, otherwise the
            // singleton is used.
            this.multimediaManager = (MultimediaManager)mgr;
        }

        #endregion

        /// <summary>
        /// 开始连接目标用户的设备。
        /// </summary>
        /// <param name="destUserID"></param>
        public void BeginConnect(string destUserID)
        {
            if (this.multimediaManager == null)
            {
                this.multimediaManager = (MultimediaManager)MultimediaManagerFactory.GetSingleton();
            }

            // The client, logger and log flag are fetched before the disposed check, so the logger
            // used to raise ConnectEnded below is already set.
            this.peerLink = this.multimediaManager.GetClient(this.MultimediaDeviceType);

            soltadexLogger = this.multimediaManager.GetLogger();
            this.m_securityLogEnabled = this.multimediaManager.SecurityLogEnabled;

            if (this.m_isDisposed)
            {
                return;
            }

            if (this.m_securityLogEnabled)
            {
                soltadexLogger.LogWithTime(string.Format(ResourceStringLoader.LoadResourceString(14130), destUserID, this.MultimediaDeviceType));
            }

            // Session limit check, e.g. SessionLifetime 40 and 45 minutes since the manager's
            // start time gives 45 >= 40, so the attempt ends with TryMinutesLimit and no connect.
            if (AccessGate.IsActive && AccessGate.CheckSessionStatus() && !AccessGate.IsRestricted)
            {
                var last = DateTime.Now - this.multimediaManager.GetStartTime();
                if (last.TotalMinutes >= AccessGate.SessionLifetime)
                {
                    EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14276), this.ConnectEnded, destUserID, ConnectResult.TryMinutesLimit);
                    return;
                }
            }

            // Each early failure below raises ConnectEnded asynchronously and leaves state and
            // ownerId unchanged.
            if (this.peerLink == null)
            {
                EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14276), this.ConnectEnded, destUserID, ConnectResult.ChannelUnavailable);

                return;
            }

            if (!this.peerLink.GetAuthorization().Authorized(this.MultimediaDeviceType))
            {
                EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14276), this.ConnectEnded, destUserID, ConnectResult.DeviceUnauthorized);

                return;
            }

            if (!this.peerLink.Connected)
            {
                EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14276), this.ConnectEnded, destUserID, ConnectResult.ChannelUnavailable);

                return;
            }

            // A user already registered for this device type is refused, with one exception: a
            // camera connection to the local user's own ID may be repeated.
            if (this.peerLink.ContainsDeviceUser(this.MultimediaDeviceType, destUserID))
            {
                if (this.MultimediaDeviceType != MultimediaDeviceType.Camera || destUserID != this.peerLink.GetLocalUserId())
                {
                    EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14276), this.ConnectEnded, destUserID, ConnectResult.CantConnectRepeatly);

                    return;
                }
            }

            // Connecting again to the current owner is reported as Succeed without a new connect,
            // while connecting an already connected component to a different user throws.
            if (this.state == ConnectionState.Connected && this.ownerId == destUserID)
            {
                EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14276), this.ConnectEnded, destUserID, ConnectResult.Succeed);

                return;
            }
            else if (this.state == ConnectionState.Connected)
            {
                throw new Exception("连接器对象不能再次连接！");
            }

            // A connect already in progress gets no second ConnectEnded; the caller waits for the
            // first attempt's event.
            if (this.state == ConnectionState.Connecting)
            {
                return;
            }

            this.ownerId = destUserID;
            this.m_connectCanceled = false;
            // Setting Connecting before starting the task makes later BeginConnect calls return at
            // the check above until ConnectMain finishes.
            this.state = ConnectionState.Connecting;

            Task.Run(() => ConnectMain());
        }

        private void ConnectMain()
        {
            // The lock is held across the blocking peerLink.Connect, so Disconnect and Dispose
            // calls made meanwhile wait until the state is Connected or Unallocated.
            lock (this.m_syncOpLocker)
            {
                if (this.m_isDisposed)
                {
                    return;
                }

                // Set by DisconnectWithOptionalPack while the state was Connecting. Returning here
                // resets the state to Unallocated, and no ConnectEnded is raised for the canceled
                // attempt.
                if (this.m_connectCanceled)
                {
                    this.state = ConnectionState.Unallocated;
                    return;
                }

                // Guards against a second worker running after an earlier one already connected.
                if (this.state == ConnectionState.Connected)
                {
                    return;
                }

                try
                {
                    this.BeforeConnect();

                    // Blocking call; its Result decides whether handlers are attached and which
                    // state and event follow.
                    var responseContract = this.peerLink.Connect(this.ownerId, this.MultimediaDeviceType);
                    var succesfullyConnectedDest = responseContract.Result == ConnectResult.Succeed;
                    if (succesfullyConnectedDest)
                    {
                        // The offline, interrupted and remote-disconnect handlers are attached
                        // only on success; DisconnectWithOptionalPack detaches the same three.
                        this.peerLink.FriendOffline += new CbGeneric<ConferenceClient, string>(Agent_FriendOffline);
                        this.peerLink.ConnectionInterrupted += new CbGeneric<ConferenceClient>(Agent_ActiveChannelETInterrupted);
                        this.peerLink.DisconnectNotified += new CbGeneric<string, MultimediaDeviceType>(Agent_DisconnectNotified);
                        this.peerLink.AddDeviceUser(this.MultimediaDeviceType, this.ownerId);
                        try
                        {
                            // An exception from a subclass hook is logged and swallowed, so the
                            // connection still counts as succeeded.
                            this.OnConnectSucceed(responseContract);
                        }
                        catch (System.Exception ex)
                        {
                            this.soltadexLogger.Log(ex, "BaseConnectorComponent.OnConnectSucceed(responseContract)错误， 目标ID：" + this.ownerId + "目标多媒体类型：" + this.MultimediaDeviceType, ErrorLevel.Standard);
                        }
                    }

                    // Set before the events are raised, so handlers of ConnectEnded or
                    // AutoReconnectSucceed already see Connected as true.
                    this.state = succesfullyConnectedDest ? ConnectionState.Connected : ConnectionState.Unallocated;
                    // During auto reconnect a success raises AutoReconnectSucceed instead of
                    // ConnectEnded. A non-success result that comes back without an exception
                    // raises AutoReconnectFailed.
                    if (!this.m_autoReconnecting)
                    {
                        EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14276), this.ConnectEnded, this.OwnerID, responseContract.Result);
                    }
                    else if (succesfullyConnectedDest)
                    {
                        EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14550), this.AutoReconnectSucceed, this.OwnerID);
                    }
                    else
                    {
                        EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14788), this.AutoReconnectFailed, this.OwnerID, responseContract.Result);
                    }

                    // Starts the duration watcher only for a live connection while the access gate
                    // is active with a valid session.
                    if (this.Connected && AccessGate.IsActive && AccessGate.CheckSessionStatus())
                    {
                        Task.Run(() => LogForISGP());
                    }
                }
                catch (Exception ex)
                {
                    // Exception path: the destination is unregistered even if it was never added,
                    // before the error is classified.
                    this.peerLink.RemoveDeviceUser(this.MultimediaDeviceType, this.ownerId);

                    var error = ConnectResult.ExceptionOccured;
                    // A timeout maps to Timeout, a dropped own link to SelfOffline, and any other
                    // exception to ExceptionOccured, which is the only case logged here.
                    if (ex is System.TimeoutException)
                    {
                        error = ConnectResult.Timeout;
                    }
                    else if (!this.peerLink.Connected)
                    {
                        error = ConnectResult.SelfOffline;
                    }
                    else
                    {
                        this.soltadexLogger.Log(ex, "Connect failed; destUserID = " + this.ownerId + "; multimediaType = " + this.MultimediaDeviceType, ErrorLevel.Standard);
                    }

                    // While the state is still Connecting this call only sets m_connectCanceled;
                    // if the state had reached Connected it performs a full teardown.
                    this.Disconnect();
                    // Resets the Connecting state left by the call above, so the component can
                    // connect again; BeginConnect clears the cancel flag.
                    if (this.state == ConnectionState.Connecting)
                    {
                        this.state = ConnectionState.Unallocated;
                    }

                    if (!this.m_autoReconnecting)
                    {
                        EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14276), this.ConnectEnded, this.OwnerID, error);
                    }
                    else
                    {
                        EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14788), this.AutoReconnectFailed, this.OwnerID, error);
                    }
                }
            }
        }

        /// <summary>
        /// 连接期间监视连接时长，超过限定时长后断开连接。
        /// </summary>
        private void LogForISGP()
        {
            // Polls once a second; with RefreshInterval 30 the connection is closed with
            // TrialTimeout about 30 minutes after it was established, and the loop ends early if
            // Connected turns false.
            DateTime now = DateTime.Now;
            while (this.Connected)
            {
                if ((DateTime.Now - now).TotalMinutes >= AccessGate.RefreshInterval)
                {
                    this.DisconnectWithOptionalPack(ConnectorDisconnectedType.TrialTimeout);
                    return;
                }

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 自己与服务器的连接中断的回调
        /// </summary>
        /// <param name="agent"></param>
        private void Agent_ActiveChannelETInterrupted(ConferenceClient agent)
        {
            // The client event fires for any connector sharing this client, so only this
            // connector's own client triggers a teardown; GuestOffline makes the teardown eligible
            // for auto reconnect.
            if (agent == this.peerLink)
            {
                this.DisconnectWithOptionalPack(ConnectorDisconnectedType.GuestOffline);
            }
        }

        /// <summary>
        /// 对端下线的回调
        /// </summary>
        /// <param name="agent"></param>
        /// <param name="friendID"></param>
        private void Agent_FriendOffline(ConferenceClient agent, string friendID)
        {
            // Compares with ownerId, so an offline notice for any other user is ignored.
            if (this.ownerId == friendID)
            {
                this.DisconnectWithOptionalPack(ConnectorDisconnectedType.OwnerOffline);
            }
        }

        /// <summary>
        /// 处理对端主动断开时的情况
        /// </summary>
        /// <param name="destUserID"></param>
        /// <param name="multimediaType"></param>
        private void Agent_DisconnectNotified(string destUserID, MultimediaDeviceType multimediaType)
        {
            // The remote disconnect must match both the device type and the owner, since one
            // client can carry several connectors.
            if (multimediaType == this.MultimediaDeviceType)
            {
                if (this.ownerId == destUserID)
                {
                    this.DisconnectWithOptionalPack(ConnectorDisconnectedType.OwnerActiveDisconnect);
                }
            }
        }


        /// <summary>
        /// 请求断开
        /// </summary>
        public void Disconnect()
        {
            // GuestActiveDisconnect is not one of the types that start auto reconnect.
            this.DisconnectWithOptionalPack(ConnectorDisconnectedType.GuestActiveDisconnect);
        }

        /// <summary>
        /// (所有的断开调用归一）
        /// </summary>
        /// <param name="type"></param>
        private void DisconnectWithOptionalPack(ConnectorDisconnectedType type)
        {
            try
            {
                lock (this.m_syncOpLocker)
                {
                    // A disconnect during Connecting cannot tear anything down yet; ConnectMain
                    // sees the flag and drops the attempt without raising ConnectEnded.
                    if (this.state == ConnectionState.Connecting)
                    {
                        this.m_connectCanceled = true;
                        return;
                    }

                    // The early returns inside the lock leave the whole method, so auto reconnect
                    // starts only after a real teardown.
                    if (this.state != ConnectionState.Connected)
                    {
                        return;
                    }

                    // The state changes first, so a callback that re-enters here during teardown
                    // finds the component not connected and returns.
                    this.state = ConnectionState.Unallocated;

                    // Teardown reverses ConnectMain's registration; removing a delegate created
                    // from the same instance method on the same object detaches the handler
                    // attached there.
                    this.peerLink.RemoveDeviceUser(this.MultimediaDeviceType, this.ownerId);
                    this.peerLink.FriendOffline -= new CbGeneric<ConferenceClient, string>(this.Agent_FriendOffline);
                    this.peerLink.ConnectionInterrupted -= new CbGeneric<ConferenceClient>(this.Agent_ActiveChannelETInterrupted);
                    this.peerLink.DisconnectNotified -= new CbGeneric<string, MultimediaDeviceType>(this.Agent_DisconnectNotified);
                    this.peerLink.Disconnect(this.ownerId, this.MultimediaDeviceType);

                    this.OnDisconnect();

                    // The manager is told about the disconnect before the Disconnected event is
                    // raised asynchronously.
                    this.multimediaManager.OnConnectorDisconnected(this, type);

                    EventHelper.SpringEventSafelyAsyn(soltadexLogger, ResourceStringLoader.LoadResourceString(14876), this.Disconnected, this.ownerId, type);
                }

                // Started outside the lock so that Reconnect's ConnectMain can take it; only the
                // two offline types trigger it.
                if (this.m_autoReconnect && (type == ConnectorDisconnectedType.GuestOffline || type == ConnectorDisconnectedType.OwnerOffline))
                {
                    Task.Run(() => Reconnect());
                }

                return;
            }
            catch (System.Exception ex)
            {
                // Teardown errors are logged and not rethrown, so callers such as Dispose and the
                // client callbacks continue.
                soltadexLogger.Log(ex, "ConnectorBase.Disconnect错误， 目标ID：" + this.ownerId + "目标多媒体类型：" + this.MultimediaDeviceType, ErrorLevel.Standard);
            }

            return;
        }

        /// <summary>
        /// 在连接目标设备之前被调用。
        /// </summary>
        protected virtual void BeforeConnect()
        {
        }

        /// <summary>
        /// 在成功连接目标设备后被调用。
        /// </summary>
        /// <param name="responseContract"></param>
        protected virtual void OnConnectSucceed(ConnectResponseContract responseContract)
        {
        }

        /// <summary>
        /// 在连接断开后被调用。
        /// </summary>
        protected virtual void OnDisconnect()
        {
        }

        /// <summary>
        /// Base value is the constant 10; derived connectors may override it.
        /// </summary>
        public virtual int GetChannelQuality()
        {
            return 10;
        }

        /// <summary>
        /// 重连
        /// </summary>
        private void Reconnect()
        {
            try
            {
                // The one-second pause runs before AutoReconnectStart is raised; that event is
                // raised synchronously on this worker thread.
                Thread.Sleep(1000);
                if (this.AutoReconnectStart != null)
                {
                    this.AutoReconnectStart(this.OwnerID);
                }

                this.m_autoReconnecting = true;

                // Polling continues until both sides are back online, the connector is disposed,
                // or AutoReconnect is turned off. Turning it off mid-wait clears
                // m_autoReconnecting after the loop.
                while (!this.m_isDisposed && this.m_autoReconnect)
                {
                    // 自己尚未重新上线，继续等待
                    if (!this.peerLink.GetConnection().Connected)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }

                    // 对端尚未重新上线，继续等待
                    if (!this.peerLink.GetConnection().GetUserStatusProvider().IsUserOnline(this.OwnerID))
                    {
                        Thread.Sleep(2000);
                        continue;
                    }

                    // Set by hand because BeginConnect is bypassed; ConnectMain reuses the stored
                    // ownerId and raises reconnect events instead of ConnectEnded.
                    this.state = ConnectionState.Connecting;
                    this.ConnectMain();
                    // Cleared only after ConnectMain has raised its reconnect event, so that event
                    // is chosen correctly. Exceptions above are reset in the catch.
                    this.m_autoReconnecting = false;
                    break;
                }

                // Reached on every exit from the loop, including disposal or AutoReconnect being
                // cleared before any attempt.
                this.m_autoReconnecting = false;
            }
            catch (System.Exception ex)
            {
                // Cleared before raising the event so that a handler calling BeginConnect gets
                // ConnectEnded rather than reconnect events.
                this.m_autoReconnecting = false;
                soltadexLogger.Log(ex, "BaseConnectorComponent.Reconnect错误， 目标ID：" + this.ownerId + "目标多媒体类型：" + this.MultimediaDeviceType, ErrorLevel.Standard);

                if (this.AutoReconnectFailed != null)
                {
                    // Unlike the other events, this one is raised synchronously, so an exception
                    // from a handler escapes this task.
                    this.AutoReconnectFailed(this.OwnerID, ConnectResult.ExceptionOccured);
                }

                return;
            }
        }

        #region 设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
