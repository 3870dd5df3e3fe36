/*
 * Windows Forms control that connects the local guest to one owner's multimedia device and tracks
 * the link through the Idle, Connecting and Connected states. BeginConnect checks the guest and
 * the current state on the caller's thread, then runs DoConnect asynchronously. DoConnect reports
 * through ConnectEnded and, on success, subscribes to offline and owner-disconnect events.
 * Disconnect, the event handlers, disposal and the trial watcher all go through DisconnectCore,
 * which only sets a flag while a connect is in flight; DoConnect checks that flag afterwards.
 * Subclasses choose the device type and hook BeforeConnect, OnConnectSucceed and OnDisconnect.
 */
namespace SOLTADEX.Passive
{
    using ESBasic;
    using ESBasic.Loggers;
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;
    using Licensing;

    public class BaseConnectorControl : UserControl, IMultimediaConnector
    {
        /// <summary>
        /// Guest taken from the manager in BeginConnect and shared by DoConnect, DisconnectCore and
        /// the event handlers.
        /// </summary>
        internal MultimediaGuest Connection;
        internal string ConnectedOwnerId;
        /// <summary>
        /// Written on the pooled connect and trial-watch threads and read from other threads, hence
        /// volatile.
        /// </summary>
        private volatile ConnectorState state = ConnectorState.Idle;
        private CbGeneric<ConnectorDisconnectedType> disconnected;
        private CbGeneric<ConnectResult> connectEnded;
        private IContainer components = null;
        /// <summary>
        /// Set when a disconnect arrives during Connecting; DoConnect acts on it once the attempt
        /// succeeds.
        /// </summary>
        private volatile bool disconnectRequested = false;
        /// <summary>
        /// Passed to ConnectDevice as how long, in seconds, to wait for the owner to come online; 0
        /// unless set.
        /// </summary>
        private int waitOwnerOnlineSpanInSecs = 0;

        public BaseConnectorControl()
        {
            this.InitializeComponent();
            // Disposing the control calls Disconnect, releasing any live connection.
            this.Disposed += new EventHandler(this.OnControlDisposed);
        }

        internal virtual void BeforeConnect()
        {
        }

        /// <summary>
        /// A missing guest for this device type is reported as ChannelUnavailable through
        /// ConnectEnded. The later checks for authorization, server connection and an already
        /// connected device throw instead.
        /// </summary>
        public void BeginConnect(string destUserID)
        {
            MultimediaManager singleton = (MultimediaManager) MultimediaManagerFactory.GetSingleton();
            MultimediaGuest guest = singleton.GetGuest(this.MultimediaDeviceType);
            if (guest == null)
            {
                if (this.connectEnded != null)
                {
                    this.connectEnded(ConnectResult.ChannelUnavailable);
                }
            }
            else
            {
                this.Connection = guest;
                if (!this.Connection.GetAuthorizer().Authorized(this.MultimediaDeviceType))
                {
                    throw new Exception(string.Format(TextCodec.DecodeText("ewAwAH0AIABkAGUAdgBpAGMAZQAgAGgAYQBzAG4AJwB0ACAAYgBlAGUAbgAgAGEAdQB0AGgAbwByAGkAegBlAGQAIQA="), this.MultimediaDeviceType));
                }
                if (!this.Connection.IsConnectedToServer())
                {
                    throw new Exception(TextCodec.DecodeText("TQB1AGwAdABpAG0AZQBkAGkAYQAgAG0AYQBuAGEAZwBlAHIAIABoAGEAcwBuACcAdAAgAGMAbwBuAG4AZQBjAHQAZQBkACAAbwBuACAAdABoAGUAIABPAE0AQwBTACAAcwBlAHIAdgBlAHIAIAAhAA=="));
                }
                // A device already connected for this owner is rejected, except a camera whose
                // owner is the current user.
                if (this.Connection.IsDeviceConnected(this.MultimediaDeviceType, destUserID) && ((this.MultimediaDeviceType != MultimediaDeviceType.Camera) || (destUserID != this.Connection.GetCurrentUserID())))
                {
                    throw new Exception(string.Format(TextCodec.DecodeText("QwBhAG4AJwB0ACAAYwBvAG4AbgBlAGMAdAAgAHQAaABlACAAcwBhAG0AZQAgAGQAZQB2AGkAYwBlACAAcgBlAHAAZQBhAHQAZQBkAGwAeQAgACEAIABPAHcAbgBlAHIASQBEADoAewAwAH0AIAAsAEQAZQB2AGkAYwBlAFQAeQBwAGUAOgB7ADEAfQA="), destUserID, this.MultimediaDeviceType));
                }
                // Asking again for the same owner while Connected just reports Succeed again; a
                // different owner throws.
                if (this.state == ConnectorState.Connected)
                {
                    if (this.ConnectedOwnerId == destUserID)
                    {
                        if (this.connectEnded != null)
                        {
                            this.connectEnded(ConnectResult.Succeed);
                        }
                    }
                    else
                    {
                        throw new Exception(TextCodec.DecodeText("QwB1AHIAcgBlAG4AdAAgAEMAbwBuAG4AZQBjAHQAbwByACAAaQBzACAAdwBvAHIAawBpAG4AZwAgACEA"));
                    }
                }
                else
                {
                    // A second call while Connecting is ignored and raises no ConnectEnded; the
                    // first attempt's result covers it.
                    if (this.state != ConnectorState.Connecting)
                    {
                        // Owner, flag and state are set before the asynchronous start so that
                        // DoConnect, and any disconnect during the attempt, see them.
                        this.ConnectedOwnerId = destUserID;
                        this.disconnectRequested = false;
                        this.state = ConnectorState.Connecting;
                        // BeginInvoke runs DoConnect on a pooled thread, so BeginConnect returns
                        // before the result is known.
                        new CbGeneric(this.DoConnect).BeginInvoke(null, null);
                    }
                }
            }
        }

