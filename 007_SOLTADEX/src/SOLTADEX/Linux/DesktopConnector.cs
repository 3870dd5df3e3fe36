/*
 * A CPF control that hosts a remote desktop view. Building the component places a named
 * DesktopPanel inside a grid that fills the control. Outside design mode, the control then finds
 * that panel and creates a DynamicDesktopConnector that draws into the panel's inner panel. It
 * re-raises the connector's connect-result and disconnect events, adding the connector's owner ID.
 * Connect and disconnect calls pass straight through to the connector.
 */
using CPF;
using CPF.Controls;
using CPF.Design;
using CPF.Drawing;
using ESBasic;
using SOLTADEX.Passive;
using SOLTADEX.Passive.RemoteDesktop;

namespace SOLTADEX.Linux
{
    /// <summary>
    /// 远程桌面连接控件
    /// </summary>
    [DesignerLoadStyle("res://Cpf.SOLTADEX.Demos.Simplest/Stylesheet1.css")]
    public class DesktopConnector : Control
    {
        /// <summary>
        /// 远程桌面连接客户端核心
        /// </summary>
        DynamicDesktopConnector connector;
        /// <summary>
        /// 远程桌面媒体区
        /// </summary>
        DesktopPanel videoPanel;
        /// <summary>
        /// 连接完成时订阅
        /// </summary>
        event CbGeneric<string, ConnectResult> connectEnded;

        /// <summary>
        /// 与客户端断开连接时订阅
        /// </summary>
        event CbGeneric<string, ConnectorDisconnectedType> disconnected;

        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool Connected
        {
            get
            {
                // Reads through to the connector, made when the control template is loaded.
                return connector.Connected;
            }
        }

        /// <summary>
        /// 连接完成时订阅
        /// </summary>
        public event CbGeneric<string, ConnectResult> ConnectEnded
        {
            add
            {
                this.connectEnded += value;
            }
            remove
            {
                this.connectEnded -= value;
            }
        }

        /// <summary>
        /// 与客户端断开连接时订阅
        /// </summary>
        public event CbGeneric<string, ConnectorDisconnectedType> Disconnected
        {
            add
            {
                this.disconnected += value;
            }
            remove
            {
                this.disconnected -= value;
            }
        }

        /// <summary>
        /// 远程桌面连接客户端核心
        /// </summary>
        public DynamicDesktopConnector Core => connector;
        /// <summary>
        /// 远程桌面媒体区
        /// </summary>
        public DesktopPanel VideoPanel => videoPanel;

        /// <summary>
        /// The panel is named videoPanel and marked as presenter for this control, which is how
        /// loadControlTemplate finds it. The connector is created only outside design mode, so in
        /// the designer Core stays null and Connected, BeginConnect and Disconnect have no
        /// connector to use.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.IsAntiAlias = true;
            this.CommandContext = this;
            this.Background = Color.White;
            this.CommandContext = this;
            this.Size = SizeField.Fill;
            {
                this.Children.Add(new CPF.Controls.Grid
                {
                    Size = SizeField.Fill,
                    Background = Color.Transparent,
                    Children =
                    {
                        new DesktopPanel()
                        {
                            Size=SizeField.Fill,
                            Name="videoPanel",
                            PresenterFor=this
                        }
                    }
                });
            }
            if (base.DesignMode != true)
            {
                this.loadControlTemplate();
            }
        }

        /// <summary>
        /// Called from InitializeComponent after the panel has been added, because the name lookup
        /// needs the panel already present.
        /// </summary>
        void loadControlTemplate()
        {
            videoPanel = this.FindPresenterByName<DesktopPanel>("videoPanel");
            // The viewer is set before the events are hooked so the panel is ready when a connect
            // result arrives; the connector's events are passed on with its owner.
            connector = new DynamicDesktopConnector();
            connector.SetViewer(videoPanel.GetInnerPanel());
            // OwnerID is read each time the event fires, not when the handler is attached, so the
            // forwarded ID reflects the connector's owner at that moment.
            connector.ConnectEnded += result => this.connector_ConnectEnded(connector.OwnerID, result);
            connector.Disconnected += type => this.connector_Disconnected(connector.OwnerID, type);
        }

        private void connector_Disconnected(string arg1, ConnectorDisconnectedType arg2)
        {
            // With no subscribers the private event is null, so the call is skipped; subscribers
            // attach through the public Disconnected accessors.
            if (this.disconnected == null)
            {
                return;
            }
            this.disconnected(arg1, arg2);
        }

        private void connector_ConnectEnded(string arg1, ConnectResult arg2)
        {
            // Same null guard as above, for handlers attached through ConnectEnded.
            if (this.connectEnded == null)
            {
                return;
            }
            this.connectEnded(arg1, arg2);
        }

        /// <summary>
        /// 远程连接指定用户
        /// </summary>
        /// <param name="destUserID">指定用户ID</param>
        public void BeginConnect(string destUserID)
        {
            // The outcome reaches subscribers through ConnectEnded once the connector raises its
            // own event.
            this.connector.BeginConnect(destUserID);
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public void Disconnect()
        {
            this.connector.Disconnect();
        }
    }
}
