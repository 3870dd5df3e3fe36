/*
 * Embeds a whiteboard drawing page and a courseware bar in one control, and exposes them through
 * the connector and panel interfaces it implements. Connection work goes to a
 * DynamicWhiteBoardConnector built in OnInitialized. Its events are relayed to two sets of events:
 * public ones that carry the owner ID, and explicit IMultimediaConnector ones that do not. Most
 * other members pass straight through to the canvas (via GetCanvas), to the courseware presenter,
 * or to the dynamic connector. Changes to UI state are sent to the main thread through
 * MainThreadInvoker and land in the UiSafe_ methods. Setup follows a fixed order:
 * InitializeComponent builds the layout and finds the presenters, OnInitialized wires events and
 * disables the canvas, and ParentWindow must be set before BeginConnect or that call throws.
 */
using System;
using System.Collections.Generic;

using CPF;
using CPF.Controls;
using CPF.Drawing;

using SOLTADEX.Passive;
using SOLTADEX.Passive.WhiteBoard;
using ESBasic;
using SOLTADEX;
using SOLTADEX.Contracts;
using SOLTADEX.Paint;

using App.Canvas;
using App.Imaging;
using App.Localization;
using MainThreadLaunchers;
using BitmapConversion;

using Color = CPF.Drawing.Color;
using Font = CPF.Drawing.Font;
using Window = CPF.Controls.Window;
using RotateAngle = SOLTADEX.RotateAngle;

namespace SOLTADEX.Linux
{
    /// <summary>
    /// The fields are filled in two stages: the two presenters in FindPresenters during
    /// InitializeComponent (design mode excepted), and dynamicConnector in OnInitialized. Until
    /// then they are null, so members that use them must not run earlier.
    /// </summary>
    [CPF.Design.DesignerLoadStyle("res://SOLTADEX.Linux/Stylesheet1.css")]
    public class WhiteBoardConnector : Control, IWhiteBoardConnector, IMultimediaConnector, IDisposable, IWhiteBoardPanel
    {
        /// <summary>
        /// The drawing page that holds the canvas. Nearly every drawing member here reaches the
        /// canvas through its GetCanvas().
        /// </summary>
        internal CanvasEditorPage whiteBoardPresenter;
        private CoursewarePresenter coursewarePresenter;
        private DynamicWhiteBoardConnector dynamicConnector;
        internal string connectedRoomId;
        /// <summary>
        /// Kept locally because the canvas only takes a PageZoomFactor. The getter returns the last
        /// value assigned here, not one read back from the canvas.
        /// </summary>
        private WhiteBoardZoomFactor zoomFactor;
        /// <summary>
        /// Mirrors coursewarePresenter.LazyLoading so the setter can compare the new value with the
        /// current one before a change is allowed.
        /// </summary>
        private bool lazyLoadCoursewareImage;

        public Window ParentWindow
        {
            get => this.whiteBoardPresenter.GetParentWindow();
            set 
            {
                // The window goes to both presenters before any style is loaded. A null window is
                // still passed on; only the stylesheet step below is skipped.
                this.whiteBoardPresenter.SetParentWindow(value);
                this.coursewarePresenter.OwnerWindow = value;
                if (value != null)
                {
                    ((View)value).LoadStyleFile(ResourceStringLoader.LoadResourceString(4030), false);
                }
            }
        }

        /// <summary>
        /// Builds a two-row grid: a star-sized first row and a 31-high second row. The canvas page
        /// spans both rows, so it fills the control while the courseware bar in row 1 is collapsed.
        /// The names given to the two presenters must match the ones FindPresenters looks up.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.Size = SizeField.Fill;
            Background = Color.White;
            this.Children.Add(new Grid()
            {
                Size = SizeField.Fill,
                MarginRight=0,
                MarginTop=0,
                Children={
                new CanvasEditorPage{
                    Name=ResourceStringLoader.LoadResourceString(4098),
                    PresenterFor=this,
                    Background=Color.Transparent,
                    Size=SizeField.Fill,
                    Attacheds= { {Grid.RowIndex , 0}, { Grid.RowSpan ,2} }
                    },
                new CoursewarePresenter
                {
                    Name=ResourceStringLoader.LoadResourceString(4124),
                    PresenterFor=this,
                    Visibility=Visibility.Collapsed,
                    Size=SizeField.Fill,
                    Attacheds= { {Grid.RowIndex,1} }
                    },
                },
                RowDefinitions = {
                    new RowDefinition(),
                    new RowDefinition{ Height=31}
                    }
            });
            if (!base.DesignMode)
            {
                this.FindPresenters();
            }
        }

