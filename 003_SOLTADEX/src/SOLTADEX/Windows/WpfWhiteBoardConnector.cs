/*
 * A WPF UserControl that puts a whiteboard editor (viewEditor1) and a courseware panel behind the
 * whiteboard, multimedia-connector, whiteboard-panel and disposable interfaces. The constructor
 * builds the one DynamicWhiteBoardConnector around the editor and gives the courseware panel the
 * Work object taken from that connector's workspace device. Connected reads live from that inner
 * connector, and IsDisposed reads a private flag. Most other properties and methods return fixed
 * values (true, 0, null or a type default). Their setters, event accessors and void bodies store
 * nothing. The XAML parts must be created before the constructor uses them.
 */
using System;
using System.Drawing;
using SOLTADEX.Graph;
using System.ComponentModel;
using SOLTADEX.Paint;
using SOLTADEX.Passive;
using ESBasic;
using SOLTADEX.Passive.WhiteBoard;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;
using SOLTADEX.Contracts;
using Newtonsoft.Json;
using System.Drawing.Imaging;

namespace SOLTADEX.Windows
{
    /// <summary>
    /// 内含联机白板WorkSpace的连接器。
    /// </summary>
    public partial class WpfWhiteBoardConnector : UserControl, IWhiteBoardConnector, IMultimediaConnector, IDisposable, IWhiteBoardPanel
    {
        /// <summary>
        /// Assigned once in the constructor and readonly after that, so Connected always reports on
        /// this same instance.
        /// </summary>
        private readonly DynamicWhiteBoardConnector connector;
        internal string targetUserId;
        private System.Windows.Size pageSize;
        private WhiteBoardZoomFactor zoomFactor;
        private System.Windows.Point coursewareImageLocation;
        private bool laserPointerState;

        public WpfWhiteBoardConnector()
        {
            // Creates the controls declared in XAML; viewEditor1 and coursewareManagePanel1 are
            // null until this runs, so it has to come before the two lines that use them.
            InitializeComponent();

            // Wraps the editor control so the connector works on the surface shown in this
            // control; it is the only place the connector is created.
            this.connector = new DynamicWhiteBoardConnector(this.viewEditor1);
            // The panel gets the Work reached through connector.WorkSpaceDevice, not through this
            // class's own WorkSpaceDevice property, which returns null.
            this.coursewareManagePanel1.SetWork(this.connector.WorkSpaceDevice.Work);
            // LockLogFile is reached through the type name, so it is static: setting it here
            // affects every user of SoltadexLog in the process, not just this control.
            SoltadexLog.LockLogFile = false;
        }

        #region Misc

        private void viewEditor1_KeyDown(object sender, KeyEventArgs e)
        {
        }
        private void viewEditor1_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void OnHostEvent(object sender, EventArgs e)
        {
        }
        #endregion

        #region Connect

        /// <summary>
        /// The add and remove bodies are empty, so a handler attached with += is not kept anywhere
        /// and the class has no delegate of its own to invoke for this event.
        /// </summary>
        public event CbGeneric<ISysRender> DrawFirst
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// 当连接目标多媒体设备的尝试（由BeginConnect发起）结束时，触发此事件。事件参数说明了连接的结果。
        /// </summary>	
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("当连接目标多媒体设备的尝试（由BeginConnect发起）结束时，触发此事件。事件参数说明了连接的结果。")]
        public event CbGeneric<string, ConnectResult> ConnectEnded
        {
            add
            {
            }
            remove
            {
            }
        }


