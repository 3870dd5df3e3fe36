/*
 * Connects a whiteboard panel to the shared whiteboard group named by a target user ID and keeps
 * the panel's drawing in step with it. BeginConnect records that ID and moves the rest to a
 * background task. There, OnConnectionCreated joins the group and routes incoming broadcasts and
 * server work messages to a broadcaster. LoadContent then fetches the whole work, hands it to the
 * broadcaster, displayer and panel, and raises ConnectEnded. The volatile isLoading and loadState
 * flags are shared between the caller's thread and that task, and BeginConnect checks them before
 * starting. DoDisconnect undoes the group wiring, and Dispose marks the connector disposed so
 * later BeginConnect calls return.
 */
using ESBasic;
using ESBasic.Loggers;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SOLTADEX.Passive.WhiteBoard
{
	public class DynamicWhiteBoardConnector : IDisposable
	{
		private IWhiteBoardPanel panel;

		/// <summary>
		/// The work fetched in LoadContent; it is null until the first successful load, which is
		/// why GetPageCount and DrawPage check it.
		/// </summary>
		private Paint.Work work;

		/// <summary>
		/// A new displayer is built for each connection in OnConnectionCreated; it fetches the
		/// initial work and bridges that work's events.
		/// </summary>
		private Paint.WBOutter currentDisplayer;

		private Multimedia.MultimediaSession multimediaManager;

		/// <summary>
		/// Set only after the channel check passes; DoDisconnect reads null here as nothing to tear
		/// down.
		/// </summary>
		private Signaling.MultimediaClient connection;

		/// <summary>
		/// Applies the group's edits that the other members broadcast, and hands the whole work the
		/// server sends back to currentDisplayer.
		/// </summary>
		private PaintSync.PaintWorkBroadcaster broadcaster;

		private IAgileLogger logger;

		/// <summary>
		/// Set once by Dispose; after that BeginConnect returns at once.
		/// </summary>
		private bool disposed;

		private bool isFirstPaint;

		private SoltadexImage customizedBackground;

		/// <summary>
		/// Serves both as the name of the group joined and quit and as the peer ID passed with
		/// every raised event.
		/// </summary>
		internal string destUserId;

		/// <summary>
		/// Written on the background task and read by Connected on any thread; only Loaded counts
		/// as connected.
		/// </summary>
		private volatile LoadState loadState;

		/// <summary>
		/// Stays true from BeginConnect until OnConnectionCreated fails or LoadContent ends, by
		/// success or by timeout.
		/// </summary>
		private volatile bool isLoading;

		/// <summary>
		/// Seconds, per the property description; defaults to 30.
		/// </summary>
		private int timeout4LoadContent;

		private Size pageSize;

		private SoltadexImage backImageOfPage;

		private bool autoReconnect;

		private Point coursewareImageLocation;

		private bool lazyLoadCoursewareImage;

		private IVideoConnector backVideoConnector;

		public event CbGeneric<ISysRender> DrawCustomizedBackground;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DynamicWhiteBoardConnector(IWhiteBoardPanel panel)
		{
			this.panel = panel;
			// This is replaced in BeginConnect by the manager's logger when that is not null.
			this.logger = new EmptyAgileLogger();
			this.timeout4LoadContent = 30;
			this.pageSize = new Size(800, 600);
			this.lazyLoadCoursewareImage = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PaintPanel(ISysRender render)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshPanel()
		{
			// Broadcasts can still arrive after the panel is disposed, and such a panel is not
			// refreshed.
			if (!this.panel.IsDisposed)
			{
				this.panel.RefreshWhiteboard();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnConnectEnded(string peerUserID, ConnectResult res)
		{
			if (this.ConnectEnded != null)
			{
				this.ConnectEnded(peerUserID, res);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAutoReconnectStart(string peerUserID)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAutoReconnectSucceed(string peerUserID)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDisconnected(string peerUserID, ConnectorDisconnectedType t)
		{
			if (this.Disconnected != null)
			{
				this.Disconnected(peerUserID, t);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAutoReconnectFailed(string peerUserID, ConnectResult res)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnWorkChanged()
		{
			this.RefreshPanel();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCoursewareReceived(string devID, CoursewareInfo frame)
		{
			// The courseware is an image in the group's folder under the coursewares root; it
			// becomes the current page's background, and the server is told it is loaded.
			string path = this.multimediaManager.CoursewaresRootPath + devID + ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar().ToString() + frame.FileName;
			if (!System.IO.File.Exists(path))
			{
				return;
			}
			Image image = Image.FromFile(path);
			// Only the current page's background is replaced; other pages keep theirs.
			this.work.CurrentPage.BackImage = new SoltadexImage { Target = image, Size = image.Size };
			this.connection.SendCoursewareLoaded(devID, frame.FileName);
			this.OnWorkChanged();
		}

		/// <summary>
		/// Tag 1 names the courseware the group's page shows, whoever opened it.
		/// </summary>
		private void OnTagChanged(Paint.IWork sender, int tagType, string tag, bool local)
		{
			if (tagType == 1)
			{
				// The tag is parsed into a file info, and its FileNameOrUrl becomes the file name
				// looked up under destUserId's folder.
				this.OnCoursewareReceived(this.destUserId, new CoursewareInfo(new SOLTADEX.Contracts.CurrentCoursewareFileInfo(tag).FileNameOrUrl));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTick(object sender, EventArgs e)
		{
		}

		[Description("当连接目标多媒体设备的尝试（由BeginConnect发起）结束时，触发此事件。事件参数说明了连接的结果。")]
		[Category("SOLTADEX")]
		public event CbGeneric<string, ConnectResult> ConnectEnded;

		[Category("SOLTADEX")]
		[Description("当与目标多媒体设备的连接断开时，触发该事件。")]
		public event CbGeneric<string, ConnectorDisconnectedType> Disconnected;

		[Description("在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。")]
		[Category("SOLTADEX")]
		public event CbGeneric<string> AutoReconnectStart;

		[Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。")]
		[Category("SOLTADEX")]
		public event CbGeneric<string> AutoReconnectSucceed;

		[Category("SOLTADEX")]
		[Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。")]
		public event CbGeneric<string, ConnectResult> AutoReconnectFailed;

		[Description("设备主人的UserID")]
		[Category("SOLTADEX")]
		public string OwnerID
		{
			// This is the ID from the last BeginConnect that passed its checks, or null before one
			// has.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.destUserId; }
		}

		[Category("SOLTADEX")]
		[Description("目标多媒体设备的类型。")]
		public MultimediaDeviceType MultimediaDeviceType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return MultimediaDeviceType.WhiteBoard; }
		}

		[Category("SOLTADEX")]
		[Description("与目标设备是否已连接？")]
		public bool Connected
		{
			// While the initial fetch is in progress, loadState is Loading, so this reports false.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.loadState == LoadState.Loaded; }
		}

		[Description("是否实时统计接收到的来自Owner端的帧数据。")]
		[Category("SOLTADEX")]
		public bool RecordRTParameters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetMultimediaManager(IMultimediaManager mgr)
		{
			// The cast accepts only a MultimediaSession; any other IMultimediaManager throws
			// InvalidCastException.
			this.multimediaManager = (Multimedia.MultimediaSession)mgr;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BeginConnect(string destUserID)
		{
			if (this.multimediaManager == null)
			{
				// The manager is set here even when the checks below then return early.
				this.multimediaManager = (Multimedia.MultimediaSession)MultimediaManagerFactory.GetSingleton();
			}
			// An attempt already in flight or a connected board is left as it is.
			if (this.disposed || this.isLoading || this.Connected)
			{
				return;
			}
			// Setting this before the task starts makes a second call in the meantime return.
			this.isLoading = true;
			this.destUserId = destUserID;
			this.logger = this.multimediaManager.GetLogger() ?? this.logger;
			Signaling.MultimediaClient client = this.multimediaManager.GetDeviceClient(MultimediaDeviceType.WhiteBoard);
			// Channel setup and the blocking content load run on a thread-pool task, so
			// ConnectEnded is raised from that task and not from the caller's thread.
			Task.Run(() => this.OnConnectionCreated(client));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnConnectionCreated(Signaling.MultimediaClient conn)
		{
			// A missing client or an unconnected channel ends the attempt with ChannelUnavailable.
			// In that case connection stays null and loadState is unchanged.
			if (conn == null || !conn.GetChannelClient().Connected)
			{
				this.isLoading = false;
				this.OnConnectEnded(this.destUserId, ConnectResult.ChannelUnavailable);
				return;
			}
			this.connection = conn;
			// The group's members get each other's edits: the board is the group named destUserId.
			GroupMessaging.GroupChatClient group = (GroupMessaging.GroupChatClient)conn.GetBroadcaster();
			// The broadcaster and the displayer are given this same instance, so both read message
			// types from one set.
			Paint.WBBroadcastTypes types = new Paint.WBBroadcastTypes(Paint.WBBroadcastTypes.StartKey);
			this.broadcaster = new PaintSync.PaintWorkBroadcaster(types, conn.GetInfoTypes().GetWhiteboardWork);
			this.currentDisplayer = new Paint.WBOutter(types, conn.GetChannelClient().GetMessenger(), group, this.destUserId, this.broadcaster);
			this.currentDisplayer.Timeout4LoadContent = this.timeout4LoadContent;
			// Group broadcasts go through OnBroadcastReceived, which filters by group and
			// refreshes the panel.
			group.BroadcastReceived += this.OnBroadcastReceived;
			// Server work messages go straight to the broadcaster, without the group filter or a
			// panel refresh.
			conn.AddWhiteBoardWorkHandler(this.broadcaster.BroadcastWork);
			// The handlers are attached before joining, so broadcasts arriving right after the
			// join are handled.
			group.JoinGroup(this.destUserId);
			this.LoadContent();
		}

		private void OnBroadcastReceived(string broadcasterID, string groupID, int informationType, byte[] content)
		{
			// Broadcasts for any other group on the same client are ignored.
			if (groupID == this.destUserId)
			{
				this.broadcaster.BroadcastWork(broadcasterID, informationType, content);
				this.OnWorkChanged();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadContent()
		{
			this.loadState = LoadState.Loading;
			try
			{
				// The whole work drawn so far, from the server; the group's later edits go to it.
				this.work = this.currentDisplayer.LoadContent(this.connection.GetInfoTypes().GetWhiteboardWork);
			}
			catch (TimeoutException)
			{
				// Both flags are reset so BeginConnect can try again; the group stays joined and
				// its handlers stay attached.
				this.loadState = LoadState.None;
				this.isLoading = false;
				this.OnConnectEnded(this.destUserId, ConnectResult.Timeout);
				return;
			}
			// A work whose current page was never set shows its first.
			if (this.work.CurrentPageIndex < 0)
			{
				this.work.SetCurrentPage(0, false);
			}
			this.work.SubscribePageEvent();
			this.work.SubscribeViewEventInPage();
			this.broadcaster.SetWork(this.work, this.panel.WorkSpaceDevice);
			this.currentDisplayer.InitializeEventBridge(this.work);
			// Connected becomes true here, before the panel is set up and before ConnectEnded is
			// raised.
			this.loadState = LoadState.Loaded;
			this.isLoading = false;
			this.panel.Initialize4CoursewarePanel();
			this.panel.SetWork4CoursewarePanel(this.destUserId, this.work);
			this.work.TagChanged += this.OnTagChanged;
			this.panel.ChangeWhiteBoardState(this.work.CurrentPage, true);
			this.OnConnectEnded(this.destUserId, ConnectResult.Succeed);
			// A tag 1 already present on the loaded work raised no TagChanged before the
			// subscription above, so it is applied here by hand.
			string courseware = this.work.GetTag(1);
			if (courseware != null)
			{
				this.OnTagChanged(this.work, 1, courseware, false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnViewCountChanged(int oldViewCount, bool isConnected)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetDeviceID(string destUserID)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnViewsChanged(int resID, System.Collections.Generic.List<string> viewIDs)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnConnectionClosed(Signaling.MultimediaClient conn)
		{
			// This reverses the wiring from OnConnectionCreated: it detaches the broadcast
			// handler, removes the work handler, then quits the group.
			GroupMessaging.GroupChatClient group = (GroupMessaging.GroupChatClient)conn.GetBroadcaster();
			group.BroadcastReceived -= this.OnBroadcastReceived;
			// A fresh delegate over the same method and target compares equal, so this removes the
			// handler added earlier.
			conn.RemoveWhiteBoardWorkHandler(this.broadcaster.BroadcastWork);
			group.QuitGroup(this.destUserId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Disconnect()
		{
			this.DoDisconnect(ConnectorDisconnectedType.GuestActiveDisconnect);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DoDisconnect(ConnectorDisconnectedType t)
		{
			// After the first call the connection is null, so repeated calls (Disconnect, then
			// Dispose) raise Disconnected only once.
			if (this.connection == null)
			{
				return;
			}
			this.OnConnectionClosed(this.connection);
			this.connection = null;
			// The work is kept, so CurrentWork, GetPageCount and DrawPage still use the last
			// loaded work after a disconnect.
			this.loadState = LoadState.None;
			// Passing a null page with false takes the panel out of its whiteboard state.
			this.panel.ChangeWhiteBoardState(null, false);
			this.OnDisconnected(this.destUserId, t);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetChannelQuality()
		{
			return 0;
		}

		[Description("初始加载白板内容时的超时，单位：秒。")]
		[Category("SOLTADEX")]
		public int Timeout4LoadContent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.timeout4LoadContent; }
			// A new value is copied to the displayer only when the next connection is created.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.timeout4LoadContent = value; }
		}

		[Category("SOLTADEX")]
		[Description("白板页的尺寸。")]
		public Size PageSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.pageSize; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.pageSize = value; }
		}

		[Description("白板页的背景图片（在不使用课件功能的前提下才有效）。")]
		[Category("SOLTADEX")]
		public SoltadexImage BackImageOfPage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.backImageOfPage; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.backImageOfPage = value; }
		}

		public SOLTADEX.Paint.IWork CurrentWork
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.work; }
		}

		[Description("在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。")]
		[Category("SOLTADEX")]
		public bool AutoReconnect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.autoReconnect; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.autoReconnect = value; }
		}

		[Category("SOLTADEX")]
		[Description("课件图片的左上角位置。")]
		public Point CoursewareImageLocation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.coursewareImageLocation; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.coursewareImageLocation = value; }
		}

		/// <summary>
		/// The description states the default is true, as the constructor sets it.
		/// </summary>
		[Category("SOLTADEX")]
		[Description("是否启用延迟加载课件图片。默认：true.")]
		public bool LazyLoadCoursewareImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.lazyLoadCoursewareImage; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.lazyLoadCoursewareImage = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetPageCount()
		{
			// Before any work is loaded this returns 0.
			return this.work == null ? 0 : this.work.PageCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetBackVideoConnector(IVideoConnector connector)
		{
			this.backVideoConnector = connector;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnImageReceived(string userID, byte[] imageData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawBackground(ISysRender render)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPage(ISysRender render, int? pageIndex)
		{
			// With no work loaded nothing is drawn. A null pageIndex draws the current page; any
			// other value draws the page from GetPage.
			if (this.work != null)
			{
				(pageIndex == null ? this.work.CurrentPage : this.work.GetPage(pageIndex.Value)).Draw(render);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			if (this.disposed)
			{
				return;
			}
			this.disposed = true;
			// If connected, this also raises Disconnected with GuestActiveDisconnect.
			this.DoDisconnect(ConnectorDisconnectedType.GuestActiveDisconnect);
		}
	}
}