        /// <summary>
        /// Looks up both presenters by the same resource-string names used when they were created.
        /// It then subscribes to the courseware presenter's property changes, which drive the row
        /// span of the canvas.
        /// </summary>
        private void FindPresenters()
        {
            this.whiteBoardPresenter = base.FindPresenterByName<CanvasEditorPage>(ResourceStringLoader.LoadResourceString(4098));
            this.coursewarePresenter = base.FindPresenterByName<CoursewarePresenter>(ResourceStringLoader.LoadResourceString(4124));
            this.coursewarePresenter.PropertyChanged += this.CoursewarePresenter_PropertyChanged;
        }

        /// <summary>
        /// Reacts only to the one property whose name matches the resource string. Its new value is
        /// unboxed as a Visibility.
        /// </summary>
        private void CoursewarePresenter_PropertyChanged(object sender, CPFPropertyChangedEventArgs e)
        {
            if (e.PropertyName == ResourceStringLoader.LoadResourceString(4172))
            {
                // Visible: the canvas shrinks to row 0 so the 31-high courseware bar shows beneath
                // it. Any other value (Collapsed or Hidden) gives the canvas both rows again.
                if ((Visibility)e.NewValue == Visibility.Visible)
                {
                    Grid.RowSpan.Invoke(this.whiteBoardPresenter, 1);
                }
                else
                {
                    Grid.RowSpan.Invoke(this.whiteBoardPresenter, 2);
                }
            }
        }

        /// <summary>
        /// Raised from Canvas_DrawFirst whenever the canvas raises its own DrawFirst, with the same
        /// ISysRender passed through.
        /// </summary>
        public event CbGeneric<ISysRender> DrawFirst;

