/*
 * A Windows Forms user control that fills itself with a docked DesktopPanel and wraps a
 * DynamicDesktopConnector built around that panel. BeginConnect and Disconnect pass straight to
 * the wrapped connector. Its ConnectEnded notifications come back out of this control unchanged,
 * with the same user ID and result. The constructor must call InitializeComponent before it
 * creates the connector, because the connector is handed the panel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using SOLTADEX.Passive;
using ESBasic;

namespace SOLTADEX.Windows
{
    /// <summary>
    /// 远程桌面连接器
    /// </summary>
    public class DesktopConnector : UserControl
    {
        /// <summary>
        /// 连接结束事件
        /// </summary>
        public event CbGeneric<string, ConnectResult> ConnectEnded;

        private IContainer components = null;
        private DesktopPanel desktopPanel;

        private SOLTADEX.Passive.RemoteDesktop.DynamicDesktopConnector desktopConnector;
        /// <summary>
        /// 获取底层的呼叫对象。你可以直接控制底层呼叫器对象，但务必保证你了解这样做的后果。
        /// </summary>
        public SOLTADEX.Passive.RemoteDesktop.DynamicDesktopConnector Core
        {
            get { return this.desktopConnector; }
        }

        /// <summary>
        /// 远程桌面视频显示面板
        /// </summary>
        public DesktopPanel VideoPanel
        {
            get
            {
                return this.desktopPanel;
            }
        }

        /// <summary>
        /// 桌面呼叫器
        /// </summary>
        public DesktopConnector()
        {
            InitializeComponent();

            // The panel must already exist here. InitializeComponent above creates it, so swapping
            // these two lines would hand the connector a null panel.
            this.desktopConnector = new SOLTADEX.Passive.RemoteDesktop.DynamicDesktopConnector(this.desktopPanel);
            this.desktopConnector.ConnectEnded += new CbGeneric<string, ConnectResult>(this.OnDesktopConnectorConnectEnded);
        }

        /// <summary>
        /// 连接指定的被叫方。
        /// </summary>
        /// <param name="destUserID"></param>
        public void BeginConnect(String destUserID)
        {
           this.desktopConnector.BeginConnect(destUserID);
        }

        /// <summary>
        /// 终止整个连接过程
        /// </summary>
        public void Disconnect()
        {
            this.desktopConnector.Disconnect();
        }

        private void OnDesktopConnectorConnectEnded(string uid, ConnectResult result)
        {
            // With no subscriber the event is null, and this check lets a finished connection pass
            // without a NullReferenceException.
            if (null != this.ConnectEnded)
            {
                this.ConnectEnded(uid, result);
            }
        }

        //释放所拥有的资源
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null check, together with the reset below, makes a second Dispose call skip
                // this block rather than dispose the connector twice.
                if (this.desktopConnector != null)
                {
                    //隐藏视频窗口。
                    this.desktopPanel.Visible = false;

                    //释放本地桌面
                    this.desktopConnector.Dispose();
                    this.desktopConnector = null;
                }

                //释放所拥有的资源
                if (this.components != null)
                {
                    this.components.Dispose();
                    this.components = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.desktopPanel = new DesktopPanel();
            this.SuspendLayout();
            // 
            // desktopPanel
            // 
            this.desktopPanel.Dock = DockStyle.Fill;
            this.desktopPanel.Location = new Point(0, 0);
            this.desktopPanel.Name = "desktopPanel";
            this.desktopPanel.Size = new Size(400, 300);
            this.desktopPanel.TabIndex = 0;
            // 
            // DesktopConnector
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.desktopPanel);
            this.Name = "DesktopConnector";
            this.Size = new Size(400, 300);
            this.ResumeLayout(false);
        }

    }//end class
}
