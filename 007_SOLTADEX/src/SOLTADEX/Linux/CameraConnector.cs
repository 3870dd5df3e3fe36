/*
 * A UI control that hosts a camera panel and wraps a DynamicCameraConnector. InitializeComponent
 * builds a grid holding a CameraPanel. Outside design mode, InitializeConnector then finds that
 * panel by name, creates the connector, hands it the panel as viewer and subscribes to its
 * connection events. The connector's connect results and disconnects are raised again with its
 * OwnerID added. Connected, Core, BeginConnect and Disconnect all go straight to the connector, so
 * they rely on InitializeConnector having run, which happens only outside design mode.
 */
using CPF;
using CPF.Controls;
using CPF.Design;
using CPF.Drawing;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Linux
{
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public class CameraConnector : Control
    {
        /// <summary>
        /// Created only in InitializeConnector; stays null in design mode.
        /// </summary>
        private DynamicCameraConnector connector;

        /// <summary>
        /// Set by looking up the panel by name, not by holding the instance built in
        /// InitializeComponent.
        /// </summary>
        private CameraPanel cameraPanel;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string, ConnectResult> connectEnded;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ESBasic.CbGeneric<string, ConnectorDisconnectedType> disconnected;

        public bool Connected
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reads the connector's state directly; the control keeps no connection flag of
                // its own.
                return this.connector.Connected;
            }
        }

        public event ESBasic.CbGeneric<string, ConnectResult> ConnectEnded
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                ESBasic.CbGeneric<string, ConnectResult> cbGeneric = this.connectEnded;
                ESBasic.CbGeneric<string, ConnectResult> cbGeneric2;
                // Lock-free compare-exchange loop: it retries until no other thread has changed
                // the list between the read and the write.
                do
                {
                    cbGeneric2 = cbGeneric;
                    ESBasic.CbGeneric<string, ConnectResult> value2 = (ESBasic.CbGeneric<string, ConnectResult>)Delegate.Combine(cbGeneric2, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<string, ConnectResult>>(ref this.connectEnded, value2, cbGeneric2);
                }
                while (cbGeneric != cbGeneric2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                ESBasic.CbGeneric<string, ConnectResult> cbGeneric = this.connectEnded;
                ESBasic.CbGeneric<string, ConnectResult> cbGeneric2;
                do
                {
                    cbGeneric2 = cbGeneric;
                    ESBasic.CbGeneric<string, ConnectResult> value2 = (ESBasic.CbGeneric<string, ConnectResult>)Delegate.Remove(cbGeneric2, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<string, ConnectResult>>(ref this.connectEnded, value2, cbGeneric2);
                }
                while (cbGeneric != cbGeneric2);
            }
        }

        public event ESBasic.CbGeneric<string, ConnectorDisconnectedType> Disconnected
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                ESBasic.CbGeneric<string, ConnectorDisconnectedType> cbGeneric = this.disconnected;
                ESBasic.CbGeneric<string, ConnectorDisconnectedType> cbGeneric2;
                do
                {
                    cbGeneric2 = cbGeneric;
                    ESBasic.CbGeneric<string, ConnectorDisconnectedType> value2 = (ESBasic.CbGeneric<string, ConnectorDisconnectedType>)Delegate.Combine(cbGeneric2, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<string, ConnectorDisconnectedType>>(ref this.disconnected, value2, cbGeneric2);
                }
                while (cbGeneric != cbGeneric2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                ESBasic.CbGeneric<string, ConnectorDisconnectedType> cbGeneric = this.disconnected;
                ESBasic.CbGeneric<string, ConnectorDisconnectedType> cbGeneric2;
                do
                {
                    cbGeneric2 = cbGeneric;
                    ESBasic.CbGeneric<string, ConnectorDisconnectedType> value2 = (ESBasic.CbGeneric<string, ConnectorDisconnectedType>)Delegate.Remove(cbGeneric2, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<string, ConnectorDisconnectedType>>(ref this.disconnected, value2, cbGeneric2);
                }
                while (cbGeneric != cbGeneric2);
            }
        }

        public DynamicCameraConnector Core
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.connector;
            }
        }

        public CameraPanel VideoPanel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.cameraPanel;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginConnect(string destUserID)
        {
            // The connector reports the outcome through its ConnectEnded event, and OnConnectEnded
            // passes it on to this control's subscribers along with the owner ID.
            this.connector.BeginConnect(destUserID);
        }

        /// <summary>
        /// The panel's Name comes from the same resource entry that InitializeConnector looks up,
        /// so the two must stay in step or the lookup will not find the panel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitializeComponent()
        {
            base.IsAntiAlias = true;
            this.CommandContext = this;
            base.Background = Color.White;
            this.CommandContext = this;
            this.Size = SizeField.Fill;
            CPF.UIElementCollection children = base.Children;
            children.Add<CPF.Controls.Grid>(new CPF.Controls.Grid
            {
                Size = SizeField.Fill,
                Background = Color.Transparent,
                Children =
                {
                    {
                        new CameraPanel
                        {
                            Size = SizeField.Fill,
                            Name = App.Localization.ResourceStringLoader.LoadResourceString(2688),
                            PresenterFor = this
                        }
                    }
                }
            });
            if (!base.DesignMode)
            {
                this.InitializeConnector();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeConnector()
        {
            // Looks the panel up by the Name assigned in InitializeComponent.
            this.cameraPanel = base.FindPresenterByName<CameraPanel>(App.Localization.ResourceStringLoader.LoadResourceString(2688));
            this.connector = new DynamicCameraConnector();
            this.connector.SetViewer(this.cameraPanel);
            this.connector.ConnectEnded += this.OnConnectEnded;
            this.connector.Disconnected += this.OnDisconnected;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDisconnected(ConnectorDisconnectedType disconnectedType)
        {
            if (this.disconnected != null)
            {
                // OwnerID is read from the connector when the event fires, so subscribers learn
                // which remote owner dropped.
                this.disconnected(this.connector.OwnerID, disconnectedType);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectEnded(ConnectResult connectResult)
        {
            // For example, a Succeed result with draw mode Fill and an Android or iOS owner
            // switches to Scale. A failed connect, another machine type, or a mode other than Fill
            // leaves the mode unchanged.
            bool useScale = connectResult == ConnectResult.Succeed
                && Core.VideoDrawMode == VideoDrawMode.Fill
                && (Core.OwnerMachineType == MachineType.Android || Core.OwnerMachineType == MachineType.IOS);
            if (useScale)
            {
                // The mode is changed before subscribers are notified, so handlers of ConnectEnded
                // already see Scale.
                Core.VideoDrawMode = VideoDrawMode.Scale;
            }
            if (this.connectEnded != null)
            {
                this.connectEnded(this.connector.OwnerID, connectResult);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Disconnect()
        {
            // Passes straight to the connector; any Disconnected notification comes back through
            // OnDisconnected.
            this.connector.Disconnect();
        }
    }
}