        /// <summary>
        /// Creates the dynamic connector with this control as its panel and relays its five
        /// connection events. It then ties the connector's disposal to the window's Closing event
        /// and starts with the canvas disabled. The canvas stays disabled until
        /// ChangeWhiteBoardState enables it.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            this.dynamicConnector = new DynamicWhiteBoardConnector(this);
            this.dynamicConnector.ConnectEnded += this.DynamicConnector_ConnectEnded;
            this.dynamicConnector.AutoReconnectFailed += this.DynamicConnector_AutoReconnectFailed;
            this.dynamicConnector.AutoReconnectStart += this.DynamicConnector_AutoReconnectStart;
            this.dynamicConnector.AutoReconnectSucceed += this.DynamicConnector_AutoReconnectSucceed;
            this.dynamicConnector.Disconnected += this.DynamicConnector_Disconnected;
            // The explicit cast requires the control's Root to be a CPF Window; any other root
            // type makes this cast throw InvalidCastException.
            Window window = (Window)this.Root;
            window.Closing += this.ParentWindow_Closing;
            this.coursewarePresenter.StatusChanged += new CbGeneric<string, ConnectionStatus>(this.CoursewarePresenter_ConnectionStatusChanged);
            // Editing stays off until a connection status change or an explicit
            // ChangeWhiteBoardState call turns it on.
            this.whiteBoardPresenter.IsEnabled = false;
            this.whiteBoardPresenter.GetCanvas().DrawFirst += this.Canvas_DrawFirst;
        }
        /// <summary>
        /// Disposal of the dynamic connector is tied to the window closing rather than to this
        /// control's Dispose.
        /// </summary>
        private void ParentWindow_Closing(object sender, ClosingEventArgs e)
        {
            dynamicConnector.Dispose();
        }
        /// <summary>
        /// Like the other relay handlers, this raises the owner-ID event first and then the
        /// interface event without the ID. The null-conditional invokes make either event optional.
        /// </summary>
        private void DynamicConnector_Disconnected(string ownerID, ConnectorDisconnectedType type)
        {
            Disconnected?.Invoke(ownerID, type);
            disconnected?.Invoke(type);
        }
        private void DynamicConnector_AutoReconnectSucceed(string ownerID)
        {
            AutoReconnectSucceed?.Invoke(ownerID);
            autoReconnectSucceed?.Invoke();
        }
        private void DynamicConnector_AutoReconnectStart(string ownerID)
        {
            AutoReconnectStart?.Invoke(ownerID);
            autoReconnectStart?.Invoke();
        }
        private void DynamicConnector_AutoReconnectFailed(string ownerID, ConnectResult result)
        {
            AutoReconnectFailed?.Invoke(ownerID, result);
            autoReconnectFailed?.Invoke(result);
        }
        private void DynamicConnector_ConnectEnded(string ownerID, ConnectResult result)
        {
            ConnectEnded?.Invoke(ownerID, result);
            connectEnded?.Invoke(result);
        }
        private void Canvas_DrawFirst(ISysRender render)
        {
            DrawFirst?.Invoke(render);
        }
        private void CoursewarePresenter_ConnectionStatusChanged(string id, ConnectionStatus status)
        {
            // The canvas is enabled only while the courseware bar is at rest (a file shown or none,
            // or an upload ended) and the whiteboard connector itself is connected. Passing a null
            // page keeps the current page and only recomputes the page boundary.
            ChangeWhiteBoardState(null, (status == ConnectionStatus.ShowInLocal || status == ConnectionStatus.Uploaded) && dynamicConnector.Connected);
        }
        /// <summary>
        /// 当连接目标多媒体设备的尝试（由BeginConnect发起）结束时，触发此事件。事件参数说明了连接的结果。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("当连接目标多媒体设备的尝试（由BeginConnect发起）结束时，触发此事件。事件参数说明了连接的结果。")]
        public event ESBasic.CbGeneric<string, ConnectResult> ConnectEnded;

    
        /// <summary>
        /// 当与目标多媒体设备的连接断开时，触发该事件。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("当与目标多媒体设备的连接断开时，触发该事件。")]
        public event ESBasic.CbGeneric<string, ConnectorDisconnectedType> Disconnected;

        /// <summary>
        /// 在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX"), System.ComponentModel.Description("在AutoReconnect为true的情况下，当开始自动重连目标多媒体设备时，触发该事件。")]
        public event ESBasic.CbGeneric<string> AutoReconnectStart;

        /// <summary>
        /// 在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备成功时，触发该事件。")]
        public event ESBasic.CbGeneric<string> AutoReconnectSucceed;

        /// <summary>
        /// 在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("在AutoReconnect为true的情况下，当自动重连目标多媒体设备失败时，触发该事件。事件参数说明了连接失败的原因。")]
        public event ESBasic.CbGeneric<string, ConnectResult> AutoReconnectFailed;

        // IMultimediaConnector's events carry no owner ID; they are raised with the ones above.
        private CbGeneric<ConnectResult> connectEnded, autoReconnectFailed;
        private CbGeneric<ConnectorDisconnectedType> disconnected;
        private CbGeneric autoReconnectStart, autoReconnectSucceed;
        /// <summary>
        /// The accessors only combine handlers into the private delegates. A handler subscribed
        /// through IMultimediaConnector is called without an owner ID, while one subscribed to the
        /// class event gets it. Code that subscribes to both is called twice for each connection
        /// event.
        /// </summary>
        event CbGeneric<ConnectResult> IMultimediaConnector.ConnectEnded { add { connectEnded += value; } remove { connectEnded -= value; } }
        event CbGeneric<ConnectorDisconnectedType> IMultimediaConnector.Disconnected { add { disconnected += value; } remove { disconnected -= value; } }
        event CbGeneric IMultimediaConnector.AutoReconnectStart { add { autoReconnectStart += value; } remove { autoReconnectStart -= value; } }
        event CbGeneric IMultimediaConnector.AutoReconnectSucceed { add { autoReconnectSucceed += value; } remove { autoReconnectSucceed -= value; } }
        event CbGeneric<ConnectResult> IMultimediaConnector.AutoReconnectFailed { add { autoReconnectFailed += value; } remove { autoReconnectFailed -= value; } }

        public int WaitOwnerOnlineSpanInSecs { get; set; }

        /// <summary>
        /// 设备主人的UserID
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("设备主人的UserID")]
        public string OwnerID
        {
            get
            {
                // Read from the dynamic connector, which fills it through BeginConnect.
                return dynamicConnector.OwnerID;
            }
        }

        /// <summary>
        /// 目标多媒体设备的类型。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("目标多媒体设备的类型。")]
        public MultimediaDeviceType MultimediaDeviceType
        {
            get
            {
                // Constant: this connector always reports itself as a whiteboard device.
                return MultimediaDeviceType.WhiteBoard;
            }
        }

        /// <summary>
        /// 与目标设备是否已连接？
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("与目标设备是否已连接？")]
        public bool Connected
        {
            get
            {
                return this.dynamicConnector.Connected;
            }
        }

        /// <summary>
        /// 是否实时统计接收到的来自Owner端的帧数据。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("是否实时统计接收到的来自Owner端的帧数据。")]
        public bool RecordRTParameters
        {
            get
            {
                // Always false; the setter below discards the assigned value.
                return false;
            }
            set { }
        }

        /// <summary>
        /// 在开始连接目标多媒体设备的过程前必须调用该方法。
        /// </summary>
        /// <param name="mgr"></param>
        public void SetMultimediaManager(IMultimediaManager mgr)
        {
            // Only forwards the manager to the dynamic connector, which performs the actual
            // connection.
            dynamicConnector.SetMultimediaManager(mgr);
        }

        /// <summary>
        /// 开始连接目标多媒体设备。该方法是一个异步方法，如需获得连接结果，请订阅ConnectEnded事件。
        /// </summary>
        /// <param name="destUserID"></param>
        /// <exception cref="System.Exception"></exception>
        public void BeginConnect(string destUserID)
        {
            // The getter asks the canvas page for its window. So ParentWindow must have been set
            // to a non-null window first; otherwise an Exception with a resource-string message is
            // thrown and no connection starts.
            if (this.ParentWindow == null)
            {
                throw new Exception(ResourceStringLoader.LoadResourceString(4196));
            }
            // The result comes back later through DynamicConnector_ConnectEnded, which raises both
            // ConnectEnded events.
            this.dynamicConnector.BeginConnect(destUserID);
        }

        /// <summary>
        /// 关闭与目标设备的连接。
        /// </summary>
        public void Disconnect()
        {
            this.dynamicConnector.Disconnect();
        }
        
        /// <summary>
        /// 获得信道质量参数
        /// </summary>
        /// <returns></returns>
        public int GetChannelQuality()
        {
            // Returns the fixed value 10 whatever the connection state.
            return 10;
        }

        /// <summary>
        /// 工具栏是否可见。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("工具栏是否可见。")]
        public bool ToolBarVisiable
        {
            get
            {
                return this.whiteBoardPresenter.IsShown;
            }
            set
            {
                this.whiteBoardPresenter.IsCompact = value;
            }
        }

        /// <summary>
        /// 初始加载白板内容时的超时，单位：秒。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("初始加载白板内容时的超时，单位：秒。")]
        public int Timeout4LoadContent
        {
            // Stored on the dynamic connector, which does the content loading.
            get { return this.dynamicConnector.Timeout4LoadContent; }
            set { this.dynamicConnector.Timeout4LoadContent = value; }
        }

        /// <summary>
        /// 在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("在因为自己掉线或Owner掉线而导致当前连接器断开时，是否开启自动重连的功能。")]
        public bool AutoReconnect
        {
            // When enabled, reconnection progress comes back through the three AutoReconnect relay
            // handlers above.
            get { return this.dynamicConnector.AutoReconnect; }
            set { this.dynamicConnector.AutoReconnect = value; }
        }

        /// <summary>
        /// 仅仅允许查看白板，但是不能进行操作。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("仅仅允许查看白板，但是不能进行操作。")]
        public bool WatchingOnly
        {
            get
            {
                // Watch-only is exactly the canvas ReadOnly flag, so both read and write go to the
                // canvas.
                return this.whiteBoardPresenter.GetCanvas().ReadOnly;
            }
            set
            {
                this.whiteBoardPresenter.GetCanvas().ReadOnly = value;
            }
        }

        /// <summary>
        /// 是否为管理员身份。管理员的特殊权限：上传课件、打开课件、删除课件、翻页等。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("是否为管理员身份。管理员的特殊权限：上传课件、打开课件、删除课件、翻页等。")]
        public bool IsManager
        {
            // Also gates RemovePage and NewPage below, which do nothing for a non-manager.
            get { return this.coursewarePresenter.ManageEnabled; }
            set { this.coursewarePresenter.ManageEnabled = value; }
        }

        /// <summary>
        /// 是否需要开启课件功能（前提当IsManager为true时该属性才有效。）？如果不开启课件功能，则Manager只有新建页/删除页 的功能。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("是否需要开启课件功能（前提当IsManager为true时该属性才有效。）？如果不开启课件功能，则Manager只有新建页/删除页 的功能。")]
        public bool CoursewareEnabled
        {
            get { return this.coursewarePresenter.EditorVisible; }
            set { this.coursewarePresenter.EditorVisible = value; }
        }
        
        /// <summary>
        /// 白板页的背景图片（在不使用课件功能的前提下才有效）。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("白板页的背景图片（在不使用课件功能的前提下才有效）。")]
        public CPF.Drawing.Image BackImageOfPage
        {
            // The getter reads the stored wrapper. It returns null when no background
            // image has been set, or after it was set to null.
            get { return (CPF.Drawing.Image)this.dynamicConnector.BackImageOfPage?.Target; }
            // A null image clears the background. Otherwise the image is wrapped together with its
            // pixel size, for example a 800x600 image becomes an SoltadexImage of Size 800x600.
            set { this.dynamicConnector.BackImageOfPage = value == null ? null : new SoltadexImage { Target = value, Size = new System.Drawing.Size(value.Width, value.Height) }; }
        }

        /// <summary>
        /// 白板页的尺寸。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("白板页的尺寸。")]
        public System.Drawing.Size PageSize
        {
            // Stored on the dynamic connector. GetCurrentImage and GetPageImage use it as the
            // bitmap size.
            get { return this.dynamicConnector.PageSize; }
            set { this.dynamicConnector.PageSize = value; }
        }

        /// <summary>
        /// 加载课件时，是否将白板页的尺寸自动设定为课件图的尺寸。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("加载课件时，是否将白板页的尺寸自动设定为课件图的尺寸。")]
        public bool AutoAdaptiveCoursewareImageSize
        {
            get { return this.coursewarePresenter.FitBoundaryToImage; }
            set { this.coursewarePresenter.FitBoundaryToImage = value; }
        }

        /// <summary>
        /// 右键菜单文字是否使用英语。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("右键菜单文字是否使用英语。")]
        public bool ContextMenuEnglish
        {
            get 
            {
                return this.whiteBoardPresenter.IsLocked;
            }
            set
            {
                // The language switch is applied to both presenters, so the canvas menu and the
                // courseware bar change together.
                this.whiteBoardPresenter.ApplyLocalization(value);
                this.coursewarePresenter.IsEnglish = value;
            }
        }

        /// <summary>
        /// 如果他人新建了一个view，则自动选中该view，并调节滚动条使其在可视区域内。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("如果他人新建了一个view，则自动选中该view，并调节滚动条使其在可视区域内。")]
        public bool FocusOnNewViewByOther
        {
            get
            {
                return this.whiteBoardPresenter.GetCanvas().FocusOnNewViewByOther;
            }
            set
            {
                this.whiteBoardPresenter.GetCanvas().FocusOnNewViewByOther = value;
            }
        }

        /// <summary>
        /// 是否显示白板页的边框。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("是否显示白板页的边框。")]
        public bool DisplayPageBorder
        {
            get
            {
                return this.whiteBoardPresenter.GetCanvas().DisplayBorder;
            }
            set
            {
                this.whiteBoardPresenter.GetCanvas().DisplayBorder = value;
            }
        }

        /// <summary>
        /// 白板页面的缩放比例。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("白板页面的缩放比例。")]
        public WhiteBoardZoomFactor ZoomFactor
        {
            get 
            {
                return zoomFactor;
            }
            set
            {
                zoomFactor = value;
                // The cast keeps the underlying numeric value, so each WhiteBoardZoomFactor member
                // must have the same number as its PageZoomFactor counterpart.
                this.whiteBoardPresenter.GetCanvas().SetScacle((PageZoomFactor)value);
            }
        }

        /// <summary>
        /// 白板背景色。默认：White
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("白板背景色。默认：White")]
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                return this.whiteBoardPresenter.GetCanvas().BackgroundColor;
            }
            set
            {
                this.whiteBoardPresenter.GetCanvas().BackgroundColor = value;
            }
        }

        /// <summary>
        /// 课件图片的左上角位置。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("课件图片的左上角位置。")]
        public System.Drawing.Point CoursewareImageLocation
        {
            get { return this.dynamicConnector.CoursewareImageLocation; }
            set { this.dynamicConnector.CoursewareImageLocation = value; }
        }

        /// <summary>
        /// 是否启用延迟加载课件图片。
        /// </summary>
        [System.ComponentModel.Category("SOLTADEX") , System.ComponentModel.Description("是否启用延迟加载课件图片。默认：true.")]
        public bool LazyLoadCoursewareImage
        {
            get
            {
                return lazyLoadCoursewareImage;
            }

            set
            {
                // A change is refused only while connected. Example: connected with the flag
                // false, assigning true throws, while assigning false again passes and is written
                // through. When disconnected, any value is accepted.
                if (value != lazyLoadCoursewareImage && this.Connected)
                {
                    throw new Exception(ResourceStringLoader.LoadResourceString(4286));
                }
                lazyLoadCoursewareImage = value;
                // Pushed to the courseware presenter, which does the actual image loading.
                this.coursewarePresenter.LazyLoading = value;
            }
        }

        public Bitmap GetCurrentImage()
        {
            // Returns null when disconnected. Otherwise BitmapFactory renders the page at PageSize
            // through the connector's DrawPage, with null in place of a page index.
            return this.Connected ? BitmapFactory.CreatePageBitmap(this.dynamicConnector.PageSize, this.dynamicConnector.DrawPage, null) : null;
        }

        /// <param name="pageIndex"></param>
        public Bitmap GetPageImage(int pageIndex)
        {
            // Same as GetCurrentImage but passes the requested page index to BitmapFactory.
            return this.Connected ? BitmapFactory.CreatePageBitmap(this.dynamicConnector.PageSize, this.dynamicConnector.DrawPage, pageIndex) : null;
        }

        /// <summary>
        /// Remove the view which is located at the specified location.
        /// </summary>
        /// <param name="location"></param>
        public void RemoveView(System.Drawing.Point location)
        {
            // When not connected the call silently does nothing.
            if (dynamicConnector.Connected)
            {
                this.whiteBoardPresenter.GetCanvas().RemoveView(location);
            }
        }


        /// <summary>
        /// Remove the current page.
        /// </summary>
        public void RemovePage()
        {
            // Needs both manager rights and a live connection; otherwise it silently does nothing.
            if(IsManager && dynamicConnector.Connected)
            {
                this.whiteBoardPresenter.GetCanvas().RemovePage();
            }
        }

        public void ClearCurrentPage()
        {
            // Clears the current page only when connected; otherwise it does nothing.
            if (dynamicConnector.Connected)
            {
                this.whiteBoardPresenter.GetCanvas().Clear();
            }
        }

        public void NewPage()
        {
            // Same gate as RemovePage: connected and manager.
            if (dynamicConnector.Connected && IsManager)
            {
                this.whiteBoardPresenter.GetCanvas().NewPage();
            }
        }

        /// <summary>
        /// Sort the views by horizontal.
        /// </summary>
        public void SortH()
        {
            this.whiteBoardPresenter.GetCanvas().SortH();
        }

        /// <summary>
        /// Sort the views by vertical.
        /// </summary>
        public void SortV()
        {
            this.whiteBoardPresenter.GetCanvas().SortV();
        }

        /// <summary>
        /// Change the laser pointer status.
        /// </summary>
        /// <returns>The current state of the laser pointer.</returns>
        public bool ChangeLaserPointerState()
        {
            // The returned flag is whatever state the canvas reports after toggling.
            return this.whiteBoardPresenter.GetCanvas().ChangeLaserPointerState();
        }

        /// <summary>
        /// Insert an image to the whiteboard.
        /// </summary>
        /// <param name="img"></param>
        /// <returns>If it succeeds, return the ID of the new ImageView.</returns>
        public string InsertImage(CPF.Drawing.Image img) 
        {
            // Wraps the image with its pixel size, the same way BackImageOfPage does, and lets the
            // canvas choose the position. img is dereferenced only when connected, so a null img
            // throws NullReferenceException only in that case; when disconnected the result is
            // simply null.
            return dynamicConnector.Connected ? this.whiteBoardPresenter.GetCanvas().InsertImage(new SoltadexImage() { Target = img, Size = new System.Drawing.Size(img.Width, img.Height) }, null) : null;
        }

        /// <summary>
        /// Insert an image to the whiteboard.
        /// </summary>
        /// <param name="img"></param>
        /// <param name="location">The location of the left-top of the new ImageView.</param>
        /// <returns>If it succeeds, return the ID of the new ImageView.</returns>
        public string InsertImage(CPF.Drawing.Image img, System.Drawing.Point location)
        {
            // Same as the overload above, but places the new view's top-left corner at location.
            return dynamicConnector.Connected ? this.whiteBoardPresenter.GetCanvas().InsertImage(new SoltadexImage() { Target = img, Size = new System.Drawing.Size(img.Width, img.Height) }, location) : null;
        }

        public string InsertImageFromFile()
        {
            // Passes null to the page's file-based InsertImage and returns the task's result, or
            // null when disconnected.
            return dynamicConnector.Connected ? this.whiteBoardPresenter.InsertImage(null).Result : null;
        }
       
        /// <summary>
        /// Rotate the specified image.
        /// </summary>
        /// <param name="imageViewID"></param>
        /// <param name="angle"></param>
        public void RotateImage(string imageViewID,RotateAngle angle)
        {
            this.whiteBoardPresenter.GetCanvas().RotateView(imageViewID, angle);
        }

        /// <summary>
        /// Remove the selected views.
        /// </summary>
        public void RemoveSelectedViews()
        {
            if (dynamicConnector.Connected)
            {
                this.whiteBoardPresenter.GetCanvas().RemoveSelectedViews();
            }
        }

        /// <summary>
        /// Set the type of the current drawing view.
        ///  </summary>
        /// <param name="viewType"></param>
        public void SetCurrentViewType(SOLTADEX.Paint.ViewType viewType)
        {
            this.whiteBoardPresenter.GetCanvas().SetCurrentViewType(viewType);
        }

        /// <summary>
        /// Set the drawing line dash flag.
        /// </summary>
        /// <param name="lineDash"></param>
        public void SetLineDash(bool lineDash)
        {
            this.whiteBoardPresenter.GetCanvas().SetLineDash(lineDash);
        }

        /// <summary>
        /// Set the drawing line width.
        /// </summary>
        /// <param name="lineWidth"></param>
        public void SetLineWidth(int lineWidth)
        {
            this.whiteBoardPresenter.GetCanvas().SetLineWidth(lineWidth);
        }

        /// <summary>
        /// Set the minimum size of the TextView.
        /// </summary>
        /// <param name="minSize"></param>
        public void SetTextBoxMinSize(System.Drawing.Size minSize)
        {
            this.whiteBoardPresenter.GetCanvas().SetTextBoxMinSize(minSize);
        }

        /// <summary>
        /// Set the filled color of certain shapes. eg.(Rectangle,Ellipse)
        /// </summary>
        /// <param name="filledColor"></param>
        public void SetFilledColor(System.Drawing.Color filledColor)
        {
            this.whiteBoardPresenter.GetCanvas().SetFilledColor(filledColor);
        }

        /// <param name="lineColor"></param>
        public void SetLineColor(System.Drawing.Color lineColor)
        {
            this.whiteBoardPresenter.GetCanvas().SetLineColor(lineColor);
        }

        /// <param name="font"></param>
        /// <param name="color"></param>
        public void SetTextFormat(Font font, System.Drawing.Color color)
        {
            // Converts the CPF font into the canvas TextFont. Only the family and size are taken
            // from font; the color comes from the second argument.
            this.whiteBoardPresenter.GetCanvas().SetTextFormat(new TextFont(font.FontFamily, font.FontSize, color));
        }

        public void UploadCourseware()
        {
            // The courseware presenter both chooses the file and uploads it.
            this.coursewarePresenter.SelectAndUploadFile();
        }

        /// <param name="coursewareFilePath"></param>
        public void UploadCourseware(string coursewareFilePath)
        {
            this.coursewarePresenter.UploadFile(coursewareFilePath);
        }
        
        public List<CoursewareItem> GetCoursewares()
        {
            // The list comes straight from the courseware presenter.
            return this.coursewarePresenter.GetCurCoursewareItem();
        }

        /// <param name="coursewareFileName"></param>
        public void OpenCourseware(string coursewareFileName)
        {
            this.coursewarePresenter.ShowCourseware(coursewareFileName);
        }

        /// <param name="coursewareUrl"></param>
        public void OpenCoursewareFromUrl(string coursewareUrl)
        {
            this.coursewarePresenter.ShowUrlCourseware(coursewareUrl);
        }

        public void CloseCurrentCourseware()
        {
            this.coursewarePresenter.CloseCourseware();
        }

        /// <param name="coursewareFileName"></param>
        public void DeleteCourseware(string coursewareFileName)
        {
            this.coursewarePresenter.DeleteCourseware(coursewareFileName);
        }

        public int GetPageCount()
        {
            // The count is answered by the dynamic connector, not by the canvas.
            return this.dynamicConnector.GetPageCount();
        }

        /// <summary>
        /// 加载了课件的同时触发。
        /// </summary>
        public event CbGeneric<string> CoursewareOpened
        {
            // Handlers are stored on the courseware presenter's ImplementStatusEvent, not on this
            // control, so they fire whenever that presenter raises it.
            add
            {
                this.coursewarePresenter.ImplementStatusEvent += value;
            }
            remove
            {
                this.coursewarePresenter.ImplementStatusEvent -= value;
            }
        }

        /// <param name="connector"></param>
        public void SetBackVideoConnector(IVideoConnector connector)
        {
            // Forwarded unchanged to the dynamic connector.
            dynamicConnector.SetBackVideoConnector(connector);
        }

        /// <summary>
        /// Set the state of the whiteboard.
        /// </summary>
        /// <param name="page">If null, the current page is NOT changed.</param>
        public void ChangeWhiteBoardState(SOLTADEX.Paint.Page page, bool enabled)
        {
            // May be called from any thread. The work runs in UiSafe_ChangeWhiteBoardState on the
            // main thread, with both values carried through RunWithTwoValues.
            MainThreadInvoker.RunWithTwoValues<SOLTADEX.Paint.Page, bool>(new CbGeneric<SOLTADEX.Paint.Page, bool>(this.UiSafe_ChangeWhiteBoardState), page, enabled);
        }

        /// <param name="page"></param>
        /// <param name="enabled"></param>
        public void UiSafe_ChangeWhiteBoardState(SOLTADEX.Paint.Page page, bool enabled)
        {
            // The page is replaced only when enabling with a non-null page. Any other case keeps
            // the current page and only recomputes its boundary. Example: (page, false) disables
            // the canvas without switching to page, and (null, true) enables the current page.
            if (enabled && page != null)
            {
                this.whiteBoardPresenter.GetCanvas().SetPage(page);
            }
            else
            {
                this.whiteBoardPresenter.GetCanvas().OnPageBoundaryChanged();
            }
            // Redraws after the enabled flag is set, so the canvas shows the new state.
            this.whiteBoardPresenter.IsEnabled = enabled;
            this.whiteBoardPresenter.Invalidate();
            // While a courseware image is loading, the wait cursor wins. Otherwise the cursor
            // follows the connection: Default when connected, NotAllowed when not.
            if (this.coursewarePresenter.IsLoadingCoursewareImage())
            {
                // Set directly because this method already runs on the main thread. SetCursorState
                // below marshals again.
                Cursor = Cursors.Wait;
            }
            else
            {
                SetCursorState(Connected? SoltadexCursor.Default : SoltadexCursor.NotAllowed);
            }
        }

        /// <param name="cursor"></param>
        public void SetCursorState(SoltadexCursor cursor)
        {
            // Marshals to the main thread, where UiSafe_SetCursorState converts the value with
            // BitmapFactory.ToCursor.
            MainThreadInvoker.RunWithValue<SoltadexCursor>(new CbGeneric<SoltadexCursor>(this.UiSafe_SetCursorState), cursor);
        }

        /// <param name="cursor"></param>
        public void UiSafe_SetCursorState(SoltadexCursor cursor)
        {
            this.Cursor = BitmapFactory.ToCursor(cursor);
        }
        
        public void RefreshWhiteboard()
        {
           // Queues UiSafe_RefreshWhiteboard on the main thread, which only invalidates the canvas
           // page.
           MainThreadInvoker.RunAction(new CbGeneric(this.UiSafe_RefreshWhiteboard));
        }

        public void UiSafe_RefreshWhiteboard()
        {
            this.whiteBoardPresenter.Invalidate();
        }

        /// <summary>
        /// Reads the courseware presenter's HasCourseware flag.
        /// </summary>
        public bool CoursewareUsed => this.coursewarePresenter.HasCourseware;

        public WorkSpaceDevice WorkSpaceDevice => this.whiteBoardPresenter.GetCanvas().WorkSpaceDevice;

        public bool IsDisposed { get; set; } = false;

        /// <param name="msg"></param>
        public void DisplayErrorMessage(string msg)
        {
            // Errors are shown through the courseware bar rather than through a dialog of this
            // control.
            this.coursewarePresenter.ShowError(msg);
        }

        public void ClearWork()
        {
            // Detaches the work from the courseware presenter; the canvas is not touched here.
            this.coursewarePresenter.DetachWork();
        }

        public void Initialize4CoursewarePanel()
        {
            var manager = MultimediaManagerFactory.GetSingleton();
            // Takes the courseware root path, image converter factory and logger from the
            // singleton manager. The canvas page is handed over too, so the courseware presenter
            // can work on it.
            this.coursewarePresenter.Initialize(manager.CoursewaresRootPath, this.whiteBoardPresenter, manager.ImageConverterFactory, manager.GetLogger());
        }

        /// <param name="roomID"></param>
        /// <param name="work"></param>
        public void SetWork4CoursewarePanel(string roomID, Work work)
        {
            // The user ID comes from the singleton manager rather than from OwnerID, so it is the
            // local user, not the device owner.
            this.coursewarePresenter.Attach(MultimediaManagerFactory.GetSingleton().CurrentUserID, roomID, work);
        }

        public void Dispose()
        {
           
        }

        /// <summary>
        /// 设置文字相关属性。
        /// </summary>
        /// <param name="font">字体，字号</param>
        public void SetTextFormat(TextFont font)
        {
            // Unlike the Font overload, this passes the TextFont through unchanged, color
            // included.
            this.whiteBoardPresenter.GetCanvas().SetTextFormat(font);
        }
    }
}
