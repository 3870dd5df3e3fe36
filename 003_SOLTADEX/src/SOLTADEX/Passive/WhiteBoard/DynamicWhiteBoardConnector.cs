using ESBasic;
using ESBasic.Loggers;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Passive.WhiteBoard
{
	/// <summary>
	/// Connects a participant to another user's shared whiteboard and raises connection,
	/// disconnection and reconnection events. It implements IDisposable, so the owner is
	/// responsible for calling Dispose.
	/// </summary>
	public class DynamicWhiteBoardConnector : IDisposable
	{
		private IWhiteBoardPanel panel;

		private Paint.Work work;

		private Paint.WBOutter currentDisplayer;

		private App.Multimedia.MultimediaManager multimediaManager;

		private Connection.PassiveConnection connection;

		private IAgileLogger logger;

		private bool disposed;

		private bool isFirstPaint;

		private SoltadexImage customizedBackground;

		internal string destUserId;

		/// <summary>
		/// Volatile, so a read on any thread sees the most recent write without a lock. This does
		/// not make a read followed by a write atomic.
		/// </summary>
		private volatile LoadState loadState;

		/// <summary>
		/// Volatile for the same reason as loadState. A check-then-set on this flag is still not
		/// atomic.
		/// </summary>
		private volatile bool isLoading;

		/// <summary>
		/// The value is in seconds, per the Timeout4LoadContent description.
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
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PaintPanel(ISysRender render)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshPanel()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnConnectEnded(string peerUserID, ConnectResult res)
		{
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
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAutoReconnectFailed(string peerUserID, ConnectResult res)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnWorkChanged()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCoursewareReceived(string devID, CoursewareInfo frame)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The Description and Category attributes only affect how the designer's property grid
		/// shows this member. They have no effect at run time.
		/// </summary>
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
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}

		[Category("SOLTADEX")]
		[Description("目标多媒体设备的类型。")]
		public MultimediaDeviceType MultimediaDeviceType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}

		[Category("SOLTADEX")]
		[Description("与目标设备是否已连接？")]
		public bool Connected
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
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
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BeginConnect(string destUserID)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnConnectionCreated(Connection.PassiveConnection conn)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadContent()
		{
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
		private void OnConnectionClosed(Connection.PassiveConnection conn)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Disconnect()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DoDisconnect(ConnectorDisconnectedType t)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetChannelQuality()
		{
			return 0;
		}

		/// <summary>
		/// The setter stores the value unchecked, so zero or a negative number is accepted as is.
		/// </summary>
		[Description("初始加载白板内容时的超时，单位：秒。")]
		[Category("SOLTADEX")]
		public int Timeout4LoadContent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.timeout4LoadContent; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.timeout4LoadContent = value; }
		}

		/// <summary>
		/// The setter stores the size unchecked, so an empty or negative size is accepted.
		/// </summary>
		[Category("SOLTADEX")]
		[Description("白板页的尺寸。")]
		public Size PageSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.pageSize; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.pageSize = value; }
		}

		/// <summary>
		/// Per its description, this image applies only when courseware is not in use. A courseware
		/// image takes its place otherwise.
		/// </summary>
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
			get;
		}

		/// <summary>
		/// Per its description, this covers drops caused by either side going offline. The
		/// AutoReconnect events are described as firing only while this is true.
		/// </summary>
		[Description("在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。")]
		[Category("SOLTADEX")]
		public bool AutoReconnect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.autoReconnect; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.autoReconnect = value; }
		}

		/// <summary>
		/// Gives the top-left corner where the courseware image is drawn. The value is stored
		/// unchecked, so it may lie outside the page.
		/// </summary>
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
		/// The description states the default is true. The constructor body shown sets nothing, so
		/// the field starts as false unless it is assigned elsewhere.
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
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetBackVideoConnector(IVideoConnector connector)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnImageReceived(string userID, byte[] imageData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawBackground(ISysRender render)
		{
		}

		/// <summary>
		/// A null pageIndex is a separate case from any page number.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawPage(ISysRender render, int? pageIndex)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
		}
	}
}
