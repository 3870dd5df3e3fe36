/*
 * A WinForms user control that hosts a whiteboard by wrapping one DynamicWhiteBoardConnector
 * (core) and binding both child controls from InitializeComponent, the ViewEditor and the
 * CoursewareManagePanel, to it. The constructor builds core, lays out the children, binds them,
 * and subscribes forwarders so that each core event is raised again on this control with the same
 * arguments. Most members pass straight through to core, to core.Canvas, to core.WorkSpaceManager
 * or to the courseware panel. A few setters (PageSize, ZoomFactor, CoursewareImageLocation,
 * LazyLoadCoursewareImage) also keep a local copy that their getters return instead of reading
 * back. Destructive page actions ask for confirmation in a WPF MessageBox first, and two panel
 * callbacks marshal their work onto the control's UI thread with Invoke.
 */
using SOLTADEX.Passive;
using SOLTADEX.Passive.WhiteBoard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace SOLTADEX.Windows
{
    /// <summary>
    /// WhiteBoardConnector
    /// </summary>
    public partial class WhiteBoardConnector : UserControl, IWhiteBoardConnector
    {
        /// <summary>
        /// The single connector behind this control. It is created in the constructor before any
        /// child is bound to it, and it is disposed in Dispose(bool).
        /// </summary>
        DynamicWhiteBoardConnector core;
        /// <summary>
        /// Written only by BeginConnect, before the connect call is passed to core. It is internal,
        /// so other types in the assembly can read the last requested target.
        /// </summary>
        internal string connectTargetUserId;
        /// <summary>
        /// Cached copy returned by PageSize. It stays Size.Empty until the setter runs, whatever
        /// size the view editor itself is using.
        /// </summary>
        private Size pageSize;
        /// <summary>
        /// Cached copy returned by ZoomFactor. It holds its type's default until the setter also
        /// pushes a value to core.ZoomFactor.
        /// </summary>
        private WhiteBoardZoomFactor zoomFactor;
        /// <summary>
        /// Cached copy returned by CoursewareImageLocation, mirrored into
        /// core.OffsetOfCoursewareImage by the setter.
        /// </summary>
        private Point coursewareImageLocation;
        /// <summary>
        /// Starts true, but the value reaches core.LazyLoadCoursewareImage only when the
        /// LazyLoadCoursewareImage setter runs. Until then the getter reports this field rather
        /// than core's state.
        /// </summary>
        private bool lazyLoadCoursewareImage = true;

        /// <summary>
        /// 绘画前事件
        /// </summary>
        public event ESBasic.CbGeneric<SOLTADEX.Passive.ISysRender> DrawFirst = delegate { };

        /// <summary>
        /// 当连接目标多媒体设备的尝试（由BeginConnect发起）结束时，触发此事件。事件参数说明了连接的结果。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当连接目标多媒体设备的尝试（由BeginConnect发起）结束时，触发此事件。事件参数说明了连接的结果。")]
        public event ESBasic.CbGeneric<string, ConnectResult> ConnectEnded = delegate { };

        /// <summary>
        /// 当与目标多媒体设备的连接断开时，触发该事件。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("当与目标多媒体设备的连接断开时，触发该事件。")]
        public event ESBasic.CbGeneric<string, ConnectorDisconnectedType> Disconnected = delegate { };

        /// <summary>
        /// 在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。")]
        public event ESBasic.CbGeneric<string> AutoReconnectStart = delegate { };

        /// <summary>
        /// 在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。")]
        public event ESBasic.CbGeneric<string> AutoReconnectSucceed = delegate { };

        /// <summary>
        /// 在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。")]
        public event ESBasic.CbGeneric<string, ConnectResult> AutoReconnectFailed = delegate { };

        /// <summary>
        /// WhiteBoardConnector
        /// </summary>
        public WhiteBoardConnector()
        {
            core = new DynamicWhiteBoardConnector(string.Empty);

            // Creates viewEditor1, splitter1 and coursewareManagePanel1. Those fields are null
            // until this returns, so the binding steps below must come after it.
            this.InitializeComponent();
            this.viewEditor1.BindView(core);
            // The handler is attached after InitializeComponent, so size changes made during
            // layout setup there are not forwarded. Only later resizes of the editor reach
            // core.Canvas.ViewSize.
            this.viewEditor1.Resize += new EventHandler(OnViewEditor1_Resize);
            this.coursewareManagePanel1.BindWorkSpaceView(core);
            
            // Each forwarder re-raises the same arguments on this control's matching event, so
            // hosts subscribe to the control and never touch core directly.
            core.Disconnected += new ESBasic.CbGeneric<string, ConnectorDisconnectedType>(OnCoreDisconnected);
            core.AutoReconnectStart += new ESBasic.CbGeneric<string>(OnAutoReconnectStart);
            core.AutoReconnectSucceed += new ESBasic.CbGeneric<string>(OnAutoReconnectSucceed);
            core.AutoReconnectFailed += new ESBasic.CbGeneric<string, ConnectResult>(OnAutoReconnectFailed);
            core.ConnectEnded += new ESBasic.CbGeneric<string, ConnectResult>(OnCoreConnectEnded);
            core.DrawFirst += new ESBasic.CbGeneric<SOLTADEX.Passive.ISysRender>(OnCoreDrawFirst);
        }
        private void OnCoreDisconnected(string destUserID, ConnectorDisconnectedType disconnectType)
        {
            // The public events are initialized with an empty delegate, so raising them here needs
            // no null check even when the host has no subscribers.
            this.Disconnected(destUserID, disconnectType);
        }
        private void OnAutoReconnectStart(string destUserID)
        {
            this.AutoReconnectStart(destUserID);
        }
        private void OnAutoReconnectSucceed(string destUserID)
        {
            this.AutoReconnectSucceed(destUserID);
        }
        private void OnAutoReconnectFailed(string destUserID, ConnectResult result)
        {
            this.AutoReconnectFailed(destUserID, result);
        }
        private void OnCoreConnectEnded(string userID, ConnectResult result)
        {
            this.ConnectEnded(userID, result);
        }
        private void OnCoreDrawFirst(SOLTADEX.Passive.ISysRender render)
        {
           // The renderer object from core is handed to subscribers unchanged.
           this.DrawFirst(render);
        }

        void OnViewEditor1_Resize(object sender, EventArgs e)
        {
            // Copies the editor control's outer Size, in pixels, into the canvas. For example,
            // with the designer layout the editor is 1000x573, so the canvas gets 1000x573.
            this.core.Canvas.ViewSize = this.viewEditor1.Size;
        }

        #region IMultimediaConnector Members
        /// <summary>
        /// 设备主人的UserID
        /// </summary>
        [Description("设备主人的UserID")]
        [Category("SOLTADEX")]
        public string OwnerID { get { return core.OwnerID; } }

        /// <summary>
        /// 目标多媒体设备的类型。
        /// </summary>
        [Description("目标多媒体设备的类型。")]
        [Category("SOLTADEX")]
        public MultimediaDeviceType MultimediaDeviceType { get { return core.MultimediaDeviceType; } }

        /// <summary>
        /// 与目标设备是否已连接？
        /// </summary>
        [Description("与目标设备是否已连接？")]
        [Category("SOLTADEX")]
        public bool Connected { get { return core.Connected; } }

        /// <summary>
        /// 是否实时统计接收到的来自Owner端的帧数据。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("是否实时统计接收到的来自Owner端的帧数据。")]
        public bool RecordRTParameters
        {
            get
            {
                return core.RecordRTParameters;
            }
            set
            {
                core.RecordRTParameters = value;
            }
        }

        /// <summary>
        /// 设置被该连接器所绑定的多媒体管理器。
        /// </summary>
        public void SetMultimediaManager(SOLTADEX.Passive.IMultimediaManager mgr) { core.SetMultimediaManager(mgr); }

        /// <summary>
        /// 与目标多媒体设备建立连接。
        /// </summary>
        /// <param name="destUserID">目标设备绑定的userID</param>
        public void BeginConnect(string destUserID) { this.connectTargetUserId = destUserID; core.BeginConnect(destUserID); }

        /// <summary>
        /// 断开与目标多媒体设备的连接。
        /// </summary>
        public void Disconnect() { core.Disconnect(); }
        #endregion

        /// <summary>
        /// 获取当前通道（与Owner端的通道）质量。大于等于0，越大越好。建立连接前，该值为-1.
        /// </summary>
        public int GetChannelQuality()
        {
            // Read live from core on every call, so it is not cached.
            return core.QualityOfChannel;
        }

        /// <summary>
        /// 工具栏是否可见。
        /// </summary>
        [Description("工具栏是否可见。")]
        [Category("SOLTADEX")]
        public bool ToolBarVisiable
        {
            // Only Visible counts as true. A panel toolbar set to Hidden elsewhere also reads as
            // false.
            get { return this.coursewareManagePanel1.ToolBarVisibility == System.Windows.Visibility.Visible; }
            set
            {
                // false maps to Collapsed, never to Hidden, so a hidden toolbar takes no layout
                // space.
                this.coursewareManagePanel1.ToolBarVisibility = (value == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            }
        }
        /// <summary>
        /// 初始加载白板内容时的超时，单位：秒。
        /// </summary>
        [Description("初始加载白板内容时的超时，单位：秒。")]
        [Category("SOLTADEX")]
        public int Timeout4LoadContent
        {
            get { return core.Timeout4LoadContent; }
            set { core.Timeout4LoadContent = value; }
        }

        /// <summary>
        /// 在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。
        /// </summary>
        [Description("在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。")]
        [Category("SOLTADEX")]
        public bool AutoReconnect
        {
            get { return core.IsAutoReconnect; }
            set { core.IsAutoReconnect = value; }
        }

        /// <summary>
        /// 仅仅允许查看白板，但是不能进行操作。
        /// </summary>
        [Description("仅仅允许查看白板，但是不能进行操作。")]
        [Category("SOLTADEX")]
        public bool WatchingOnly
        {
            get { return core.IsWatchingOnly; }
            set { core.IsWatchingOnly = value; }
        }
        /// <summary>
        /// 是否为管理员身份。管理员的特殊权限：上传课件、打开课件、删除课件、翻页等。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("是否为管理员身份。管理员的特殊权限：上传课件、打开课件、删除课件、翻页等。")]
        public bool IsManager
        {
            get { return this.coursewareManagePanel1.IsManager; }
            set { this.coursewareManagePanel1.IsManager = value; }
        }

        /// <summary>
        /// 是否需要开启课件功能（前提当IsManager为true时该属性才有效。）？如果不开启课件功能，则Manager只有新建页/删除页 的功能。
        /// </summary>
        [Description("是否需要开启课件功能（前提当IsManager为true时该属性才有效。）？如果不开启课件功能，则Manager只有新建页/删除页 的功能。")]
        [Category("SOLTADEX")]
        public bool CoursewareEnabled
        {
            get { return this.coursewareManagePanel1.CoursewareEnable; }
            set { this.coursewareManagePanel1.CoursewareEnable = value; }
        }
        /// <summary>
        /// 白板页的背景图片（在不使用课件功能的前提下才有效）。
        /// </summary>
        [Description("白板页的背景图片（在不使用课件功能的前提下才有效）。")]
        [Category("SOLTADEX")]
        public Image BackImageOfPage
        {
            get
            {
                return this.viewEditor1.BackImage;
            }
            set { this.viewEditor1.BackImage = value; }
        }


        /// <summary>
        /// 白板页的尺寸。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("白板页的尺寸。")]
        public Size PageSize 
        { 
            get { return this.pageSize; } 
            // The value goes to both the cache and viewEditor1.PageSize, not to core.
            set { this.pageSize = value; this.viewEditor1.PageSize = value; } 
        }
        /// <summary>
        /// 加载课件时，是否将白板页的尺寸自动设定为课件图的尺寸。
        /// </summary>
        [Description("加载课件时，是否将白板页的尺寸自动设定为课件图的尺寸。")]
        [Category("SOLTADEX")]
        public bool AutoAdaptiveCoursewareImageSize 
        {
            get { return core.AutoAdaptiveCoursewareImageSize; }
            set { core.AutoAdaptiveCoursewareImageSize = value; }
        }

        /// <summary>
        /// 右键菜单文字是否使用英语。
        /// </summary>
        [Description("右键菜单文字是否使用英语。")]
        [Category("SOLTADEX")]
        public bool ContextMenuEnglish 
        {
            get { return this.coursewareManagePanel1.ContextMenuEnglish; }
            set { this.coursewareManagePanel1.ContextMenuEnglish = value; }
        }
        /// <summary>
        /// 如果他人新建了一个view，则自动选中该view，并调节滚动条使其在可视区域内。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("如果他人新建了一个view，则自动选中该view，并调节滚动条使其在可视区域内。")]
        public bool FocusOnNewViewByOther 
        {
            get { return this.core.FocusOnNewViewByOther; }
            set { this.core.FocusOnNewViewByOther = value; }
        }

        /// <summary>
        /// 是否显示白板页的边框。
        /// </summary>
        [Description("是否显示白板页的边框。")]
        [Category("SOLTADEX")]
        public bool DisplayPageBorder { get { return core.DisplayPageBorder; } set { core.DisplayPageBorder = value; } }
        /// <summary>
        /// 白板页面的缩放比例。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("白板页面的缩放比例。")]
        public WhiteBoardZoomFactor ZoomFactor 
        { 
            get { return this.zoomFactor; }
            // Both the cache and core are written, so later reads come from the cache even if core
            // changes its own zoom.
            set { this.zoomFactor = value; core.ZoomFactor = value; }
        }
        /// <summary>
        /// 白板背景色。默认：White
        /// </summary>
        [Description("白板背景色。默认：White")]
        [Category("SOLTADEX")]
        public Color BackgroundColor
        {
            get { return core.WhiteboardBackgroundColor; }
            set { core.WhiteboardBackgroundColor = value; }
        }

        /// <summary>
        /// 课件图片的左上角位置。
        /// </summary>
        [Category("SOLTADEX")]
        [Description("课件图片的左上角位置。")]
        public Point CoursewareImageLocation
        {
            get { return this.coursewareImageLocation; }
            // The public name and core's name differ: this location becomes core's courseware
            // image offset.
            set { this.coursewareImageLocation = value; core.OffsetOfCoursewareImage = value; }
        }

        /// <summary>
        /// 是否启用延迟加载课件图片。默认：true.
        /// </summary>
        [Category("SOLTADEX")]
        [Description("是否启用延迟加载课件图片。默认：true.")]
        public bool LazyLoadCoursewareImage 
        {
            get { return this.lazyLoadCoursewareImage; }
            set { this.lazyLoadCoursewareImage = value; core.LazyLoadCoursewareImage = value; }
        }
        /// <summary>
        /// 获取当前页的Image图片。
        /// </summary>
        public Bitmap GetCurrentImage()
        {
            return core.GetCurrentPageBitmap();
        }
        /// <summary>
        /// 获取指定页的Image。
        /// </summary>
        /// <param name="pageIndex">从小号0开始</param>
        /// <returns></returns>
        public Bitmap GetPageImage(int pageIndex)
        {
            return core.GetPageBitmap(pageIndex);
        }

        /// <summary>
        /// 去除相应点上的View。
        /// </summary>
        /// <param name="location"></param>
        public void RemoveView(Point location)
        {
            this.core.RemoveView(location);
        }

        /// <summary>
        /// 删除当前页。
        /// </summary>
        public void RemovePage()
        {
            // The page-count check runs before the confirmation dialog, so with zero or one page
            // the user sees only the warning and core is not called.
            if (this.core.PageList.Count <= 1)
            {
                System.Windows.MessageBox.Show("当前仅有一页，不能删除！");
                return;
            }
            // Only an OK result removes the page. Cancel or closing the box leaves the pages
            // unchanged, and core decides which page counts as current.
            if (System.Windows.MessageBox.Show("您确定要删除该页吗？", "提示", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
            {
                this.core.RemovePage();
            }
        }
        /// <summary>
        /// 清空当前画板。
        /// </summary>
        public void ClearCurrentPage()
        {
            // As with RemovePage, core is called only on OK. There is no page-count guard here.
            if (System.Windows.MessageBox.Show("您确定要清空当前画板上的内容吗？", "提示", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
            {
                this.core.ClearCurrentWhiteboard();
            }
        }
        /// <summary>
        /// 新建页面，若使用课件功能，则新建课件图对应的页。
        /// </summary>
        public void NewPage()
        {
            this.core.NewPage();
        }

        /// <summary>
        /// Resort the all pages horizontally.
        /// </summary>
        public void SortH()
        { 
            // The first argument is core's own IsManager flag. That is separate from this
            // control's IsManager property, which reads and writes the courseware panel. The
            // second argument 1 selects the horizontal order, and SortV passes 2.
            this.core.SortCurrentWorkSpace(core.IsManager, 1 );
        }
        /// <summary>
        /// Resort the all pages vertically.
        /// </summary>
        public void SortV()
        { 
            this.core.SortCurrentWorkSpace(core.IsManager, 2);
        }

        /// <summary>
        /// 修改激光笔的状态。
        /// </summary>
        public bool ChangeLaserPointerState()
        {
            // Returns core's result unchanged and does not show a message of its own.
            return this.core.ChangeLaserPointerIfAllowed4Manager();
        }
        /// <summary>
        /// 插入一张图片。
        /// </summary>
        public string InsertImage(System.Drawing.Image img)
        {
            // Uses a fixed top-left of (200, 200) in whiteboard coordinates. The string from core
            // is returned as is.
            return this.core.InsertImage(img, new System.Drawing.Point(200, 200));
        }
        /// <summary>
        /// 插入一张图片，指定图片左上角的位置。
        /// </summary>
        public string InsertImage(System.Drawing.Image img, System.Drawing.Point location)
        {
            return this.core.InsertImage(img, location);
        }

        /// <summary>
        /// 从文件中插入一张图片，并弹出Open File Dialog.
        /// </summary>
        public string InsertImageFromFile()
        {
            // Core shows the file dialog and returns its string, so this call blocks until the
            // dialog closes.
            return this.core.InsertImageFromFile();
        }

        /// <summary>
        /// 旋转选中的图片。
        /// </summary>
        public void RotateImage(string imageViewID, RotateAngle angle)
        {
            // imageViewID identifies the image view to rotate and is passed to core without
            // checks.
            this.core.RotateImage(imageViewID, angle);
        }

        /// <summary>
        /// 删除被选中的Views
        /// </summary>
        public void RemoveSelectedViews()
        {
            // Acts on whatever views core currently has selected, with no confirmation, unlike
            // RemovePage.
            this.core.RemoveSelectedViews();
        }
        #region 设置
        /// <summary>
        /// 设置当前绘图类别。
        /// </summary>
        /// <param name="viewType"></param>
        public void SetCurrentViewType(SOLTADEX.Paint.ViewType viewType)
        {
            // The chosen type stays in core and applies to the next drawing actions.
            this.core.SetCurrentViewType(viewType);
        }
        /// <summary>
        /// 设置线条的虚线属性。
        /// </summary>
        public void SetLineDash(bool lineDash)
        {
            this.core.SetLineDash(lineDash);
        }
        /// <summary>
        /// 设置线条的宽度。
        /// </summary>
        public void SetLineWidth(int lineWidth)
        {
            this.core.SetLineWidth(lineWidth);
        }
        /// <summary>
        /// 设置文本输入框的最小宽度与高度。
        /// </summary>
        /// <param name="minSize"></param>
        public void SetTextBoxMinSize(Size minSize)
        {
            this.core.SetTextBoxMinSize(minSize);
        }

        /// <summary>
        /// 设置填充色。
        /// </summary>
        public void SetFilledColor(System.Drawing.Color filledColor)
        {
            this.core.SetFilledColor(filledColor);
        }
        /// <summary>
        /// 设置线条的颜色。
        /// </summary>
        public void SetLineColor(System.Drawing.Color lineColor)
        {
            this.core.SetLineColor(lineColor);
        }
        /// <summary>
        /// 设置文字的格式，包括字体与颜色。
        /// </summary>
        public void SetTextFormat(System.Drawing.Font font, System.Drawing.Color color)
        {
            // Only the GDI+ font's family name and Size are carried over, so bold, italic and the
            // font's unit are not. Size is passed in whatever unit the Font uses. For example,
            // Font("Arial", 12f) becomes family "Arial" at size 12.
            var f = new System.Windows.Media.FontFamily(font.FontFamily.Name);
            // Copies the components one by one, alpha included. For example, Color.FromArgb(128,
            // 255, 0, 0) stays half-transparent red in the WPF color.
            var col = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            this.core.SetTextFormat(new SOLTADEX.Paint.TextFont(f, font.Size, col));
        }
        /// <summary>
        /// 设置文字的格式，包括字体与颜色。
        /// </summary>
        public void SetTextFormat(SOLTADEX.Paint.TextFont font)
        {
            this.core.SetTextFormat(font);
        }
        #endregion
        #region 课件接口
        /// <summary>
        /// 上传课件，并自动绑定与当前房间绑定的多媒体管理器内的 课件服务器（若有的话）。
        /// </summary>
        public void UploadCourseware()
        {
            // Both UploadCourseware overloads call the same work-space manager method. This one
            // supplies no file path.
            this.core.WorkSpaceManager.UploadCoursewareToCoursewareServerIfIsManager();
        }
        /// <summary>
        /// 上传课件，并自动绑定与当前房间绑定的多媒体管理器内的 课件服务器（若有的话）。
        /// </summary>
        public void UploadCourseware(string coursewareFilePath)
        {
            this.core.WorkSpaceManager.UploadCoursewareToCoursewareServerIfIsManager(coursewareFilePath);
        }
        /// <summary>
        /// 返回拥有的课件。
        /// </summary>
        /// <returns></returns>
        public List<SOLTADEX.Contracts.CoursewareItem> GetCoursewares()
        {
            // The list comes from the work-space manager, not from core's open pages.
            return this.core.WorkSpaceManager.GetCoursewaresOwned();
        }

        /// <summary>
        /// 打开课件，并加载课件中的图片。
        /// </summary>
        public void OpenCourseware(string coursewareFileName)
        {
            // Opening goes through core itself rather than through WorkSpaceManager, unlike upload
            // and listing.
            core.OpenCourseware(coursewareFileName);
        }
        /// <summary>
        /// 从网址打开课件。
        /// </summary>
        /// <param name="coursewareUrl"></param>
        public void OpenCoursewareFromUrl(string coursewareUrl)
        {
            core.OpenCoursewareFromUrl(coursewareUrl);
        }
        /// <summary>
        /// 获取课件的总页数。
        /// </summary>
        public int GetPageCount()
        {
            // Counts the pages core currently holds, so the result changes after NewPage or
            // RemovePage.
            return core.GetPageCount();
        }

        /// <summary>
        /// 打开了课件。
        /// </summary>
        public event ESBasic.CbGeneric<string> CoursewareOpened { add { core.CoursewareOpened += value; } remove { core.CoursewareOpened -= value; } }

        #endregion

        #region 视频背景

        /// <summary>
        ///  将远程视频作为背景
        /// </summary>
        public void SetBackVideoConnector(Passive.IVideoConnector connector)
        {
            // Core receives the interface as given. The editor gets it only if it is a
            // VideoConnector, because any other implementation makes the cast yield null and
            // clears the editor's VideoBackConnector.
            this.core.SetBackVideoConnector(connector);
            this.viewEditor1.VideoBackConnector = connector as VideoConnector;
        }

        #endregion
        /// <summary>
        /// 改变白板状态
        /// </summary>
        /// <param name="page"></param>
        /// <param name="enabled"></param>
        public void ChangeWhiteBoardState(SOLTADEX.Paint.Page page, bool enabled)
        {
            // Page and flag go straight to the shared canvas, and no cached state here is updated.
            this.core.Canvas.ElementStateChange(page, enabled);
        }

        /// <summary>
        /// 设置远程鼠标状态
        /// </summary>
        /// <param name="cursor"></param>
        public void SetCursorState(SOLTADEX.Passive.SoltadexCursor cursor)
        {
            // The SOLTADEX cursor is converted to a WPF Cursor by type name, and its Location is
            // passed separately. The cast throws if the conversion yields some other type.
            this.core.Canvas.SetRemoteCursorState((System.Windows.Input.Cursor)ObjectHelper.Convert(cursor, "System.Windows.Input.Cursor"), cursor.Location);
        }

        /// <summary>
        /// 刷新白板
        /// </summary>
        public void RefreshWhiteboard()
        {
            // Control.Refresh invalidates viewEditor1 and repaints it at once. Core's data and the
            // courseware panel are not touched.
            this.viewEditor1.Refresh();
        }

        #region IWhiteBoardPanel 成员

        /// <summary>
        /// 对于白板组件来说，课件以及用而且必须用。
        /// </summary>
        public bool CoursewareUsed
        {
            // A constant true, whatever CoursewareEnabled is set to.
            get { return true; }
        }

        /// <summary>
        /// None
        /// </summary>
        public SOLTADEX.Paint.WorkSpaceDevice WorkSpaceDevice
        {
            // Always null, so callers through the interface must handle a missing device.
            get { return null; }
        }

        /// <summary>
        /// 显示错误信息
        /// </summary>
        /// <param name="msg"></param>
        public void DisplayErrorMessage(string msg)
        {
            // Hand is the stop/error icon. The call blocks the calling thread until the user
            // closes the box.
            System.Windows.MessageBox.Show(msg, "错误", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);           
        }

        /// <summary>
        /// 清空白板
        /// </summary>
        public void ClearWork()
        {
            // Clearing works by rebinding the same core to the editor, not by erasing core's
            // content. Invoke runs the rebind on the UI thread and waits for it, and it requires
            // the control's window handle to exist.
            this.Invoke((Action)delegate
            {
                this.viewEditor1.BindView(core);
            });
        }
        #endregion

        /// <summary>
        /// 初始化课件面板
        /// </summary>
        public void Initialize4CoursewarePanel()
        {
            this.Invoke((Action)delegate
            {
                // Inited is set before Visible, so the panel is already flagged as initialized
                // when it first shows.
                this.coursewareManagePanel1.Inited = true;
                this.coursewareManagePanel1.Visible = true;
            });
        }

        /// <summary>
        /// 用Work填充CoursewarePanel
        /// </summary>
        /// <param name="work"></param>
        public void SetWork4CoursewarePanel(string roomID, SOLTADEX.Paint.Work work)
        {
            // The panel gets core.Canvas, so it works on the same canvas that the editor displays.
            // Unlike the two methods above there is no Invoke, so this runs on the caller's
            // thread, and a null work is still handed to the panel.
            this.coursewareManagePanel1.Initialize4SetWork(roomID, this.core.Canvas, work);
            // With a null work, the panel call above still runs but the editor keeps its current
            // ViewSize.
            if (work != null)
            {
                // Takes the size of the current page. For example, with CurPageIndex 2 the editor
                // adopts the size of the page at index 2.
                this.viewEditor1.ViewSize = work.GetItem(work.CurPageIndex).Size;
            }
        }

        #region 其他

        /// <summary>
        /// 清理
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Child controls are disposed by the base call first. Core follows only on the
            // disposing path, so a finalizer-driven call leaves it alone.
            base.Dispose(disposing);
            if (disposing)
            {
                this.core.Dispose();
            }
        }
        #endregion


        #region IMultimediaConnector 成员

        /// <summary>
        /// Two interfaces each declare IsDisposed, so each gets an explicit member. Both return the
        /// same Control.IsDisposed value.
        /// </summary>
        bool SOLTADEX.Passive.IMultimediaConnector.IsDisposed
        {
            get { return IsDisposed; }
        }

        #endregion
        #region IWhiteBoardPanel 成员

        /// <summary>
        /// Same value as the IMultimediaConnector member above, exposed through the whiteboard
        /// panel interface.
        /// </summary>
        bool SOLTADEX.Passive.WhiteBoard.IWhiteBoardPanel.IsDisposed
        {
            get { return IsDisposed; }
        }

        #endregion
    }
}