        public void Disconnect()
        {
            this.DisconnectCore(ConnectorDisconnectedType.GuestActiveDisconnect);
        }

        /// <summary>
        /// State leaves Connecting before ConnectEnded fires, so handlers see either Connected or
        /// Idle.
        /// </summary>
        private void DoConnect()
        {
            try
            {
                this.BeforeConnect();
                ConnectResult failureReason = this.Connection.ConnectDevice(this.ConnectedOwnerId, this.MultimediaDeviceType, this.waitOwnerOnlineSpanInSecs);
                bool flag = failureReason == ConnectResult.Succeed;
                // A result other than Succeed returns state to Idle without throwing and skips the
                // event subscriptions.
                this.state = flag ? ConnectorState.Connected : ConnectorState.Idle;
                if (flag)
                {
                    // Each of these handlers checks that the event concerns this connection before
                    // tearing it down.
                    this.Connection.UserOffline += new CbGeneric<MultimediaGuest, string>(this.OnOwnerOffline);
                    this.Connection.Offline += new CbGeneric<MultimediaGuest>(this.OnGuestOffline);
                    this.Connection.DeviceDisconnectedByOwner += new CbGeneric<string, MultimediaDeviceType>(this.OnOwnerDisconnectedDevice);
                    this.Connection.AddConnection(this.MultimediaDeviceType, this.ConnectedOwnerId);
                    this.OnConnectSucceed();
                }
                if (this.connectEnded != null)
                {
                    this.connectEnded(failureReason);
                }
                // A disconnect requested mid-connect was only flagged; it is carried out now,
                // after ConnectEnded has reported success.
                if (this.disconnectRequested && flag)
                {
                    this.Disconnect();
                    return;
                }
                // The trial watcher starts only when connected, running under a trial, and
                // TryStartTrial succeeds, and it runs on its own pooled thread.
                if (this.Connected && TrialLicense.IsTrial && TrialLicense.TryStartTrial())
                {
                    new CbGeneric(this.WatchTrialTimeout).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                // TimeoutException maps to Timeout and a lost server link to SelfOffline. Anything
                // else stays ExceptionOccured and is logged only when logging is enabled.
                ConnectResult exceptionOccured = ConnectResult.ExceptionOccured;
                if (exception is TimeoutException)
                {
                    exceptionOccured = ConnectResult.Timeout;
                }
                else
                {
                    if (!this.Connection.IsConnectedToServer())
                    {
                        exceptionOccured = ConnectResult.SelfOffline;
                    }
                    else if (this.Connection.IsLoggingEnabled())
                    {
                        this.Connection.GetLogger().Log(exception, string.Format(TextCodec.DecodeText("TwBNAEMAUwAuAFAAYQBzAHMAaQB2AGUALgBCAGEAcwBlAEMAbwBuAG4AZQBjAHQAbwByAEMAbwBtAHAAbwBuAGUAbgB0AC4ARABvAEMAbwBuAG4AZQBjAHQAIAB3AGgAZQBuACAAYwBvAG4AbgBlAGMAdAAgAHQAbwAgAHsAMAB9ACcAcwAgAHsAMQB9AC4A"), this.ConnectedOwnerId, this.MultimediaDeviceType), ErrorLevel.Standard);
                    }
                }
                // An attempt still Connecting returns to Idle here, so this tears down only a
                // connection that had already been made.
                if (this.state == ConnectorState.Connecting)
                {
                    this.state = ConnectorState.Idle;
                }
                this.Disconnect();
                if (this.connectEnded != null)
                {
                    this.connectEnded(exceptionOccured);
                }
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            base.AutoScaleMode = AutoScaleMode.Font;
        }

        internal virtual void OnConnectSucceed()
        {
        }

        internal virtual void OnDisconnect()
        {
        }

        /// <summary>
        /// Polls once a second (0x3e8 ms is 1000 ms) while connected. After TrialMinutes have
        /// passed since the watcher started, it disconnects with TrialTimeout. The loop ends
        /// quietly if the connection drops first.
        /// </summary>
        private void WatchTrialTimeout()
        {
            DateTime now = DateTime.Now;
            while (this.Connected)
            {
                if ((DateTime.Now - now).TotalMinutes >= TrialLicense.TrialMinutes)
                {
                    this.DisconnectCore(ConnectorDisconnectedType.TrialTimeout);
                    return;
                }
                Thread.Sleep(0x3e8);
            }
        }

        /// <summary>
        /// A guest-wide Offline event is ignored unless it was raised by the guest this control
        /// uses.
        /// </summary>
        private void OnGuestOffline(MultimediaGuest guest)
        {
            if (this.Connection == guest)
            {
                this.DisconnectCore(ConnectorDisconnectedType.GuestOffline);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// An owner-side disconnect applies only when both the device type and the owner match this
        /// connector.
        /// </summary>
        private void OnOwnerDisconnectedDevice(string ownerID, MultimediaDeviceType deviceType)
        {
            if ((deviceType == this.MultimediaDeviceType) && (this.ConnectedOwnerId == ownerID))
            {
                this.DisconnectCore(ConnectorDisconnectedType.OwnerActiveDisconnect);
            }
        }

        private void OnOwnerOffline(MultimediaGuest guest, string userID)
        {
            if (this.ConnectedOwnerId == userID)
            {
                this.DisconnectCore(ConnectorDisconnectedType.OwnerOffline);
            }
        }

        /// <summary>
        /// Connecting only sets disconnectRequested for DoConnect to act on, Connected tears the
        /// link down, and Idle does nothing, so repeated calls have no effect.
        /// </summary>
        private void DisconnectCore(ConnectorDisconnectedType disconnectReason)
        {
            if (this.state == ConnectorState.Connecting)
            {
                this.disconnectRequested = true;
            }
            else if (this.state == ConnectorState.Connected)
            {
                // State goes to Idle first, so a re-entrant call during teardown finds Idle and
                // returns.
                this.state = ConnectorState.Idle;
                this.Connection.RemoveConnection(this.MultimediaDeviceType, this.ConnectedOwnerId);
                // UserOffline, Offline and DeviceDisconnectedByOwner are all unsubscribed here.
                this.Connection.UserOffline -= new CbGeneric<MultimediaGuest, string>(this.OnOwnerOffline);
                this.Connection.Offline -= new CbGeneric<MultimediaGuest>(this.OnGuestOffline);
                this.Connection.DeviceDisconnectedByOwner -= new CbGeneric<string, MultimediaDeviceType>(this.OnOwnerDisconnectedDevice);
                this.Connection.DisconnectDevice(this.ConnectedOwnerId, this.MultimediaDeviceType);
                // After removal, the subclass hook runs first, then the manager is notified, then
                // Disconnected fires with the reason.
                this.OnDisconnect();
                ((MultimediaManager) MultimediaManagerFactory.GetSingleton()).OnConnectorDisconnected(this, disconnectReason);
                if (this.disconnected != null)
                {
                    this.disconnected(disconnectReason);
                }
            }
        }

        private void OnControlDisposed(object sender, EventArgs e)
        {
            this.Disconnect();
        }

        /// <summary>
        /// Still returns the last requested owner after a disconnect, since nothing clears
        /// ConnectedOwnerId.
        /// </summary>
        public string OwnerID
        {
            get
            {
                return this.ConnectedOwnerId;
            }
        }

        public bool Connected
        {
            get
            {
                return (this.state == ConnectorState.Connected);
            }
        }

        /// <summary>
        /// Camera unless a subclass overrides it; the value selects the guest and is passed to
        /// every device call.
        /// </summary>
        public virtual MultimediaDeviceType MultimediaDeviceType
        {
            get
            {
                return MultimediaDeviceType.Camera;
            }
        }

        public int WaitOwnerOnlineSpanInSecs
        {
            get
            {
                return this.waitOwnerOnlineSpanInSecs;
            }
            set
            {
                this.waitOwnerOnlineSpanInSecs = value;
            }
        }

        /// <summary>
        /// Raised on the caller's thread for early outcomes in BeginConnect and on the pooled
        /// DoConnect thread otherwise, so UI handlers may need to marshal back to the UI thread.
        /// </summary>
        public event CbGeneric<ConnectResult> ConnectEnded
        {
            add
            {
                this.connectEnded = (CbGeneric<ConnectResult>) Delegate.Combine(this.connectEnded, value);
            }
            remove
            {
                this.connectEnded = (CbGeneric<ConnectResult>) Delegate.Remove(this.connectEnded, value);
            }
        }

        /// <summary>
        /// Raised on whichever thread reached DisconnectCore, which includes guest event callbacks
        /// and the trial watcher.
        /// </summary>
        public event CbGeneric<ConnectorDisconnectedType> Disconnected
        {
            add
            {
                this.disconnected = (CbGeneric<ConnectorDisconnectedType>) Delegate.Combine(this.disconnected, value);
            }
            remove
            {
                this.disconnected = (CbGeneric<ConnectorDisconnectedType>) Delegate.Remove(this.disconnected, value);
            }
        }
    }
}
