/*
 * Wraps a CPF control so it can serve as the IPaintPanel and IPanel drawing surface. It turns CPF
 * mouse, wheel, key and size events into the panel's own CbGeneric events, with System.Drawing
 * points and int key codes. On each render it gives Paint listeners a PassiveRenderer bound to the
 * current drawing context, with the panel's zoom applied. InitializeComponent has to run first,
 * because it creates the Matrix and renderer that OnRender uses. The key handlers keep a Ctrl flag
 * that IsCtrlDown reads, and several IPanel members return fixed values or ignore what is set on
 * them.
 */
using ESBasic;
using SOLTADEX.Paint;
using SOLTADEX.Passive;
using Rendering;
using System.Drawing;
using DrawingContext = CPF.Drawing.DrawingContext;
using Size = System.Drawing.Size;
using CPF;
using CPF.Input;
using CPF.Controls;
using GControl = CPF.Controls.Control;
using SOLTADEX.Linux;
using CPF.Design;
using Point = CPF.Drawing.Point;
using CPF.Drawing;
using MainThreadLaunchers;
using TextEditing;
using Extensions;
using BitmapConversion;

namespace PanelControls
{
    [DesignerLoadStyle("res://SOLTADEX.Linux/Stylesheet1.css")]
    internal class RenderPanel : GControl, IPaintPanel, IPanel
    {
        public event CbGeneric<bool, System.Drawing.Point> MouseDown;
        public event CbGeneric<bool, System.Drawing.Point> MouseUp;
        public event CbGeneric<System.Drawing.Point> MouseMove;
        public event CbGeneric<int, bool> PreviewKeyDown;
        public event CbGeneric<int> KeyDown;
        public event CbGeneric<int> KeyUp;
        public event CbGeneric<int> MouseWheel;
        public event CbGeneric Scroll;
        public event CbGeneric SizeChanged;
        public new event CbGeneric DoubleClick;
        public event CbGeneric<System.Drawing.Point, bool> MouseMove2;
        public new event CbGeneric<ISysRender> Paint;
        /// <summary>
        /// Holds the panel's zoom. InitializeComponent sets Scale to 1, and OnRender and RenderSize
        /// multiply by it.
        /// </summary>
        public SoltadexMatrix Matrix { get; set; }

        /// <summary>
        /// Creates the renderer and the unzoomed matrix and passes the control's mouse, key and
        /// size events on to the panel's own events.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.Matrix = new SoltadexMatrix { Scale = 1 };
            this.passiveRenderer = new PassiveRenderer();
            base.MouseDown += OnPanelMouseDown;
            base.MouseUp += OnPanelMouseUp;
            base.MouseMove += OnPanelMouseMove;
            base.MouseWheel += OnPanelMouseWheel;
            base.KeyDown += OnPanelKeyDown;
            base.KeyUp += OnPanelKeyUp;
            this.DesiredSizeChanged += (a, b) => RaiseSizeChanged();
        }

        private void OnPanelMouseWheel(object a, CPF.Input.MouseWheelEventArgs b)
        {
            // The vertical wheel delta is passed on with its sign, so listeners can tell scrolling
            // up from scrolling down. The value is truncated to an int.
            MouseWheel?.Invoke((int)b.Delta.Y);
        }

        protected override void OnCaptureMouse()
        {
            base.OnCaptureMouse();
        }

        private void RaiseSizeChanged()
        {
            SizeChanged?.Invoke();
        }

        /// <summary>
        /// This is static, so it holds the horizontal scale of whichever panel rendered last, not a
        /// value for each instance.
        /// </summary>
        internal static float RenderScale { get; set; }

        protected override void OnRender(DrawingContext ctx)
        {
            base.OnRender(ctx);
            float x = 0;
            float y = 0;
            var o1 = this.PointToView(new Point(x, y));

            // The new matrix combines the context's scale with the panel's zoom and keeps the
            // context's offset. M12 and M21 are not copied, so any rotation or skew in the
            // incoming transform is dropped. For example, with M11 = 1.5 and Matrix.Scale = 2,
            // drawing is scaled by 3.
            var matrix = new CPF.Drawing.Matrix();
            RenderScale = ctx.Transform.M11;
            matrix.Scale(Matrix.Scale * ctx.Transform.M11, Matrix.Scale * ctx.Transform.M22);
            matrix.OffsetX = ctx.Transform.OffsetX;
            matrix.OffsetY = ctx.Transform.OffsetY;

            ctx.Transform = matrix;
            // The context is bound only after its transform is replaced, so Paint handlers draw
            // with the zoomed transform.
            this.passiveRenderer.SetDrawingContext(ctx);

            if (this.Paint != null)
            {
                this.Paint(this.passiveRenderer);
            }
        }

