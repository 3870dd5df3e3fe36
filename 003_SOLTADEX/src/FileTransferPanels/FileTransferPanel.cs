/*
 * Shows one row per active file transfer of a FileTransferSession and re-raises the session's send
 * and receive events as simpler per-file events for the host. BindSession must be called before
 * any transfer event can arrive: it stores the session and an optional app filter and subscribes
 * the panel's handlers, which are unsubscribed when the panel is disposed. Most handlers first
 * switch to the UI thread, then filter through IsOwnTransfer and reach rows through GetItem, which
 * creates a row the first time a transfer is seen. Rows are kept both in flowLayoutPanel and in
 * itemManager, keyed by transfer id, and completion or disruption removes them from both. A cycle
 * engine repeatedly calls EngineAction to refresh every shown row.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FileTransferPanels
{
	/// <summary>
	/// Panel that shows the file transfers of a session.
	/// </summary>
	internal class FileTransferPanel : System.Windows.Forms.UserControl, ESBasic.Threading.Engines.IEngineActor, IFileTransferSink
    {
        public FileTransferPanel()
        {
            this.itemManager = new ESBasic.ObjectManagement.Managers.ObjectManager<string, FileTransferItem>();
			this.components = null;
			this.InitializeComponent();

			// The engine gets this panel as its IEngineActor, so EngineAction runs on its cycle
			// until the Disposed handler attached by BindSession stops it.
			this.cycleEngine = new ESBasic.Threading.Engines.AgileCycleEngine(this);
			this.cycleEngine.DetectSpanInSecs = 1;
            this.cycleEngine.Start();

            // Every public event starts with an empty handler, so the handlers below raise them
            // without a null check even when the host subscribes to none.
            this.FileResumedTransStarted += delegate { };
			this.FileTransCompleted += new ESBasic.CbGeneric<string, bool>(delegate { });
			this.FileTransDisruptted += new ESBasic.CbGeneric<string, bool, DisruptionReason>(delegate { });
			this.FileTransStarted += new ESBasic.CbGeneric<string, bool>(delegate { });
			this.AllTaskFinished += delegate { };
		}

		/// <summary>
		/// The bool is true when a sent transfer resumes and false when a received one does, as set
		/// by OnSendResumed and OnReceiveResumed.
		/// </summary>
		public event ESBasic.CbGeneric<string, bool> FileResumedTransStarted;
		
		public event ESBasic.CbGeneric<string, bool> FileTransCompleted;
		/// <summary>
		/// Carries the file name, whether the local side is the sender, and the reason passed on
		/// from the session.
		/// </summary>
		public event ESBasic.CbGeneric<string, bool, DisruptionReason> FileTransDisruptted;
		
		public event ESBasic.CbGeneric<string, bool> FileTransStarted;
		/// <summary>
		/// Raised by flowLayoutPanel_ControlRemoved each time the last row is removed, so it can
		/// fire more than once for one session.
		/// </summary>
		public event ESBasic.CbSimple AllTaskFinished;

		/// <summary>
		/// Binds the session. When appID is not null, only the transfers of that app are shown.
		/// </summary>
		/// <param name="appID"></param>
		/// <param name="app"></param>
		public void BindSession(string appID, FileTransferSession app)
		{
			// A null appID means no filtering: IsOwnTransfer then accepts every transfer the
			// session knows.
			this.appID = appID;
			this.session = app;

			app.FileSendingEvents.FileTransCompleted += new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnSendCompleted);
			app.FileSendingEvents.FileTransDisruptted += new ESBasic.CbGeneric<FileTransferEventArgs, DisruptionReason>(this.OnSendDisrupted);
			app.FileSendingEvents.FileTransProgress += new FileTransProgressHandler(this.OnSendProgress);
			app.FileSendingEvents.FileResumedTransStarted += new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnSendResumed);
			app.FileReceivingEvents.FileResumedTransStarted += new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnReceiveResumed);
			app.FileReceivingEvents.FileTransCompleted += new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnReceiveCompleted);
			app.FileReceivingEvents.FileTransDisruptted += new ESBasic.CbGeneric<FileTransferEventArgs, DisruptionReason>(this.OnReceiveDisrupted);
            app.FileReceivingEvents.FileTransProgress += new FileTransProgressHandler(this.OnReceiveProgress);

			// Removing new delegate instances works because delegate equality compares target and
			// method, so each -= detaches the handler added above.
			this.Disposed += new EventHandler(delegate
				{
                    this.cycleEngine.Stop();

                    app.FileSendingEvents.FileTransCompleted -= new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnSendCompleted);
                    app.FileSendingEvents.FileTransDisruptted -= new ESBasic.CbGeneric<FileTransferEventArgs, DisruptionReason>(this.OnSendDisrupted);
                    app.FileSendingEvents.FileTransProgress -= new FileTransProgressHandler(this.OnSendProgress);
                    app.FileSendingEvents.FileResumedTransStarted -= new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnSendResumed);
                    app.FileReceivingEvents.FileResumedTransStarted -= new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnReceiveResumed);
                    app.FileReceivingEvents.FileTransCompleted -= new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnReceiveCompleted);
                    app.FileReceivingEvents.FileTransDisruptted -= new ESBasic.CbGeneric<FileTransferEventArgs, DisruptionReason>(this.OnReceiveDisrupted);
                    app.FileReceivingEvents.FileTransProgress -= new FileTransProgressHandler(this.OnReceiveProgress);
                });
		}

		private void OnReceiveResumed(FileTransferEventArgs info)
		{
			// Session events may arrive on another thread; Invoke re-enters this method on the UI
			// thread with the same argument, and the return keeps the body from also running on
			// the calling thread.
			if (this.InvokeRequired)
			{
				this.Invoke(new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnReceiveResumed), info);
				return;
			}

			// Unlike the other handlers, this one filters only by app id and neither creates nor
			// touches a row; it only reports the resume.
			if (this.appID != null && info.GetAppID() != this.appID)
			{
				return;
			}
			this.FileResumedTransStarted(info.GetFileName(), false);
		}

		private void OnSendResumed(FileTransferEventArgs info)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnSendResumed), info);
				return;
			}

			if (!this.IsOwnTransfer(info.GetTransferID()))
			{
				return;
			}

            // GetItem creates the row if it is not shown yet, so a resume can be what first makes
            // a sent transfer visible, raising FileTransStarted before FileResumedTransStarted.
            FileTransferItem box = GetItem(info.GetTransferID());
			if (box != null)
			{
				this.FileResumedTransStarted(info.GetFileName(), true);
			}
		}
	

		public bool IsFileTransfering
		{
			// True while at least one row is shown; rows leave the panel on completion or
			// disruption.
			get {return this.flowLayoutPanel.Controls.Count > 0;}
		}
		

		private void OnReceiveProgress(string id, ulong sent, ulong total)
		{
			if (!this.IsOwnTransfer(id))
			{
				return;
			}

            // The progress handlers do not check InvokeRequired: only AddItem, reached through
            // GetItem, switches to the UI thread, and SetProgress runs on whatever thread raised
            // the event.
            FileTransferItem box = GetItem(id);
			if (box != null)
			{
				box.SetProgress(sent, total);
			}
		}

		private void OnReceiveDisrupted(FileTransferEventArgs info, DisruptionReason reason)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new ESBasic.CbGeneric<FileTransferEventArgs, DisruptionReason>(this.OnReceiveDisrupted), info, reason);
				return;
			}
			
			if (!this.IsOwnTransfer(info.GetTransferID()))
			{
				return;
			}
			
			// If the transfer had no row yet but the session still knows it, GetItem adds one
			// here, so the host sees FileTransStarted immediately followed by FileTransDisruptted.
			FileTransferItem box = GetItem(info.GetTransferID());
			if (box != null)
			{
				// Remove raises ControlRemoved synchronously, so AllTaskFinished fires for the
				// last row before FileTransDisruptted is raised below.
				this.flowLayoutPanel.Controls.Remove(box);
                this.itemManager.Remove(info.GetTransferID());
				this.FileTransDisruptted(info.GetFileName(), info.IsSender(), reason);
			}
		}

		private void OnReceiveCompleted(FileTransferEventArgs info)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnReceiveCompleted), info);
				return;
			}
			
			if (!this.IsOwnTransfer(info.GetTransferID()))
			{
				return;
			}
			
			FileTransferItem box = GetItem(info.GetTransferID());
			if (box != null)
			{
				this.flowLayoutPanel.Controls.Remove(box);
                this.itemManager.Remove(info.GetTransferID());
				this.FileTransCompleted(info.GetFileName(), info.IsSender());
			}
		}
		
		private void OnSendProgress(string id, ulong sent, ulong total)
		{
			if (!this.IsOwnTransfer(id))
			{
				return;
			}

            FileTransferItem box = GetItem(id);
			if (box != null)
			{
				box.SetProgress(sent, total);
			}
		}

		private void OnSendDisrupted(FileTransferEventArgs info, DisruptionReason reason)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new ESBasic.CbGeneric<FileTransferEventArgs, DisruptionReason>(this.OnSendDisrupted), info, reason);
				return;
			}
			
			if (!this.IsOwnTransfer(info.GetTransferID()))
			{
				return;
			}
			
			FileTransferItem box = GetItem(info.GetTransferID());
			if (box != null)
			{
				this.flowLayoutPanel.Controls.Remove(box);
                this.itemManager.Remove(info.GetTransferID());
				this.FileTransDisruptted(info.GetFileName(), info.IsSender(), reason);
			}
		}

		private void OnSendCompleted(FileTransferEventArgs info)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new ESBasic.CbGeneric<FileTransferEventArgs>(this.OnSendCompleted), info);
				return;
			}
			
			if (!this.IsOwnTransfer(info.GetTransferID()))
			{
				return;
			}
			
			FileTransferItem box = GetItem(info.GetTransferID());
			if (box != null)
			{
				// The order is the same as in the receive handlers: the row leaves the panel,
				// which may raise AllTaskFinished, then the manager, then the host is told.
				this.flowLayoutPanel.Controls.Remove(box);
                this.itemManager.Remove(info.GetTransferID());
				this.FileTransCompleted(info.GetFileName(), info.IsSender());
			}
		}

		/// <summary>
		/// Gets the item of the transfer, adding it when it is not shown yet.
		/// </summary>
        private FileTransferItem GetItem(string id)
		{
            // After disposal no row is created or returned, and every caller treats null as a
            // reason to ignore the event.
            if (this.IsDisposed)
            {
                return null;
            }

            FileTransferItem box = this.itemManager.Get(id);
			if (box == null)
			{
				// AddItem adds nothing when the session has no info for the id, so this second
				// lookup can still return null.
				this.AddItem(id);
                box = this.itemManager.Get(id);
			}

			return box;
		}

		private void AddItem(string id)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new ESBasic.CbGeneric<string>(this.AddItem), id);
				return;
			}
			
			// The session is the only source of row data; an id it does not know produces no row
			// and no FileTransStarted.
			FileTransferEventArgs info = this.session.GetTransferInfo(id);
            if (info == null)
            {
                return;
            }


            FileTransferItem box = new FileTransferItem();
            // A cancel request from the row is forwarded to the session by OnItemCanceled.
            box.FileCanceled += this.OnItemCanceled;
            box.Initialize(info);

			this.flowLayoutPanel.Controls.Add(box);
			this.itemManager.Add(id, box);
			// FileTransStarted is raised only here, once per row created, whichever session event
			// caused the row to be created.
			this.FileTransStarted(info.GetFileName(), info.IsSender());
		}

        private void OnItemCanceled(FileTransferItem box, string FileDownloadID, bool isLocal)
		{

            // Cancels the session transfer by the id that the row reports.
            this.session.CancelTransfer(FileDownloadID);// 停止继续传送
		}

		/// <summary>
		/// Whether the transfer belongs to the bound app.
		/// </summary>
		private bool IsOwnTransfer(string id)
		{
            // A shown row proves the transfer already passed the filter, so the session lookup is
            // skipped.
            if (this.itemManager.Contains(id))
            {
                return true;
            }

			FileTransferEventArgs info = this.session.GetTransferInfo(id);
			if (info == null)
			{
				return false;
			}

			// Example: with appID "A", a transfer whose info reports app "B" is rejected, and no
			// row is ever created for it.
			if (this.appID == null || info.GetAppID() == this.appID)
			{
				return true;
			}
		
			return false;
		}

		private void flowLayoutPanel_ControlRemoved(object sender, System.Windows.Forms.ControlEventArgs e)
		{
			// Checked after every removal; a count of zero means the last shown transfer has
			// ended.
			if (this.flowLayoutPanel.Controls.Count == 0)
			{
				this.AllTaskFinished();
			}
		}

		public bool EngineAction()
		{
			try
			{
				// Refreshes every shown row on each cycle; any exception ends the pass silently,
				// and true is returned either way.
				foreach (FileTransferItem box in this.itemManager.GetAll())
				{
                    box.RefreshState();
				}
			}
			catch
			{
			}
			return true;
		}

		#region 释放资源
		
		protected override void Dispose(bool disposing)
{
    // The constructor and InitializeComponent leave components null, so normally only base.Dispose
    // runs here; that base call raises the Disposed event which stops the cycle engine.
    if (disposing && components != null)
    {
        components.Dispose();            
    }
    base.Dispose(disposing);
}
		#region FileTransferPanel

        /// <summary>
        /// Builds the single docked FlowLayoutPanel that holds the rows and wires its
        /// ControlRemoved event, which drives AllTaskFinished.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.flowLayoutPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = ResourceStrings.GetString("ZgBsAG8AdwBMAGEAeQBvAHUAdABQAGEAbgBlAGwAMQA=");
            this.flowLayoutPanel.Size = new System.Drawing.Size(192, 193);
            this.flowLayoutPanel.TabIndex = 3;
            this.flowLayoutPanel.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.flowLayoutPanel_ControlRemoved);
            // 
            // FileTransferPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel);
            this.Name = ResourceStrings.GetString("");
            this.Size = new System.Drawing.Size(192, 193);
            this.ResumeLayout(false);
        }

		#endregion
		#endregion
		/// <summary>
		/// Items of the shown transfers by transfer id.
		/// </summary>
		private ESBasic.ObjectManagement.Managers.ObjectManager<string, FileTransferItem> itemManager;
		/// <summary>
		/// Set by BindSession; the handlers and AddItem call into it, so BindSession must come
		/// first.
		/// </summary>
		private FileTransferSession session;
		private string appID;
		/// <summary>
		/// Drives EngineAction once per detect span; it is stopped when the panel is disposed after
		/// BindSession.
		/// </summary>
		private ESBasic.Threading.Engines.AgileCycleEngine cycleEngine;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
	}
	


}
