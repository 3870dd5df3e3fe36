/*
 * Manages one connection from the local client to a remote user's multimedia device, of a type
 * that subclasses choose. BeginConnect checks the signaling client synchronously and then runs
 * DoConnect on a worker task. DoConnect, DisconnectCore and Dispose share one lock and move
 * connectState among Disconnected, Connecting and Connected. Callers learn the results only
 * through events, which EventHelper raises asynchronously. When the connection drops because
 * either side went offline and AutoReconnect is on, a background loop waits until the channel and
 * the owner are online and then reruns DoConnect, reporting through the auto-reconnect events
 * instead of ConnectEnded.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using ESBasic;
using ESBasic.Loggers;
using ESBasic.Helpers;
using SOLTADEX;
using SOLTADEX.Passive;
using System.ComponentModel;
using System.Diagnostics;
using DeviceAccess;
using Resources;
using Multimedia;
using ConnectorStates;
using Signaling;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Passive
{
    #region BaseConnectorComponent基类

    /// <summary>
    /// 基类
    /// </summary>
    public class BaseConnectorComponent : IMultimediaConnector, IDisposable
    {
        /// <summary>
        /// Guards connect and disconnect state changes. Dispose, DoConnect and DisconnectCore all
        /// take it, and because Monitor is reentrant, Dispose can call Disconnect while holding it.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// Subscribes the two logging handlers to this connector's own ConnectEnded and
        /// Disconnected events. Each call adds them once more, so two calls would log every event
        /// twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachLogHandlers()
        {
            ConnectEnded += this.OnConnectEndedLog;
            Disconnected += this.OnDisconnectedLog;
        }

        /// <summary>
        /// Writes a timestamped entry with owner, device type and disconnect reason, but only when
        /// the security log flag copied in BeginConnect is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDisconnectedLog(ConnectorDisconnectedType e)
        {
            if (this.securityLogEnabled)
            {
                string s = string.Format(ResourceDecoder.ReadEmbeddedString(1670), (object)OwnerID, (object)MultimediaDeviceType, (object)e);
                soltadexLogger.LogWithTime(s);
            }
        }

        /// <summary>
        /// Logs the owner, device type and connect result under the same security log flag as the
        /// disconnect logger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectEndedLog(ConnectResult e)
        {
            if (this.securityLogEnabled)
            {
                string s = string.Format(ResourceDecoder.ReadEmbeddedString(1862), (object)OwnerID, (object)MultimediaDeviceType, (object)e);
                soltadexLogger.LogWithTime(s);
            }
        }

        #region IMultimediaConnector成员

        /// <summary>
        /// 连接器是否已经被释放？
        /// </summary>
        [Category("SOLTADEX")]
        [Description("连接器是否已经被释放？")]
        public bool IsDisposed { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.isDisposed; } }
        /// <summary>
        /// Set either by SetManager or lazily from the factory singleton on the first BeginConnect.
        /// DisconnectCore reports each teardown through it.
        /// </summary>
        internal MultimediaSession multimediaManager;

        /// <summary>
        /// Marks the connector disposed once, under the lock, and disconnects it as an active guest
        /// disconnect; a second call returns at once. Afterwards any queued DoConnect returns
        /// without acting, and the reconnect loop stops at its next check. The loop body runs only
        /// once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            bool c = false;
            try
            {
                System.Threading.Monitor.Enter(this.locker, ref c);
                while (true)
                {
                    if (this.isDisposed)
                    {
                        return;

                    }
                    else
                    {
                        this.isDisposed = true;
                        this.Disconnect();
                        break;
                    }
                }
            }
            finally
            {
                if (c)
                    System.Threading.Monitor.Exit(this.locker);
            }
        }

        /// <summary>
        /// 设备主人的UserID。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("设备主人的UserID。")]
        public string OwnerID { [MethodImpl(MethodImplOptions.NoInlining)]  get { return this.ownerUserId; } }
        /// <summary>
        /// Signaling client for this device type, fetched again on every BeginConnect. Its events
        /// are subscribed only while a connection is up.
        /// </summary>
        internal Signaling.MultimediaClient friendManager;

        /// <summary>
        /// Volatile because Connected and the trial watcher read it without the lock while worker
        /// tasks write it.
        /// </summary>
        private volatile ConnectState connectState;

        /// <summary>
        /// 与目标设备是否已连接？
        /// </summary>
        [Category("SOLTADEX")]
        [Description("与目标设备是否已连接？")]
        public bool Connected
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {

                return this.connectState == ConnectState.Connected;
            }
        }

        /// <summary>
        /// DisconnectCore reads this only for GuestOffline and OwnerOffline disconnects. Clearing
        /// it while the reconnect loop waits ends the loop at its next check, without an attempt.
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。")]
        public bool AutoReconnect { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.autoReconnect; } [MethodImpl(MethodImplOptions.NoInlining)] set { this.autoReconnect = value; } }

        /// <summary>
        /// 多媒体设备类型
        /// </summary>
        [Description("多媒体设备类型")]
        [Category("SOLTADEX")]
        public virtual MultimediaDeviceType MultimediaDeviceType { [MethodImpl(MethodImplOptions.NoInlining)] get { return MultimediaDeviceType.Camera; } }

        /// <summary>
        /// Passed unchanged to ConnectDevice as its wait argument, and zero until set.
        /// </summary>
        private int waitOwnerOnlineSpanInSecs;

        [Category("SOLTADEX")]
        [Description("当调用BeginConnect连接Owner的设备时，如果Owner不在线，则等待对方上线的最长时间。如果超过这个时间，owner还没连接上来，则BeginConnect的结果仍然为TargetUserOffline。单位：秒。")]
        public int WaitOwnerOnlineSpanInSecs { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.waitOwnerOnlineSpanInSecs; } [MethodImpl(MethodImplOptions.NoInlining)] set { this.waitOwnerOnlineSpanInSecs = value; } }

        /// <summary>
        /// Add and remove retry a compare-exchange until no other thread has changed the field
        /// between read and swap, so concurrent subscribers never overwrite each other's handlers.
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当与目标设备的连接断开时，触发该事件。")]
        public event CbGeneric<ConnectorDisconnectedType> Disconnected { [MethodImpl(MethodImplOptions.NoInlining)] add { CbGeneric<ConnectorDisconnectedType> previous, current, updated; current = this.disconnected; do { previous = current; updated = (CbGeneric<ConnectorDisconnectedType>)Delegate.Combine(previous, value); current = Interlocked.CompareExchange(ref this.disconnected, updated, previous); } while ((object)current != (object)previous); } [MethodImpl(MethodImplOptions.NoInlining)] remove { CbGeneric<ConnectorDisconnectedType> previous, current, updated; current = this.disconnected; do { previous = current; updated = (CbGeneric<ConnectorDisconnectedType>)Delegate.Remove(previous, value); current = Interlocked.CompareExchange(ref this.disconnected, updated, previous); } while ((object)current != (object)previous); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<ConnectorDisconnectedType> disconnected;

        /// <summary>
        /// Same lock-free subscription as Disconnected. Raised for every BeginConnect rejection and
        /// for each DoConnect outcome that is not an auto-reconnect attempt.
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当连接对方设备的尝试结束时，触发此事件。事件参数说明了连接的结果。")]
        public event CbGeneric<ConnectResult> ConnectEnded { [MethodImpl(MethodImplOptions.NoInlining)] add { CbGeneric<ConnectResult> previous, current, updated; current = this.connectEnded; do { previous = current; updated = (CbGeneric<ConnectResult>)Delegate.Combine(previous, value); current = Interlocked.CompareExchange(ref this.connectEnded, updated, previous); } while ((object)current != (object)previous); } [MethodImpl(MethodImplOptions.NoInlining)] remove { CbGeneric<ConnectResult> previous, current, updated; current = this.connectEnded; do { previous = current; updated = (CbGeneric<ConnectResult>)Delegate.Remove(previous, value); current = Interlocked.CompareExchange(ref this.connectEnded, updated, previous); } while ((object)current != (object)previous); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<ConnectResult> connectEnded;

        /// <summary>
        /// Raised directly on the reconnect task, one second after the drop and before polling
        /// begins.
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。")]
        public event CbGeneric AutoReconnectStart { [MethodImpl(MethodImplOptions.NoInlining)] add { CbGeneric previous, current, updated; current = this.autoReconnectStart; do { previous = current; updated = (CbGeneric)Delegate.Combine(previous, value); current = Interlocked.CompareExchange(ref this.autoReconnectStart, updated, previous); } while ((object)current != (object)previous); } [MethodImpl(MethodImplOptions.NoInlining)] remove { CbGeneric previous, current, updated; current = this.autoReconnectStart; do { previous = current; updated = (CbGeneric)Delegate.Remove(previous, value); current = Interlocked.CompareExchange(ref this.autoReconnectStart, updated, previous); } while ((object)current != (object)previous); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric autoReconnectStart;

        /// <summary>
        /// Raised asynchronously by DoConnect when an attempt started by the reconnect loop
        /// succeeds.
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。")]
        public event CbGeneric AutoReconnectSucceed { [MethodImpl(MethodImplOptions.NoInlining)] add { CbGeneric previous, current, updated; current = this.autoReconnectSucceed; do { previous = current; updated = (CbGeneric)Delegate.Combine(previous, value); current = Interlocked.CompareExchange(ref this.autoReconnectSucceed, updated, previous); } while ((object)current != (object)previous); } [MethodImpl(MethodImplOptions.NoInlining)] remove { CbGeneric previous, current, updated; current = this.autoReconnectSucceed; do { previous = current; updated = (CbGeneric)Delegate.Remove(previous, value); current = Interlocked.CompareExchange(ref this.autoReconnectSucceed, updated, previous); } while ((object)current != (object)previous); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric autoReconnectSucceed;

        /// <summary>
        /// Raised by DoConnect when a reconnect attempt fails. The loop also raises it directly
        /// with ExceptionOccured if the loop itself throws.
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。")]
        public event CbGeneric<ConnectResult> AutoReconnectFailed { [MethodImpl(MethodImplOptions.NoInlining)] add { CbGeneric<ConnectResult> previous, current, updated; current = this.autoReconnectFailed; do { previous = current; updated = (CbGeneric<ConnectResult>)Delegate.Combine(previous, value); current = Interlocked.CompareExchange(ref this.autoReconnectFailed, updated, previous); } while ((object)current != (object)previous); } [MethodImpl(MethodImplOptions.NoInlining)] remove { CbGeneric<ConnectResult> previous, current, updated; current = this.autoReconnectFailed; do { previous = current; updated = (CbGeneric<ConnectResult>)Delegate.Remove(previous, value); current = Interlocked.CompareExchange(ref this.autoReconnectFailed, updated, previous); } while ((object)current != (object)previous); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<ConnectResult> autoReconnectFailed;

        /// <summary>
        /// The argument is cast to MultimediaSession, so any other IMultimediaManager
        /// implementation throws InvalidCastException here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetManager(IMultimediaManager manager)
        {
            multimediaManager = (MultimediaSession)manager;
        }

        /// <summary>
        /// Returns at once and reports every rejection through ConnectEnded rather than throwing.
        /// The one exception is a request for a different owner while already connected, which
        /// throws. The manager, client, logger and log flag are refreshed before the disposed
        /// check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginConnect(string destUserID)
        {
            if (multimediaManager == null)
            {
                multimediaManager = (MultimediaSession)MultimediaManagerFactory.GetSingleton();
            }
            friendManager = multimediaManager.GetDeviceClient(MultimediaDeviceType);
            soltadexLogger = multimediaManager.GetLogger();
            securityLogEnabled = multimediaManager.SecurityLogEnabled;

            // A disposed connector ignores the call and raises no event.
            if (this.isDisposed)
            {
                return;
            }
            if (friendManager == null)
            {
                EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2050), this.connectEnded, ConnectResult.ChannelUnavailable);
                return;
            }
            if (!friendManager.GetAuthorization().Authorized(this.MultimediaDeviceType))
            {
                EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2050), this.connectEnded, ConnectResult.DeviceUnauthorized);
                return;
            }
            if (!friendManager.Connected)
            {
                EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2050), this.connectEnded, ConnectResult.ChannelUnavailable);
                return;
            }
            // Refuses a device of this type for an owner already registered with the client. A
            // VirtualCamera owned by the current user is exempt and may be opened again.
            if (friendManager.HasDeviceUser(MultimediaDeviceType, destUserID) && (MultimediaDeviceType != MultimediaDeviceType.VirtualCamera || destUserID != friendManager.GetCurrentUserID()))
            {
                EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2050), this.connectEnded, ConnectResult.CantConnectRepeatly);
                return;
            }
            // Being already connected to the same owner counts as success; a different owner
            // throws.
            if (this.connectState == ConnectState.Connected)
            {
                if (this.ownerUserId == destUserID)
                {
                    EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2050), this.connectEnded, ConnectResult.Succeed);
                    return;
                }
                throw new Exception(ResourceDecoder.ReadEmbeddedString(2124));
            }
            // A connect already in flight absorbs the new request silently, and its own
            // ConnectEnded still follows.
            if (this.connectState == ConnectState.Connecting)
            {
                return;
            }
            // Owner, cleared cancel flag and Connecting state are set before the task starts. A
            // Disconnect arriving in between is therefore recorded as a cancel request instead of
            // being ignored.
            ownerUserId = destUserID;
            disconnectRequested = false;
            connectState = ConnectState.Connecting;
            Task.Run(this.DoConnect);
        }

        /// <summary>
        /// Runs on a worker task under the lock, so it cannot interleave with DisconnectCore or
        /// Dispose. It returns early if disposed, cancelled while queued, or already connected.
        /// Otherwise it blocks in ConnectDevice and publishes the result on ConnectEnded, or on the
        /// auto-reconnect events when the reconnect loop is running.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoConnect()
        {
            bool c = false;
            try
            {
                System.Threading.Monitor.Enter(this.locker, ref c);
                // Tells the catch block whether the subscriptions and the device connection made
                // after a successful ConnectDevice need undoing.
                bool deviceConnected = false;
                try
                {
                    if (this.isDisposed)
                    {
                        return;
                    }
                    // A Disconnect during Connecting only sets this flag. Here it becomes
                    // Disconnected, and no event is raised.
                    if (this.disconnectRequested)
                    {
                        this.connectState = ConnectState.Disconnected;
                        return;
                    }
                    if (this.connectState == ConnectState.Connected)
                    {
                        return;
                    }

                    this.OnConnecting();
                    // Blocks this worker while the client connects, waiting up to
                    // WaitOwnerOnlineSpanInSecs for an offline owner.
                    ConnectResult r = friendManager.ConnectDevice(ownerUserId, MultimediaDeviceType, this.waitOwnerOnlineSpanInSecs);
                    bool s = r == ConnectResult.Succeed;
                    if (s)
                    {
                        deviceConnected = true;
                        // Handlers are attached only after a successful connect; DisconnectCore
                        // detaches them again, so a later reconnect does not fire them
                        // twice for one event.
                        friendManager.FriendOffline += this.OnFriendOffline;
                        friendManager.ConnectionInterrupted += this.OnConnectionInterrupted;
                        friendManager.DisconnectNotified += this.OnDisconnectNotified;
                        friendManager.AddDeviceUser(MultimediaDeviceType, this.ownerUserId);
                        this.OnConnectionEstablished();
                    }

                    // The state turns Connected only after the subclass hook has run. A hook that
                    // throws therefore leaves it at Connecting for the catch block.
                    this.connectState = s ? ConnectState.Connected : ConnectState.Disconnected;
                    if (!this.isAutoReconnecting)
                    {
                        EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2050), this.connectEnded, r);
                    }
                    else if (s)
                    {
                        EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2188), this.autoReconnectSucceed);
                    }
                    else
                    {
                        EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2426), this.autoReconnectFailed, r);
                    }

                    // In a limited trial build, each successful connect starts a watcher that ends
                    // the connection after the trial span.
                    if (this.Connected && PermissionGate.IsTrialVersion && PermissionGate.IsTrialLimited())
                    {
                        Task.Run(this.WatchTrialTimeout);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one from a subclass hook, maps to a result.
                    // TimeoutException gives Timeout, a disconnected client gives SelfOffline, and
                    // anything else gives ExceptionOccured and is logged.
                    friendManager.RemoveDeviceUser(MultimediaDeviceType, this.ownerUserId);
                    ConnectResult v = ConnectResult.ExceptionOccured;
                    if (ex is TimeoutException)
                    {
                        v = ConnectResult.Timeout;
                    }
                    else if (!friendManager.Connected)
                    {
                        v = ConnectResult.SelfOffline;
                    }
                    else
                    {
                        soltadexLogger.Log(ex, string.Format(ResourceDecoder.ReadEmbeddedString(2278), ownerUserId, MultimediaDeviceType), ErrorLevel.Standard);
                    }
                    // Undoes the subscriptions and the device connection when ConnectDevice
                    // succeeded but a later step threw before the state became Connected.
                    // DisconnectCore cleans up only Connected connectors.
                    if (deviceConnected && this.connectState != ConnectState.Connected)
                    {
                        friendManager.FriendOffline -= this.OnFriendOffline;
                        friendManager.ConnectionInterrupted -= this.OnConnectionInterrupted;
                        friendManager.DisconnectNotified -= this.OnDisconnectNotified;
                        friendManager.DisconnectDevice(ownerUserId, MultimediaDeviceType);
                    }
                    // While the state is still Connecting this only sets disconnectRequested. If
                    // the exception came after the state turned Connected, it performs a full
                    // teardown.
                    this.Disconnect();
                    this.connectState = ConnectState.Disconnected;
                    if (!this.isAutoReconnecting)
                    {
                        EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2050), this.connectEnded, v);
                    }
                    else
                    {
                        EventHelper.SpringEventSafelyAsyn(this.soltadexLogger, ResourceDecoder.ReadEmbeddedString(2426), this.autoReconnectFailed, v);
                    }
                }
            }
            finally
            {
                if (c)
                    System.Threading.Monitor.Exit(this.locker);
            }
        }

        /// <summary>
        /// Polls once a second on its own task and ends the connection with TrialTimeout once it
        /// has lasted TrialSpanInMinutes. With a span of 10, the first poll at least 600 seconds
        /// after the start disconnects. If the connection ends first, the Connected check exits the
        /// loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WatchTrialTimeout()
        {
            DateTime t = System.DateTime.Now;
            while (this.Connected)
            {
                if ((System.DateTime.Now - t).TotalMinutes >= PermissionGate.TrialSpanInMinutes)
                {
                    this.DisconnectCore(ConnectorDisconnectedType.TrialTimeout);
                    break;
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Only an interruption of the client this connector uses counts. It is reported as
        /// GuestOffline, which can start auto-reconnect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectionInterrupted(Signaling.MultimediaClient client)
        {
            if (object.ReferenceEquals(this.friendManager, client))
            {
                this.DisconnectCore(ConnectorDisconnectedType.GuestOffline);
            }
        }

        /// <summary>
        /// Ends the connection only when the notice names both this device type and this owner; the
        /// loop body runs at most once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDisconnectNotified(string callID, MultimediaDeviceType deviceType)
        {
            while (deviceType == this.MultimediaDeviceType && callID == this.ownerUserId)
            {
                this.DisconnectCore(ConnectorDisconnectedType.OwnerActiveDisconnect);
                break;
            }
        }

        /// <summary>
        /// Ends the connection with OwnerOffline when the user who went offline is this owner.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFriendOffline(Signaling.MultimediaClient client, string userID)
        {
            while (this.ownerUserId == userID)
            {
                this.DisconnectCore(ConnectorDisconnectedType.OwnerOffline);
                break;
            }
        }

        /// <summary>
        /// Guest-initiated disconnect. It never starts auto-reconnect, because that reason is
        /// neither GuestOffline nor OwnerOffline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Disconnect()
        {
            this.DisconnectCore(ConnectorDisconnectedType.GuestActiveDisconnect);
        }

        /// <summary>
        /// Every disconnect path ends here. Under the lock it flags a pending connect for
        /// cancellation, ignores a connector that is not connected, or tears the connection down
        /// and notifies the manager and Disconnected subscribers. Auto-reconnect starts only after
        /// the lock is released, so the loop's DoConnect can take it. Exceptions are logged, not
        /// thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisconnectCore(ConnectorDisconnectedType e)
        {
            try
            {
                lock (this.locker)
                {
                    if (this.connectState == ConnectState.Connecting)
                    {
                        this.disconnectRequested = true;
                        return;
                    }

                    if (this.connectState != ConnectState.Connected)
                    {
                        return;
                    }
                    // Set before teardown so a reentrant call from the hooks or handlers on this
                    // thread sees Disconnected and returns.
                    this.connectState = ConnectState.Disconnected;

                    friendManager.RemoveDeviceUser(MultimediaDeviceType, this.ownerUserId);
                    friendManager.FriendOffline -= this.OnFriendOffline;
                    friendManager.ConnectionInterrupted -= this.OnConnectionInterrupted;
                    friendManager.DisconnectNotified -= this.OnDisconnectNotified;
                    friendManager.DisconnectDevice(ownerUserId, MultimediaDeviceType);

                    this.OnDisconnecting();
                    multimediaManager.OnConnectorDisconnected(this, e);
                    EventHelper.SpringEventSafelyAsyn<ConnectorDisconnectedType>(soltadexLogger, ResourceDecoder.ReadEmbeddedString(2514), (Delegate)disconnected, e);
                }

                if (autoReconnect && (e == ConnectorDisconnectedType.GuestOffline || e == ConnectorDisconnectedType.OwnerOffline))
                {
                    Task.Run(AutoReconnectLoop);
                }
                
            }
            catch (Exception ex)
            {
                soltadexLogger.Log(ex, string.Format(ResourceDecoder.ReadEmbeddedString(2588), ownerUserId, MultimediaDeviceType), ErrorLevel.Standard);
            }
        }

        /// <summary>
        /// Waits one second and raises AutoReconnectStart, then polls. It rechecks every second
        /// while the signaling channel is down and every two seconds while the owner is offline.
        /// Once both are up it runs one DoConnect in reconnect mode and stops, whatever the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AutoReconnectLoop()
        {
            try
            {
                Thread.Sleep(1000);

                if (this.autoReconnectStart != null)
                {
                    this.autoReconnectStart();
                }
                // While this is set, DoConnect reports on AutoReconnectSucceed or
                // AutoReconnectFailed instead of ConnectEnded.
                this.isAutoReconnecting = true;

                while (!this.isDisposed && this.autoReconnect)
                {
                    if (!this.friendManager.GetChannelClient().Connected)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }

                    if (!this.friendManager.GetChannelClient().GetUserStatusService().IsUserOnline(this.OwnerID))
                    {
                        Thread.Sleep(2000);
                        continue;
                    }

                    // Marks the attempt as in progress so that a Disconnect arriving now is
                    // recorded as a cancel request instead of being ignored.
                    this.connectState = ConnectState.Connecting;
                    DoConnect();
                    this.isAutoReconnecting = false;
                    break;
                }

                this.isAutoReconnecting = false;
            }
            catch (Exception ex)
            {
                // An exception from the status checks or the start handler ends the loop and is
                // reported once on AutoReconnectFailed, raised directly on this task.
                this.isAutoReconnecting = false;
                this.soltadexLogger.Log(ex, string.Format(ResourceDecoder.ReadEmbeddedString(2752), ownerUserId, MultimediaDeviceType), ErrorLevel.Standard);
                if (this.autoReconnectFailed != null)
                {
                    this.autoReconnectFailed(ConnectResult.ExceptionOccured);
                }
            }

        }

        /// <summary>
        /// Called under the lock just before ConnectDevice. An exception here is handled as a
        /// failed connect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnConnecting()
        {
        }

        /// <summary>
        /// Called under the lock after the handlers are attached and the device user is registered,
        /// before the state becomes Connected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnConnectionEstablished()
        {
        }

        /// <summary>
        /// Called under the lock after the device is disconnected and before the manager and
        /// Disconnected subscribers are told.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OnDisconnecting()
        {
        }


        /// <summary>
        /// Copied from the manager on every BeginConnect and checked by both log handlers.
        /// </summary>
        private bool securityLogEnabled;
        /// <summary>
        /// Set by BeginConnect before the connect task starts, and compared against event arguments
        /// to filter out notices about other users.
        /// </summary>
        internal string ownerUserId;
        private bool isDisposed;
        private bool autoReconnect;
        /// <summary>
        /// True only while the reconnect loop runs, and decides which events DoConnect raises.
        /// </summary>
        private bool isAutoReconnecting;
        protected ESBasic.Loggers.IAgileLogger soltadexLogger;
        /// <summary>
        /// Set by DisconnectCore while Connecting and consumed by DoConnect. BeginConnect clears it
        /// before each new attempt.
        /// </summary>
        private volatile bool disconnectRequested;
        #endregion
    }
    #endregion
}