        /// <summary>
        /// 根据缩放倍数渲染图片大小
        /// </summary>
        void RenderSize()
        {
            // With Width 200 and Scale 2, offsetX = (200 - 400) / 2 = -100, and the horizontal
            // ScaleAt centre is 100 - 400 / 2 = -100. The result goes into RenderTransform instead
            // of the drawing context.
            var matrix = new CPF.Drawing.Matrix();
            float offsetX = (this.Width.Value - this.Width.Value * this.Matrix.Scale) / 2f;
            float offsetY = (this.Height.Value - this.Height.Value * this.Matrix.Scale) / 2f;
            matrix.ScaleAt(this.Matrix.Scale, this.Matrix.Scale, -offsetX - this.Width.Value * this.Matrix.Scale / 2f, -offsetY - this.Height.Value * this.Matrix.Scale / 2f);

            RenderTransform = new MatrixTransform(matrix);
            Invalidate();
        }

        private void RaiseScrollReset()
        {
            Scroll?.Invoke();
            // Scroll is raised before the reset, so listeners still see the old AutoScrollPosition
            // during the callback.
            autoScrollPosition = new System.Drawing.Point(0, 0);
        }

        /// <summary>
        /// This is true only when a key goes down with exactly Control held, so Ctrl+Shift leaves
        /// it false. Releasing any key clears it.
        /// </summary>
        internal bool ctrlKeyDown;

        /// <summary>
        /// 键盘抬起事件
        /// </summary>
        internal void OnPanelKeyUp(object sender, CPF.Input.KeyEventArgs e)
        {
            // This is cleared on every key release, even when no KeyUp listener is attached.
            ctrlKeyDown = false;
            if (KeyUp != null)
            {
                int keyCode = (int)e.Key;

                KeyUp.Invoke(keyCode);
            }
        }


        /// <summary>
        /// 检测键盘事件
        /// </summary>
        internal void OnPanelKeyDown(object sender, CPF.Input.KeyEventArgs e)
        {
            // The converted key is passed only to PreviewKeyDown. KeyDown and KeyUp receive the
            // raw CPF key value, which is the same number (see KeyCodeConverter).
            int convertedKey = KeyCodeConverter.ToKeyCode(e.Key);//按键
            if (PreviewKeyDown != null)
            {
                PreviewKeyDown.Invoke(convertedKey, e.Modifiers == CPF.Input.InputModifiers.Control);
            }
            // The flag is set after PreviewKeyDown runs. A listener that calls IsCtrlDown during
            // the preview still sees the value from the previous key event.
            ctrlKeyDown = e.Modifiers == CPF.Input.InputModifiers.Control;

            if (KeyDown != null)
            {
                int keyCode = (int)e.Key;
                KeyDown.Invoke(keyCode);
            }
        }

        private void OnPanelMouseMove(object sender, CPF.Input.MouseEventArgs e)
        {
            var p = e.Location;
            System.Drawing.Point point;
            // The point is built only for listeners that exist. Both events get the same
            // coordinates, truncated from floats to ints.
            if (MouseMove != null)
            {
                point = new System.Drawing.Point((int)p.X, (int)p.Y);
                this.MouseMove(point);
            }
            if (this.MouseMove2 != null)
            {
                point = new System.Drawing.Point((int)p.X, (int)p.Y);
                this.MouseMove2(point, e.LeftButton == CPF.Input.MouseButtonState.Pressed);
            }
        }

        private void OnPanelMouseUp(object sender, CPF.Input.MouseEventArgs e)
        {
            var p = e.Location;
            System.Drawing.Point point = new System.Drawing.Point((int)p.X, (int)p.Y);
            // The flag reports whether the left button's state is Released when the event fires,
            // not which button triggered it.
            this.MouseUp?.Invoke(e.LeftButton == CPF.Input.MouseButtonState.Released, point);
        }
        private void OnPanelMouseDown(object sender, CPF.Input.MouseEventArgs e)
        {
            var p = e.Location;
            System.Drawing.Point point = new System.Drawing.Point((int)p.X, (int)p.Y);
            // The flag is true only when the left button is pressed at this moment. Other buttons
            // still raise MouseDown, with false.
            this.MouseDown?.Invoke(e.LeftButton == CPF.Input.MouseButtonState.Pressed, point);
        }
        /// <summary>
        /// This hides the base Bounds and returns a rectangle in screen coordinates, built by
        /// GetBoundsOnScreen.
        /// </summary>
        new public System.Drawing.Rectangle Bounds
        {
            get
            {
                return ControlExtensions.GetBoundsOnScreen(this);
            }
        }