        /// <summary>
        /// The connector_* methods match the shapes of the inner connector's events, such as a user
        /// ID plus a disconnect type or a ConnectResult; their bodies are empty, so a call has no
        /// effect.
        /// </summary>
        void connector_Disconnected(string userID, ConnectorDisconnectedType type)
        {
        }
        void connector_AutoReconnectStart(string userID)
        {
        }
        void connector_AutoReconnectSucceed(string userID)
        {
        }
        void connector_AutoReconnectFailed(string userID, ConnectResult result)
        {
        }
        void connector_ConnectEnded(string userID, ConnectResult result)
        {
        }
        void connector_DrawFirst(ISysRender render)
        {
        }
        void connector_CoursewareInfoReceived(string userID, CoursewareInfo info)
        {
        }
        /// <summary>
        /// 当与目标多媒体设备的连接断开时，触发该事件。
        /// </summary>	
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("当与目标多媒体设备的连接断开时，触发该事件。")]
        public event CbGeneric<string, ConnectorDisconnectedType> Disconnected
        {
            add
            {
            }
            remove
            {
            }
        }
        /// <summary>
        /// 在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。
        /// </summary>	
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。")]
        public event CbGeneric<string> AutoReconnectStart
        {
            add
            {
            }
            remove
            {
            }
        }
        /// <summary>
        /// 在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。
        /// </summary>	
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。")]
        public event CbGeneric<string> AutoReconnectSucceed
        {
            add
            {
            }
            remove
            {
            }
        }
        /// <summary>
        /// 在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。
        /// </summary>	
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。")]
        public event CbGeneric<string, ConnectResult> AutoReconnectFailed
        {
            add
            {
            }
            remove
            {
            }
        }
        /// <summary>
        /// 设备主人的UserID
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("设备主人的UserID")]
        public string OwnerID
        {
            // Only code inside this class can assign it, because the setter is private.
            get;
            private set;
        }
        /// <summary>
        /// 目标多媒体设备的类型。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("目标多媒体设备的类型。")]
        public MultimediaDeviceType MultimediaDeviceType
        {
            get;
            private set;
        }
        /// <summary>
        /// 与目标设备是否已连接？
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("与目标设备是否已连接？")]
        public bool Connected
        {
            get
            {
                // Not cached: every read asks the inner connector, so the value follows its
                // current state.
                return this.connector.Connected;
            }
        }
        /// <summary>
        /// 是否实时统计接收到的来自Owner端的帧数据。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("是否实时统计接收到的来自Owner端的帧数据。")]
        public bool RecordRTParameters
        {
            get
            {
                // The getter gives true whatever was last assigned, because the setter keeps
                // nothing.
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// The manager passed in is not stored, so later calls cannot reach it.
        /// </summary>
        public void SetMultimediaManager(IMultimediaManager mgr)
        {

        }

        /// <summary>
        /// 发起与目标多媒体设备的连接。
        /// 连接过程是异步的。
        /// 如果连接不成功（异常或者被拒绝），则会触发ConnectEnded事件。
        /// 如果连接成功，除了会触发ConnectEnded事件外，还会触发DrawFirst事件（如果不为空）。
        /// 不管连接成功与否，只要该方法调用了，该实例就不能再次使用该方法，除非先调用Disconnect。
        /// </summary>
        /// <param name="destUserID">目标设备的“所有者User”ID。</param>
        public void BeginConnect(string destUserID)
        {
        }

        public void Disconnect()
        {
        }

        public int GetChannelQuality()
        {
            // Returns 0 on every call, whatever the connection state.
            return 0;
        }
        #endregion

        #region WhiteBoard Settings

        /// <summary>
        /// 工具栏是否可见。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("工具栏是否可见。")]
        public bool ToolBarVisiable
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// 初始加载白板内容时的超时，单位：秒。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("初始加载白板内容时的超时，单位：秒。")]
        public int Timeout4LoadContent
        {
            get
            {
                // Reads as 0 seconds whatever value was assigned.
                return 0;
            }
            set
            {
            }
        }
        /// <summary>
        /// 在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。")]
        public bool AutoReconnect
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// 仅仅允许查看白板，但是不能进行操作。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("仅仅允许查看白板，但是不能进行操作。")]
        public bool WatchingOnly
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// 是否为管理员身份。管理员的特殊权限：上传课件、打开课件、删除课件、翻页等。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("是否为管理员身份。管理员的特殊权限：上传课件、打开课件、删除课件、翻页等。")]
        public bool IsManager
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// 是否需要开启课件功能（前提当IsManager为true时该属性才有效。）？如果不开启课件功能，则Manager只有新建页/删除页 的功能。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("是否需要开启课件功能（前提当IsManager为true时该属性才有效。）？如果不开启课件功能，则Manager只有新建页/删除页 的功能。")]
        public bool CoursewareEnabled
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// 白板页的背景图片（在不使用课件功能的前提下才有效）。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("白板页的背景图片（在不使用课件功能的前提下才有效）。")]
        public System.Drawing.Image BackImageOfPage
        {
            get
            {
                // Callers reading this get null and must check for it before drawing with it.
                return null;
            }
            set
            {
            }
        }
        /// <summary>
        /// 白板页的尺寸。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("白板页的尺寸。")]
        public System.Drawing.Size PageSize
        {
            get
            {
                // default(Size) is 0 by 0, so code that sizes a page from this gets an empty area.
                return default(System.Drawing.Size);
            }
            set
            {
            }
        }
        /// <summary>
        /// 加载课件时，是否将白板页的尺寸自动设定为课件图的尺寸。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("加载课件时，是否将白板页的尺寸自动设定为课件图的尺寸。")]
        public bool AutoAdaptiveCoursewareImageSize
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// 右键菜单文字是否使用英语。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("右键菜单文字是否使用英语。")]
        public bool ContextMenuEnglish
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// 如果他人新建了一个view，则自动选中该view，并调节滚动条使其在可视区域内。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("如果他人新建了一个view，则自动选中该view，并调节滚动条使其在可视区域内。")]
        public bool FocusOnNewViewByOther
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        /// <summary>
        /// 是否显示白板页的边框。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("是否显示白板页的边框。")]
        public bool DisplayPageBorder
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// 白板页面的缩放比例。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("白板页面的缩放比例。")]
        public WhiteBoardZoomFactor ZoomFactor
        {
            get
            {
                // Gives the default value of WhiteBoardZoomFactor, not any assigned value.
                return default(WhiteBoardZoomFactor);
            }
            set
            {
            }
        }
        /// <summary>
        /// 白板背景色。默认：White
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("白板背景色。默认：White")]
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                // default(Color) compares equal to Color.Empty (IsEmpty is true) and is not the
                // same as a named color.
                return default(System.Drawing.Color);
            }
            set
            {
            }
        }
        /// <summary>
        /// 课件图片的左上角位置。
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("课件图片的左上角位置。")]
        public System.Drawing.Point CoursewareImageLocation
        {
            get
            {
                // default(Point) is (0, 0), the top-left corner, whatever value was assigned.
                return default(System.Drawing.Point);
            }
            set
            {
            }
        }
        /// <summary>
        /// 是否启用延迟加载课件图片。默认：true.
        /// </summary>
        [CategoryAttribute("SOLTADEX"), DescriptionAttribute("是否启用延迟加载课件图片。默认：true.")]
        public bool LazyLoadCoursewareImage
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public System.Drawing.Bitmap GetCurrentImage()
        {
            // Returns null, so callers must null-check before saving or drawing the bitmap.
            return null;

        }

        public System.Drawing.Bitmap GetPageImage(int pageIndex)
        {
            // pageIndex is not read, so any index, including a negative one, returns null without
            // an exception.
            return null;
        }

        /// <summary>
        /// 删除选中的一个View。
        /// </summary>
        /// <param name="location">选中的View的左上角点。</param>
        public void RemoveView(System.Drawing.Point location)
        {
        }

        /// <summary>
        /// 删除当前页。
        /// </summary>
        public void RemovePage()
        {
        }

        /// <summary>
        /// 清除当前页的所有绘图。
        /// </summary>
        public void ClearCurrentPage()
        {
        }

        /// <summary>
        /// 新建页。
        /// </summary>
        public void NewPage()
        {
        }

        /// <summary>
        /// 白板的整理-横向。
        /// </summary>
        public void SortH()
        {
        }

        /// <summary>
        /// 白板的整理-纵向。
        /// </summary>	
        public void SortV()
        {
        }
        /// <summary>
        /// 插入图片。
        /// </summary>
        /// <returns>插入图片的ImageView的ID。</returns>
        public string InsertImage(System.Drawing.Image img)
        {
            // Returns null in place of an image view ID, so an ID taken from this cannot be passed
            // on to RotateImage.
            return null;
        }

        /// <summary>
        /// 插入图片。
        /// </summary>
        public string InsertImage(System.Drawing.Image img, System.Drawing.Point location)
        {
            // Like the one-argument overload, it returns null and ignores the location.
            return null;
        }

        /// <summary>
        /// 插入本地图片。
        /// </summary>
        public string InsertImageFromFile()
        {
            // Returns null without opening a file dialog or reading any file.
            return null;
        }

        /// <summary>
        /// 旋转图片。
        /// </summary>
        public void RotateImage(string imageViewID, RotateAngle angle)
        {

        }

        /// <summary>
        /// Together with the Set* methods after it, this takes an argument and keeps nothing, so
        /// later drawing is not changed by these calls.
        /// </summary>
        public void RemoveSelectedViews()
        {
        }

        public void SetCurrentViewType(ViewType viewType)
        {
        }

        public void SetLineDash(bool lineDash)
        {
        }

        public void SetLineWidth(int lineWidth)
        {
        }

        public void SetTextBoxMinSize(System.Drawing.Size minSize)
        {
        }

        public void SetFilledColor(System.Drawing.Color filledColor)
        {
        }
        public void SetLineColor(System.Drawing.Color lineColor)
        {
        }
        public void SetTextFormat(System.Drawing.Font font, System.Drawing.Color color)
        {
        }

        public bool ChangeLaserPointerState()
        {
            // Returns true on every call and toggles no state, so two calls in a row give the same
            // answer.
            return true;
        }

        /// <summary>
        /// 主动触发相关事件，上传课件。
        /// </summary>
        public void UploadCourseware()
        {
        }
        /// <summary>
        /// 主动触发相关事件，上传课件。
        /// </summary>	
        public void UploadCourseware(string coursewareFilePath)
        {
        }

        /// <summary>
        /// 获取课件列表。
        /// </summary>	
        public List<CoursewareItem> GetCoursewares()
        {
            // Returns null, not an empty list; a foreach over the result throws
            // NullReferenceException unless the caller checks first.
            return null;
        }

        /// <summary>
        /// 主动触发相关事件，打开课件。
        /// </summary>	
        public void OpenCourseware(string coursewareFileName)
        {
        }
        /// <summary>
        /// 主动触发相关事件，打开课件。
        /// </summary>
        public void OpenCoursewareFromUrl(string coursewareUrl)
        {
        }

        /// <summary>
        /// 得到当前课件总页数。
        /// </summary>
        public int GetPageCount()
        {
            // Returns 0, so a loop from 0 to GetPageCount() runs no times.
            return 0;
        }

        /// <summary>
        /// 打开课件完成事件。
        /// </summary>
        public event CbGeneric<string> CoursewareOpened
        {
            // The empty accessors keep no handler, so subscribers added here are never stored.
            add { }
            remove { }
        }
        public void SetBackVideoConnector(IVideoConnector connector)
        {
        }
        #endregion

        #region IWhiteBoardConnector 成员

        /// <summary>
        /// Each plain method here has a UiSafe_ twin with the same parameters; both members of
        /// every pair have empty bodies.
        /// </summary>
        public void ChangeWhiteBoardState(SOLTADEX.Paint.Page page, bool enabled)
        {
        }
        public void UiSafe_ChangeWhiteBoardState(SOLTADEX.Paint.Page page, bool enabled)
        {
        }

        public void SetCursorState(SoltadexCursor cursor)
        {
        }
        public void UiSafe_SetCursorState(SoltadexCursor cursor)
        {
        }
        public void RefreshWhiteboard()
        {
        }

        public void UiSafe_RefreshWhiteboard()
        {
        }
        /// <summary>
        /// 是否使用课件面板。
        /// </summary>
        public bool CoursewareUsed
        {
            get
            {
                // Get-only, and it gives true whatever the courseware settings are.
                return true;
            }
        }

        /// <summary>
        /// 白板引擎。
        /// </summary>
        public WorkSpaceDevice WorkSpaceDevice
        {
            get
            {
                // Returns null even though the inner connector has a device; code here that needs
                // the workspace goes through connector.WorkSpaceDevice instead.
                return null;
            }
        }

        public bool IsDisposed
        {
            get
            {
                // Reports the value last set, false right after construction.
                return this.isDisposed;
            }
            // A public setter, so any caller can change the reported state without going through
            // Dispose.
            set { this.isDisposed = value; }
        }
        /// <summary>
        /// Starts false; Dispose does not assign it, so it becomes true only when a caller sets
        /// IsDisposed.
        /// </summary>
        private bool isDisposed;
        public void DisplayErrorMessage(string msg)
        {

        }
        #endregion

        #region IWhiteBoardPanel 成员
        /// <summary>
        /// Leaves the Work that the constructor handed to the courseware panel in place.
        /// </summary>
        public void ClearWork()
        {
        }

        #endregion

        public void Initialize4CoursewarePanel()
        {
        }

        /// <summary>
        /// Neither roomID nor work is stored, so the panel keeps the Work it was given in the
        /// constructor.
        /// </summary>
        public void SetWork4CoursewarePanel(string roomID, SOLTADEX.Paint.Work work)
        {
        }

        /// <summary>
        /// Releases nothing and leaves IsDisposed unchanged, so the inner connector and editor stay
        /// as they were.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// An overload of SetTextFormat(Font, Color) that the compiler picks when a TextFont is
        /// passed; it keeps nothing either.
        /// </summary>
        public void SetTextFormat(TextFont font)
        {
        }

        /// <summary>
        /// For the visibility change, e.NewValue holds the new bool and e.OldValue the previous
        /// one; the handler reads neither.
        /// </summary>
        private void coursewareManagePanel1_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
