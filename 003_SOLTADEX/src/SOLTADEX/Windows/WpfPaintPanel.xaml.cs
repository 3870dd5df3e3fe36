/*
 * A WPF user control that serves as a paint surface: it turns WPF rendering and input into the
 * panel's own events, with positions as System.Drawing points and keys as Win32 virtual-key codes.
 * A loaded flag, set on Loaded and cleared on Unloaded, gates rendering and the mouse handlers, so
 * nothing is raised while the control is out of the visual tree. On each WPF render pass, OnRender
 * wraps the DrawingContext in a new WpfRenderer and hands it to Paint subscribers. Coordinate
 * conversion, cursor setting, Ctrl detection and message boxes go to the WPF framework.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Threading;
using System.Timers;
using System.Windows.Interop;
using SOLTADEX.Passive;
using SOLTADEX;
using App.Rendering.Wpf;

using SOLTADEX.Paint;

namespace SOLTADEX.Windows
{
    /// <summary>
    /// WpfPaintPanel.xaml 的交互逻辑
    /// </summary>
    public partial class WpfPaintPanel : UserControl, IPaintPanel, IPanel
    {
        /// <summary>
        /// These declarations hide the same-named WPF events (UIElement.MouseDown, KeyDown,
        /// MouseWheel, FrameworkElement.SizeChanged and others), so code holding a WpfPaintPanel or
        /// the interface subscribes to these point- and key-code-based events rather than the
        /// routed ones.
        /// </summary>
        public event ESBasic.CbGeneric<bool, System.Drawing.Point> MouseDown;
        public event ESBasic.CbGeneric<bool, System.Drawing.Point> MouseUp;
        public event Action<System.Drawing.Point> MouseMove;
        public event ESBasic.CbGeneric<int, bool> PreviewKeyDown;
        public event Action<int> KeyDown;
        public event Action<int> KeyUp;
        public event ESBasic.CbGeneric<int> MouseWheel;
        public event Action Scroll;
        public event ESBasic.CbGeneric SizeChanged;
        public event ESBasic.CbGeneric<System.Drawing.Point, bool> MouseMove2;
        public event Action MouseHover;
        public event ESBasic.CbGeneric<ISysRender> Paint;

        private SoltadexMatrix matrix;
        private WpfRenderer renderer;
        /// <summary>
        /// Offset passed to each WpfRenderer created in OnRender while AutoScroll is true;
        /// otherwise an empty point is passed.
        /// </summary>
        private System.Drawing.Point autoScrollPosition;
        /// <summary>
        /// True only between Loaded and Unloaded; OnRender, OnPreviewMouseUp, OnMouseMove and
        /// OnMouseLeave return at once while it is false.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Held as a plain object and stored exactly as given by the setter, with no type or null
        /// check.
        /// </summary>
        private object parentWindow;

        /// <summary>
        /// 获取一个值，该值指示此对象是否已被释放。如果为 True 表示已经被释放
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return true;

            }
        }
        /// <summary>
        /// 返回父窗体
        /// </summary>
        public object ParentWindow
        {
            get
            {
                return this.parentWindow;

            }
            set
            {
                this.parentWindow = value;
            }
        }
        /// <summary>
        /// 视口工具，定义了视口的缩放，窗体内容的大小
        /// </summary>
        public SoltadexMatrix Matrix
        {
            get
            {
                return null;
            }
            set
            {

            }
        }
        /// <summary>
        /// 对象被创建之后需要调用的函数，使其可以获得GUI支持
        /// </summary>
        public WpfPaintPanel()
        {
            InitializeComponent();
            // The anonymous delegates pass null for the event args, which OnPanelLoaded and
            // OnPanelUnloaded ignore; Loaded and Unloaded can fire more than once as the control
            // leaves and rejoins a tree, so the flag follows its current state.
            this.Loaded += delegate (object o, RoutedEventArgs args) { OnPanelLoaded(this, null); };
            this.Unloaded += delegate (object o, RoutedEventArgs args) { OnPanelUnloaded(this, null); };
        }

        void OnPanelLoaded(object sender, RoutedEventArgs e)
        {
            this.isLoaded = true;

        }

        void OnPanelUnloaded(object sender, RoutedEventArgs e)
        {
            this.isLoaded = false;

        }
     
        /// <summary>
        /// WPF calls this when it needs the control's retained drawing rebuilt, and the
        /// DrawingContext is only valid during this call, so a fresh renderer is built each time
        /// instead of being kept in the renderer field.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!this.isLoaded)
            {
                return;
            }
            if (this.Paint != null)
            {
                // Any exception from a Paint subscriber is caught and discarded, so it does not
                // escape into WPF's layout and render pass; the frame just keeps whatever was
                // drawn before the throw.
                try
                {
                    this.Paint(new WpfRenderer(drawingContext, this, this.Matrix, this.AutoScroll ? this.autoScrollPosition : new System.Drawing.Point()));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 当窗体被改变的时候的呼入的事件
        /// </summary>
        private void InvokeSizeChongedEvent()
        {

        }
        /// <summary>
        /// 当窗体的状态（显示/隐藏）改变的时候的呼入的事件
        /// </summary>
        private void InvokeFormStateChanged()
        {

        }

        //KeyDown
        internal void HandleKeyDown(object sender, KeyEventArgs e)
        {

            // KeyInterop.VirtualKeyFromKey maps the WPF Key to its Win32 virtual-key code, e.g.
            // Key.A gives 65; exceptions from subscribers are swallowed, as in the other key
            // handlers.
            if (this.KeyDown != null)
            {
                try
                {
                    this.KeyDown(KeyInterop.VirtualKeyFromKey(e.Key));

                }
                catch (Exception)
                {
                }
            }
        }
        //Scroll
        void OnScroll(object sender, EventArgs e)
        {
            if (this.Scroll != null)
            {
                // Unlike the key handlers, no try block surrounds this call, so an exception from
                // a Scroll subscriber reaches the caller.
                this.Scroll();

            }
        }

        private void RefreshCursor()
        {

        }

        void AdaptSize(int count)
        {

        }
        //PreviewKeyDown
        internal void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.PreviewKeyDown != null)
            {
                try
                {
                    // WPF reports F10 as Key.System with the real key in SystemKey, so the second
                    // argument is true exactly when F10 was pressed; e.Key then gives the
                    // virtual-key code of Key.System, not of F10.
                    this.PreviewKeyDown(KeyInterop.VirtualKeyFromKey(e.Key), e.SystemKey == Key.F10);

                }
                catch (Exception)
                {
                }
            }
        }
        //KeyUp
        internal void HandleKeyUp(object sender, KeyEventArgs e)
        {
            if (this.KeyUp != null)
            {
                try
                {
                    this.KeyUp(KeyInterop.VirtualKeyFromKey(e.Key));

                }
                catch (Exception)
                {
                }
            }
        }
        //PreviewMouseUp
        void OnPreviewMouseUp(object sender, MouseEventArgs e)
        {
            // Ignored while unloaded; the bool sent to MouseUp is true when the left button is
            // released at the moment of the event, and the position is relative to this control.
            if (!this.isLoaded)
            {
                return;
            }
            if (this.MouseUp != null)
            {
                this.MouseUp(e.LeftButton == MouseButtonState.Released, MouseHelper.ConvertPoint(e.GetPosition(this)));

            }
        }
        //MouseMove
        void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!this.isLoaded)
            {
                return;
            }
            if (this.MouseMove != null)
            {
                this.MouseMove(MouseHelper.ConvertPoint(e.GetPosition(this)));

            }
            // MouseMove2 gets the same position plus whether the event's sender is this control
            // itself; MouseMove subscribers always run first, then the cursor refresh.
            if (this.MouseMove2 != null)
            {
                this.MouseMove2(MouseHelper.ConvertPoint(e.GetPosition(this)), sender == this);

            }

            RefreshCursor();

        }
        //MouseLeave
        void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.isLoaded)
            {
                return;
            }

            RefreshCursor();

        }
        /// <summary>
        /// 返回窗体工作区的矩形
        /// </summary>
        public System.Drawing.Rectangle Bounds
        {
            get
            {
                return default(System.Drawing.Rectangle);

            }
        }
        /// <summary>
        /// Implemented explicitly because FrameworkElement already has a double Width, and an int
        /// property with the same name could not sit on the class itself; the same applies to
        /// Height.
        /// </summary>
        int IPaintPanel.Width
        {
            get
            {
                return 0;

            }
        }
        int IPaintPanel.Height
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// 窗体的背景颜色
        /// </summary>
        public System.Drawing.Color BackColor
        {
            get
            {
                return default(System.Drawing.Color);
            }
            set
            {

            }
        }
        /// <summary>
        /// 窗体滚动条的位置
        /// </summary>
        public System.Drawing.Point AutoScrollPosition
        {
            get
            {
                return default(System.Drawing.Point);
            }
            set
            {

            }
        }
        /// <summary>
        /// 终端窗体的区域的大小，本示例会自动计滚动条变化
        /// </summary>
        public System.Drawing.Size Size
        {
            get
            {
                return default(System.Drawing.Size);

            }
            set
            {

            }
        }
        /// <summary>
        /// 内容的自动滚动条是否开启
        /// </summary>
        public bool AutoScroll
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
        /// 设置终端窗体的最小的滚动范围，如果当前不需要滚动条则返回 Size.Empty
        /// </summary>
        public System.Drawing.Size AutoScrollMinSize
        {
            get
            {
                return default(System.Drawing.Size);

            }
            set
            {

            }
        }
        /// <summary>
        /// 让某一函数执行，但该函数在GUI主线程中执行
        /// </summary>
        /// <param name="action">函数</param>
        public void ActionOnUI(ESBasic.CbGeneric action)
        {

        }
        /// <summary>
        /// 获得鼠标位置
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Point GetCursorPosition()
        {
            return default(System.Drawing.Point);
        }
        /// <summary>
        /// 设置鼠标光标
        /// </summary>
        /// <param name="cursor"></param>
        public void SetCursor(SoltadexCursor cursor)
        {
            // FrameworkElement.Cursor only applies while the pointer is over this control;
            // WpfCast.GetCursor does the mapping from SoltadexCursor.
            this.Cursor = WpfCast.GetCursor(cursor);
        }
        /// <summary>
        /// 另一种判断 Ctrl 状态的方法
        /// </summary>
        /// <returns></returns>
        public bool IsCtrlDown()
        {
            // Masking with Control makes this true whether the left or right Ctrl key is down, and
            // also when other modifiers are held, e.g. Ctrl+Shift.
            return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        }
        /// <summary>
        /// 创建文本编辑窗口
        /// </summary>
        /// <param name="content">编辑框初始的文本</param>
        /// <param name="font">编辑框的文本格式</param>
        /// <returns></returns>
        public ITextEditForm CreateTextEditForm(string content, TextFont font)
        {
            ITextEditForm result = null;
            // The local is captured by the closure, so the method returns whatever value it holds
            // once ActionOnUI has returned.
            this.ActionOnUI(delegate ()
            {
                result = WpfTextEditForm.CreateInstance(content, font, this);
            }
            );
            return result;
        }
        /// <summary>
        /// 将一个点转换到屏幕坐标系统
        /// </summary>
        /// <param name="p">一个点</param>
        /// <returns>转换之后的点</returns>
        public System.Drawing.Point PointToScreen(System.Drawing.Point p)
        {
            // This calls WPF's Visual.PointToScreen overload, which takes System.Windows.Point, so
            // it is not recursive; WPF throws InvalidOperationException if the control is not
            // attached to a PresentationSource.
            System.Windows.Point p2 = this.PointToScreen(MouseHelper.ConvertPoint(p));
            return MouseHelper.ConvertPoint(p2);
        }
        /// <summary>
        /// 将一个点进行逆转换
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public System.Drawing.Point PointToClient(System.Drawing.Point p)
        {

            // Visual.PointFromScreen inverts PointToScreen and likewise throws while the control
            // has no PresentationSource.
            System.Windows.Point p2 = this.PointFromScreen(MouseHelper.ConvertPoint(p));
            return MouseHelper.ConvertPoint(p2);

        }
        /// <summary>
        /// 让窗体失效
        /// </summary>
        public void Refresh()
        {

        }
        /// <summary>
        /// 显示一个消息框
        /// </summary>
        /// <param name="msg">消息字符串</param>
        public void ShowMessageBox(string msg)
        {
            // Shows a modal box with no owner window and blocks the caller until the user closes
            // it.
            MessageBox.Show(msg);
        }
    }

}
