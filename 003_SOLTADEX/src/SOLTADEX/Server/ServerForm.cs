/*
 * A Windows Forms window tied to an IMultimediaServer, with a tray icon whose context menu ends
 * the application. When the server setting ApplyMsInterval is on, a thread-pool timer periodically
 * has the server's MS directory manager scan the MSSource folder and logs the count or the error
 * message. The scanIdle flag lets only one scan run at a time. SetStatusMsg and AddLog can be
 * called from any thread because they marshal onto the UI thread before touching labels. A user's
 * close only hides the window, so the form lives until Exit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using ESBasic;
using ESBasic.Logger;

namespace SOLTADEX.Server
{
	/// <summary>
	/// A tray-backed status and log window. A user's close hides it, and the Exit menu item removes
	/// the tray icon and ends the application.
	/// </summary>
	public class ServerForm : Form
	{
	    IContainer components;
		NotifyIcon notifyIcon;
		ContextMenuStrip contextMenuStrip;
		ToolStripMenuItem exitMenuItem;
		Label statusCaptionLabel;
		Label statusLabel;
		Label logCaptionLabel;
		Label logLabel;
		GroupBox loggerGroupBox;
		Label logOutputLabel;
		Label runningLabel;
		ToolStrip toolStrip;
		ToolStripLabel helpLabel;
		ToolStripLabel hideLabel;
		CheckBox showAtStartupCheckBox;

		private IMultimediaServer server;

		public ServerForm(IMultimediaServer server)
		{
		    this.server = server;

			InitializeComponent();
            // MSInterval is in seconds and is used for both the first delay and the period, so 30
            // gives a first scan after 30000 ms and then one every 30000 ms; when ApplyMsInterval
            // is off, scanTimer stays null and no scan ever runs.
            if (this.server.Setting.ApplyMsInterval)
                this.scanTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.ScanTimer_Callback), null, this.server.Setting.MSInterval * 1000, this.server.Setting.MSInterval * 1000);
		}

        /// <summary>
        /// The field keeps the timer referenced for the form's lifetime; an unreferenced
        /// System.Threading.Timer can be garbage-collected and stop firing.
        /// </summary>
        private System.Threading.Timer scanTimer;
        /// <summary>
        /// True while no scan is running; ticks fire on thread-pool threads and can overlap a long
        /// scan, and a tick that finds this false returns without doing anything.
        /// </summary>
        private bool scanIdle = true;
        private void ScanTimer_Callback(object state)
        {
            if (this.scanIdle == true)
            {
                this.scanIdle = false;
                try
                {
                    Log.WriteSoftLog("MS Server scan file, wait...");
                    // The returned count is only written to the soft log.
                    int num = this.server.GetMSDirectoryManager().ScanFiles(this.server.Setting.MSSource);
                    Log.WriteSoftLog("MS Server scans file " + num.ToString());
                }
                catch (Exception ex)
                {
                    // The exception is swallowed here, so the flag below is still reset and later
                    // ticks keep scanning.
                    Log.WriteErrorLog(ex.Message);
                }
                // The flag stays false for one more second after each scan, so ticks in that
                // window are also skipped.
                Thread.Sleep(1000);
                this.scanIdle = true;
            }
        }

		void SetStatusMsg(string msg)
		{
            // Invoke blocks the calling thread until the UI thread has run the call again with the
            // same text, which then takes the else branch.
            if (this.InvokeRequired)
            {
                this.Invoke(new CbGeneric<string>(this.SetStatusMsg), new object[] { msg });
            }
            else
            {
                this.runningLabel.Text = msg;
            }
		}

		void AddLog(string msg)
        {
            // The caption label is created on the form's thread, so checking it gives the same
            // answer as checking the form.
            if (this.logCaptionLabel.InvokeRequired)
            {
                this.logCaptionLabel.Invoke(new CbGeneric<string>(this.AddLog), new object[] { msg });
            }
            else
            {
                DateTime now = DateTime.Now;
                // Each call appends one line and keeps all earlier text, e.g. "[<short date>-<long
                // time>] started" followed by a newline; both date and time formats follow the
                // current culture.
                this.logOutputLabel.Text = string.Concat(new object[] { 
                    this.logOutputLabel.Text, 
                    '[', 
                    now.ToShortDateString(), 
                    '-', 
                    now.ToLongTimeString(), 
                    "] ", 
                    msg, 
                    Environment.NewLine 
                });
            }
		}

		void LoggerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
            // Only user closes are cancelled; closes from Application.Exit or system shutdown pass
            // through, which is what lets ExitMenuItem_Click end the application.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                base.Hide();
                e.Cancel = true;
            }
		}

		void ServerForm_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			this.LoggerForm_Visible_Changed(null,null);
		}

		void LoggerForm_Visible_Changed(object sender, EventArgs e)
		{
		}

		void HelpLabel_Click(object sender, EventArgs e)
		{
		}

		void ExitMenuItem_Click(object sender, EventArgs e)
		{
            // Hiding before disposing takes the icon out of the tray at once.
            this.notifyIcon.Visible = false;
            this.notifyIcon.Dispose();
            Application.Exit();
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		 protected override void Dispose(bool disposing)
		 {
		    // components owns the tray icon and its context menu, so disposing it releases them
		    // along with the form.
		    if( disposing )
		    {
		        if(components != null)
		            components.Dispose();
		    }
		    base.Dispose( disposing );
		 }

        /// <summary>
        /// Icons are loaded by resource name from the form's resources, and layout stays suspended
        /// until every control is configured.
        /// </summary>
        void InitializeComponent()
		{
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ServerForm));
            this.notifyIcon = new NotifyIcon(this.components);
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.exitMenuItem = new ToolStripMenuItem();
            this.statusCaptionLabel = new Label();
            this.statusLabel = new Label();
            this.logCaptionLabel = new Label();
            this.logLabel = new Label();
            this.loggerGroupBox = new GroupBox();
            this.logOutputLabel = new Label();
            this.runningLabel = new Label();
            this.toolStrip = new ToolStrip();
            this.helpLabel = new ToolStripLabel();
            this.hideLabel = new ToolStripLabel();
            this.showAtStartupCheckBox = new CheckBox();
            this.contextMenuStrip.SuspendLayout();
            this.loggerGroupBox.SuspendLayout();
            this.toolStrip.SuspendLayout();
            base.SuspendLayout();
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = (Icon)resources.GetObject("rNSxXaDmM.Icon");
            this.notifyIcon.Text = "ZendaRa media server";
            this.notifyIcon.MouseDoubleClick += new MouseEventHandler(this.LoggerForm_Visible_Changed);
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] { this.exitMenuItem });
            this.contextMenuStrip.Name = "contextMenuStrip1";
            this.contextMenuStrip.Size = new Size(101, 26);
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Size = new Size(100, 22);
            this.exitMenuItem.Text = "Exit";
            this.exitMenuItem.Click += new EventHandler(this.ExitMenuItem_Click);
            this.statusCaptionLabel.AutoSize = true;
            this.statusCaptionLabel.Location = new Point(14, 29);
            this.statusCaptionLabel.Name = "statusCaptionLabel";
            this.statusCaptionLabel.Size = new Size(41, 12);
            this.statusCaptionLabel.TabIndex = 2;
            this.statusCaptionLabel.Text = "Status:";
            this.statusLabel.Location = new Point(50, 29);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new Size(500, 12);
            this.statusLabel.TabIndex = 3;
            this.logCaptionLabel.AutoSize = true;
            this.logCaptionLabel.Location = new Point(14, 47);
            this.logCaptionLabel.Name = "logCaptionLabel";
            this.logCaptionLabel.Size = new Size(29, 12);
            this.logCaptionLabel.TabIndex = 4;
            this.logCaptionLabel.Text = "Log:";
            this.logLabel.Location = new Point(50, 47);
            this.logLabel.Name = "logLabel";
            this.logLabel.Size = new Size(500, 12);
            this.logLabel.TabIndex = 5;
            this.loggerGroupBox.Controls.Add(this.logOutputLabel);
            this.loggerGroupBox.Controls.Add(this.logLabel);
            this.loggerGroupBox.Controls.Add(this.logCaptionLabel);
            this.loggerGroupBox.Controls.Add(this.statusLabel);
            this.loggerGroupBox.Controls.Add(this.statusCaptionLabel);
            this.loggerGroupBox.Controls.Add(this.runningLabel);
            this.loggerGroupBox.Location = new Point(12, 140);
            this.loggerGroupBox.Name = "loggerGroupBox";
            this.loggerGroupBox.Size = new Size(578, 259);
            this.loggerGroupBox.TabStop = false;
            this.loggerGroupBox.Text = "Logger";
            this.logOutputLabel.ForeColor = Color.White;
            this.logOutputLabel.Location = new Point(14, 65);
            this.logOutputLabel.Name = "logOutputLabel";
            this.logOutputLabel.Size = new Size(548, 179);
            this.logOutputLabel.TabIndex = 5;
            this.runningLabel.AutoSize = true;
            this.runningLabel.Location = new Point(50, 11);
            this.runningLabel.Name = "runningLabel";
            this.runningLabel.Size = new Size(89, 12);
            this.runningLabel.TabIndex = 2;
            this.runningLabel.Text = "Server Running";
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.helpLabel, this.hideLabel });
            this.toolStrip.Location = new Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new Size(602, 31);
            this.toolStrip.TabIndex = 6;
            this.helpLabel.ImageTransparentColor = Color.Magenta;
            this.helpLabel.Name = "helpLabel";
            this.helpLabel.Size = new Size(44, 28);
            this.helpLabel.Text = "Help";
            this.helpLabel.Click += new EventHandler(this.HelpLabel_Click);
            this.hideLabel.ImageTransparentColor = Color.Magenta;
            this.hideLabel.Name = "hideLabel";
            this.hideLabel.Size = new Size(32, 28);
            this.hideLabel.Text = "Hide";
            this.showAtStartupCheckBox.Dock = DockStyle.Bottom;
            this.showAtStartupCheckBox.Location = new Point(0, 405);
            this.showAtStartupCheckBox.Name = "showAtStartupCheckBox";
            this.showAtStartupCheckBox.Size = new Size(602, 27);
            this.showAtStartupCheckBox.TabIndex = 7;
            this.showAtStartupCheckBox.Text = "Show this form at startup";
            base.AutoScaleDimensions = new SizeF(7F, 14F);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(602, 432);
            base.Controls.Add(this.showAtStartupCheckBox);
            base.Controls.Add(this.toolStrip);
            base.Controls.Add(this.loggerGroupBox);
            this.Font = new System.Drawing.Font("SimSun", 9F, FontStyle.Regular, GraphicsUnit.Point, 1);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "ServerForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SOLTADEX Server";
            base.FormClosing += new FormClosingEventHandler(this.LoggerForm_FormClosing);
            base.MouseDoubleClick += new MouseEventHandler(this.ServerForm_MouseDoubleClick);
            this.contextMenuStrip.ResumeLayout(false);
            this.loggerGroupBox.ResumeLayout(false);
            this.loggerGroupBox.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
		}
        #endregion
	}
}