        /// <summary>
        /// The laid-out width is truncated toward zero, so 99.7 becomes 99.
        /// </summary>
        int IPaintPanel.Width
        {
            get
            {
                return (int)ActualSize.Width;
            }
        }

        int IPaintPanel.Height
        {
            get
            {
                return (int)ActualSize.Height;
            }
        }

        public bool IsDisposed
        {
            get
            {
                // The panel reports itself as disposed whenever it is not initialized, including
                // before initialization has finished.
                return !this.IsInitialized;
            }
        }
        /// <summary>
        /// The getter always returns white and the setter discards its value.
        /// </summary>
        public System.Drawing.Color BackColor
        {
            get
            {
                return System.Drawing.Color.White;
            }
            set
            {
            }
        }

        System.Drawing.Point autoScrollPosition;
        public System.Drawing.Point AutoScrollPosition
        {
            get
            {
                return autoScrollPosition;
            }
            set
            {
                autoScrollPosition = value;
            }
        }

        /// <summary>
        /// AutoScroll is always false, and AutoScrollMinSize is always 100 by 100. Assignments to
        /// either are ignored.
        /// </summary>
        public bool AutoScroll
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public System.Drawing.Size AutoScrollMinSize
        {
            get
            {
                return new Size(100, 100);
            }
            set
            {
            }
        }

        /// <summary>
        /// The getter reads ActualSize, while the setter writes Width and Height, so the getter
        /// reports the laid-out size rather than the value just assigned.
        /// </summary>
        System.Drawing.Size IPanel.Size
        {
            get
            {
                return new Size((int)ActualSize.Width, (int)ActualSize.Height);
            }
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public object ParentWindow
        {
            get;
            set;
        }

        /// <summary>
        /// When the panel is not initialized, the action is dropped without running and without any
        /// notice.
        /// </summary>
        public void ActionOnUI(CbGeneric foo)
        {
            if (this.IsInitialized)
            {
                MainThreadInvoker.RunAction(foo);
            }
        }

        public System.Drawing.Point GetCursorPosition()
        {
            var p = CPF.Input.MouseDevice.Location;
            return new System.Drawing.Point(p.X, p.Y);
        }


        public void SetCursor(SoltadexCursor cursor)
        {
            this.Cursor = BitmapFactory.ToCursor(cursor);
        }

        public bool IsCtrlDown()
        {
            return ctrlKeyDown;
        }

        /// <summary>
        /// 创建编辑文本窗口
        /// </summary>
        public ITextEditForm CreateTextEditForm(string text, TextFont font)
        {
            return new TextEditWindow(text, font);
        }


        /// <summary>
        /// The point goes through CPF's PointToScreen and is then converted back by
        /// CpfRenderHelper.
        /// </summary>
        public System.Drawing.Point PointToScreen(System.Drawing.Point p)
        {
            CPF.Drawing.Point p1 = new Point(p.X, p.Y);
            var p2 = base.PointToScreen(p1);
            var p3 = CpfRenderHelper.Convert4CPF_Point(p2);
            return p3;
        }

        public System.Drawing.Point PointToClient(System.Drawing.Point p)
        {
            // The client coordinates are truncated to ints, so fractional positions round toward
            // zero.
            CPF.Drawing.Point p1 = base.PointToClient(new Point(p.X, p.Y));
            return new System.Drawing.Point((int)p1.X, (int)p1.Y);
        }


        public void Refresh()
        {
            // This only marks the control for redraw, so Paint listeners run later, from OnRender.
            this.Invalidate();
        }

        public void ShowMessageBox(string text)
        {
            MessageBox.Show(text);
        }

        bool IPaintPanel.Focus()
        {
            // The interface method forwards to the control's own Focus and returns its result.
            return this.Focus();
        }
        private PassiveRenderer passiveRenderer;
    }
}
