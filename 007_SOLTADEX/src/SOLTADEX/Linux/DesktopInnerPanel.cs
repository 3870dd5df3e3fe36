/*
 * Serves as a CPF display surface for a remote desktop: DrawImage turns each ARGB32 frame into a
 * bitmap, stores it with its source and destination rectangles, and invalidates the control so
 * OnRender draws it, with the frame's VideoParameters text on top. Input comes from the
 * ScrollViewer assigned through ContentScrollViewer. Mouse positions get the viewer's scroll
 * offsets added and key codes go through KeyCodeConverter, then both are republished through the
 * control's own events. ContentScrollViewer must be set before mouse input, keyboard forwarding or
 * Size can work, because those paths use _rootViewer. Several IDesktopPanel members return fixed
 * values or ignore what they are given.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CPF;
using CPF.Design;
using CPF.Drawing;
using CPF.Controls;
using ESBasic;
using System.Diagnostics;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;
using BitmapConversion;
using System.Drawing;
using Multimedia;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Bitmap = CPF.Drawing.Bitmap;
using Brush = CPF.Drawing.Brush;
using Font = CPF.Drawing.Font;

namespace SOLTADEX.Linux
{
    /// <summary>
    /// Implements IDesktopPanel by forwarding CPF input as plain ints and System.Drawing points,
    /// and by rendering pushed frames itself.
    /// </summary>
    [DesignerLoadStyle("res://Cpf.SOLTADEX.Demos.Simplest/Stylesheet1.css")]
    public class DesktopInnerPanel : Control, SOLTADEX.Passive.RemoteDesktop.IDesktopPanel
    {
        /// <summary>
        /// Null until ContentScrollViewer is assigned; GetCorectPosOfImg and Size read it without a
        /// null check.
        /// </summary>
        ScrollViewer _rootViewer;
        /// <summary>
        /// Each event below has a private backing delegate hidden from the debugger, and
        /// hand-written add/remove accessors that update it without a lock.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric _Scroll;
        public event CbGeneric Scroll
        {
            add
            {
                // Lock-free update: read the current delegate, build the combined one, and let
                // CompareExchange store it only if the field still holds that snapshot.
                var value2 = this._Scroll;
                CbGeneric comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric)Delegate.Combine(comparand, (value));
                    // CompareExchange returns what the field held; if another thread changed it
                    // after the read, that value differs from comparand and the loop retries with
                    // it. A concurrent add is therefore never lost.
                    value2 = Interlocked.CompareExchange(ref this._Scroll, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._Scroll;
                CbGeneric comparand;
                do
                {
                    comparand = value2;
                    // Delegate.Remove returns the list without the last matching handler, or null
                    // when nothing is left; it returns the list unchanged if the handler is
                    // absent.
                    var value3 = (CbGeneric)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._Scroll, value3, comparand);
                }
                while (value2 != comparand);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<int> _KeyUp;
        /// <summary>
        /// Raised with the converted key code when a key is released while this control has focus.
        /// </summary>
        public event CbGeneric<int> KeyUp
        {
            add
            {
                var value2 = this._KeyUp;
                CbGeneric<int> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<int>)Delegate.Combine(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._KeyUp, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._KeyUp;
                CbGeneric<int> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<int>)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._KeyUp, value3, comparand);
                }
                while (value2 != comparand);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric _SizeChanged;
        /// <summary>
        /// Raised from DesktopInnerPanel_PropertyChanged, so it fires for any property change of
        /// this control, not just size changes.
        /// </summary>
        public event CbGeneric SizeChanged
        {
            add
            {
                var value2 = this._SizeChanged;
                CbGeneric comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric)Delegate.Combine(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._SizeChanged, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._SizeChanged;
                CbGeneric comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._SizeChanged, value3, comparand);
                }
                while (value2 != comparand);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<int> _KeyDown;
        /// <summary>
        /// Raised with the converted key code when a key is pressed while this control has focus.
        /// </summary>
        public event CbGeneric<int> KeyDown
        {
            add
            {
                var value2 = this._KeyDown;
                CbGeneric<int> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<int>)Delegate.Combine(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._KeyDown, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._KeyDown;
                CbGeneric<int> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<int>)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._KeyDown, value3, comparand);
                }
                while (value2 != comparand);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<int> _MouseWheel;
        /// <summary>
        /// Carries the wheel's vertical delta, truncated to int; raised only while _autoScroll is
        /// true.
        /// </summary>
        public event CbGeneric<int> MouseWheel
        {
            add
            {
                var value2 = this._MouseWheel;
                CbGeneric<int> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<int>)Delegate.Combine(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseWheel, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._MouseWheel;
                CbGeneric<int> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<int>)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseWheel, value3, comparand);
                }
                while (value2 != comparand);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<bool, System.Drawing.Point> _MouseDown;
        /// <summary>
        /// The bool is true only for the left button; every other button reports false. The point
        /// is in scrolled-content coordinates.
        /// </summary>
        public event CbGeneric<bool, System.Drawing.Point> MouseDown
        {
            add
            {
                var value2 = this._MouseDown;
                CbGeneric<bool, System.Drawing.Point> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<bool, System.Drawing.Point>)Delegate.Combine(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseDown, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._MouseDown;
                CbGeneric<bool, System.Drawing.Point> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<bool, System.Drawing.Point>)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseDown, value3, comparand);
                }
                while (value2 != comparand);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<bool, System.Drawing.Point> _MouseUp;
        /// <summary>
        /// Same arguments as MouseDown: left-button flag and content-relative position.
        /// </summary>
        public event CbGeneric<bool, System.Drawing.Point> MouseUp
        {
            add
            {
                var value2 = this._MouseUp;
                CbGeneric<bool, System.Drawing.Point> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<bool, System.Drawing.Point>)Delegate.Combine(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseUp, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._MouseUp;
                CbGeneric<bool, System.Drawing.Point> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<bool, System.Drawing.Point>)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseUp, value3, comparand);
                }
                while (value2 != comparand);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<Point, bool> _MouseMove2;
        /// <summary>
        /// Unlike MouseMove, the argument order here is point first, then flag.
        /// </summary>
        public event CbGeneric<Point, bool> MouseMove2
        {
            add
            {
                var value2 = this._MouseMove2;
                CbGeneric<Point,bool> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<Point,bool>)Delegate.Combine(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseMove2, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._MouseMove2;
                CbGeneric<Point, bool> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<Point,bool>)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseMove2, value3, comparand);
                }
                while (value2 != comparand);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<Point> _MouseMove;
        /// <summary>
        /// Receives the pointer position in content coordinates, from GetCorectPosOfImg.
        /// </summary>
        public event CbGeneric<Point> MouseMove
        {
            add
            {
                var value2 = this._MouseMove;
                CbGeneric<Point> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<Point>)Delegate.Combine(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseMove, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._MouseMove;
                CbGeneric<Point> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<Point>)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._MouseMove, value3, comparand);
                }
                while (value2 != comparand);
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CbGeneric<int,bool> _PreviewKeyDown;
        public event CbGeneric<int,bool> PreviewKeyDown
        {
            add
            {
                var value2 = this._PreviewKeyDown;
                CbGeneric<int,bool> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<int,bool>)Delegate.Combine(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._PreviewKeyDown, value3, comparand);
                }
                while (value2 != comparand);
            }
            remove
            {
                var value2 = this._PreviewKeyDown;
                CbGeneric<int, bool> comparand;
                do
                {
                    comparand = value2;
                    var value3 = (CbGeneric<int, bool>)Delegate.Remove(comparand, (value));
                    value2 = Interlocked.CompareExchange(ref this._PreviewKeyDown, value3, comparand);
                }
                while (value2 != comparand);
            }
        }

        /// <summary>
        /// Subscribes to this control's own property changes, which drive SizeChanged, and asks for
        /// focus so key events can reach it.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            this.PropertyChanged += DesktopInnerPanel_PropertyChanged;
            this.Focus();
        }

        /// <summary>
        /// The property name is not checked, so every change notification becomes a SizeChanged
        /// call.
        /// </summary>
        private void DesktopInnerPanel_PropertyChanged(object arg1, CPF.CPFPropertyChangedEventArgs arg2)
        {
            this._SizeChanged?.Invoke();        
        }

        internal ScrollViewer ContentScrollViewer
        {
            get
            {
                return this._rootViewer;
            }
            // Routes the new viewer's scroll and mouse events into this control. The keyboard
            // handlers are attached to this control, not the viewer, so they work only while it
            // has focus; hence Focusable and Focus.
            set
            {
                this._rootViewer = value;
                this._rootViewer.PropertyChanged += this._rootViewer_PropertyChanged;
                this._rootViewer.MouseDown += this._rootViewer_MouseDown;
                this._rootViewer.MouseUp += this._rootViewer_MouseUp;
                this._rootViewer.MouseMove += this._rootViewer_MouseMove;
                this._rootViewer.MouseWheel += this._rootViewer_MouseWheel;
                base.KeyUp += DesktopInnerPanel_KeyUp;
                base.KeyDown += DesktopInnerPanel_KeyDown;
                this.Focusable = true;
                this.Focus();
            }
        }

        private void DesktopInnerPanel_KeyUp(object arg1, CPF.Input.KeyEventArgs arg2)
        {
            // Converts the CPF key to the integer code used by subscribers; the log line uses the
            // KeyDown label here too.
            int key = KeyCodeConverter.ToKeyCode(arg2.Key);
            ((MultimediaSession)MultimediaManagerFactory.GetSingleton()).GetLogger().LogWithTime($"DesktopInnerPanel_KeyDown:{key}");
            this._KeyUp?.Invoke(key);
        }

        private void DesktopInnerPanel_KeyDown(object arg1, CPF.Input.KeyEventArgs arg2)
        {
            // Converts the key to the same integer code as KeyUp, logs it, and then raises
            // KeyDown.
            int key = KeyCodeConverter.ToKeyCode(arg2.Key);
            ((MultimediaSession)MultimediaManagerFactory.GetSingleton()).GetLogger().LogWithTime($"DesktopInnerPanel_KeyDown:{key}");
            this._KeyDown?.Invoke(key);
        }

        private void _rootViewer_PropertyChanged(object arg1, CPF.CPFPropertyChangedEventArgs arg2)
        {
            // Only a change of the viewer's "Scroll" property is forwarded; other property changes
            // on the viewer are ignored.
            if (arg2.PropertyName == "Scroll")
            {
                this._Scroll?.Invoke();
            }
        }
        /// <summary>
        /// Starts false; the AutoScroll setter ignores its value, so assigning AutoScroll does not
        /// change this flag.
        /// </summary>
        bool _autoScroll = false;
        private void _rootViewer_MouseWheel(object arg1, CPF.Input.MouseWheelEventArgs arg2)
        {
            // With auto-scroll off, the wheel event is marked handled and returns early, so no
            // MouseWheel is raised.
            if (!_autoScroll)
            {
                arg2.Handled = true;
                return;
            }
            // Delta.Y is a float; the cast truncates toward zero, so a delta of 120.0 gives 120
            // and -0.5 gives 0.
            this._MouseWheel?.Invoke((int)arg2.Delta.Y);
        }
        /// <summary>
        /// Enum.Parse throws on a name or value not defined in enumType, or when enumType is not an
        /// enum.
        /// </summary>
        public static Enum GetEnumByValue(Type enumType, string value)
        {
            return Enum.Parse(enumType, value) as Enum;
        }

        private void _rootViewer_MouseMove(object arg1, CPF.Input.MouseEventArgs arg2)
        {
            // The local copy means the null check and the call use the same delegate even if a
            // handler is removed in between; no position is computed without a subscriber.
            var action = this._MouseMove;
            if(action == null)
            {
                return;
            }
            Point point = GetCorectPosOfImg(arg2);
            action(point);
        }

        private void _rootViewer_MouseUp(object arg1, CPF.Input.MouseButtonEventArgs arg2)
        {
            // The position is computed even when no MouseUp handler is attached.
            Point absPos = GetCorectPosOfImg(arg2);
            bool isLeft = arg2.MouseButton == CPF.Input.MouseButton.Left;
            this._MouseUp?.Invoke(isLeft, absPos);
        }

        private void _rootViewer_MouseDown(object arg1, CPF.Input.MouseButtonEventArgs arg2)
        {
            // A click refocuses this control, so keys pressed afterwards reach the KeyDown/KeyUp
            // handlers.
            this.Focus();
            bool isLeft = arg2.MouseButton == CPF.Input.MouseButton.Left;
            var action = this._MouseDown;
            { 
                //鼠标点击的时候进行坐标获取，确保是最新的
                Point absPos = GetCorectPosOfImg(arg2);
                action?.Invoke(isLeft, absPos);
            }
        }

        /// <summary>
        /// Converts a pointer location on the viewer into a position in the scrolled content by
        /// adding the current scroll offsets. Example: location (100, 50) with HorizontalOffset 200
        /// and VerticalOffset 30 gives (300, 80). The int casts truncate, so 300.9 becomes 300.
        /// </summary>
        private Point GetCorectPosOfImg(CPF.Input.MouseEventArgs evt_MouseEventArgs)
        {
            var pos = evt_MouseEventArgs.Location;
            float rawX = pos.X + this._rootViewer.HorizontalOffset;
            float rawY = pos.Y + this._rootViewer.VerticalOffset;
            CPF.Drawing.Point point = new CPF.Drawing.Point(rawX, rawY);

            Point rlt = new Point((int)point.X, (int)point.Y);
            return rlt;
        }

        //以下是IDesktopPanel接口需要的函数
        public Point AutoScrollPosition
        {
            // Always reports the origin; the setter discards the value, so callers cannot move the
            // scroll position through this property.
            get
            {
                return new Point(0, 0);
            }
            set
            {

            }
        }

        /// <summary>
        /// Reports the viewer's rendered size, truncated to whole pixels, so it needs
        /// ContentScrollViewer to be set. The setter ignores the value.
        /// </summary>
        public Size Size
        {
            get
            {
                return new Size((int)this._rootViewer.ActualSize.Width, (int)this._rootViewer.ActualSize.Height);
            }
            set
            {

            }
        }

        public bool AutoScroll
        {
            // Returns _autoScroll, which also gates MouseWheel; the empty setter leaves it
            // unchanged.
            get
            {
                return this._autoScroll;
            }
            set
            {

            }
        }
        /// <summary>
        /// Reading gives this control's own rendered size, not the viewer's. Writing sets this
        /// control's Width and Height, so the content area inside the scroll viewer takes on that
        /// size.
        /// </summary>
        public Size AutoScrollMinSize
        {
            get
            {
                return new Size((int)base.ActualSize.Width, (int)base.ActualSize.Height);
            }
            set
            {
                Width = (float)value.Width;
                Height = (float)value.Height;
            }
        }

        /// <summary>
        /// The frame currently shown; replaced by DrawImage, set to null by ClearImage, and read by
        /// OnRender.
        /// </summary>
        Bitmap bmp;

        /// <summary>
        /// Covers the whole bitmap, from (0,0) to the frame's pixel size.
        /// </summary>
        CPF.Drawing.Rect sourceRect;

        /// <summary>
        /// Where the frame is drawn on this control, in control coordinates; it can differ from
        /// sourceRect, which scales the image.
        /// </summary>
        CPF.Drawing.Rect destRect;

        /// <summary>
        /// Parameters of the latest frame; OnRender draws their ToString() text when they are not
        /// null.
        /// </summary>
        VideoParameters _para;

        /// <summary>
        /// Ignores the rectangle; where frames are drawn comes from DrawImage's dest argument
        /// instead.
        /// </summary>
        public void SetImageRect(System.Drawing.Rectangle imageRect)
        {

        }

        /// <summary>
        /// Builds a bitmap from the ARGB32 bytes, publishes it with its rectangles, requests a
        /// repaint, then disposes the previous bitmap. Example: imgSize 1920x1080 and dest
        /// (0,0,960,540) draw the full frame scaled to half size. The old reference is taken before
        /// bmp is overwritten so it can still be released; cursorLocation is not used.
        /// </summary>
        public void DrawImage(byte[] argb32, System.Drawing.Size imgSize, System.Drawing.Rectangle dest, VideoParameters para, System.Drawing.Point? cursorLocation)
        {
            var myBmp = bmp;
            var newBmp = BitmapFactory.CreateBitmap(argb32, imgSize.Width, imgSize.Height);
            destRect = new CPF.Drawing.Rect(dest.X, dest.Y, dest.Width, dest.Height);
            sourceRect = new CPF.Drawing.Rect(0, 0, imgSize.Width, imgSize.Height);
            bmp = newBmp;
            _para = para;
            this.Invalidate();
            if (myBmp != null)
            {
                myBmp.Dispose();
            }
        }
        /// <summary>
        /// Draws the stored frame at full opacity, mapping sourceRect onto destRect. When _para is
        /// set, its text is drawn in green at the top-left, over the image.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // No frame yet, or cleared by ClearImage: only the base rendering happens.
            if (bmp == null)
            {
                return;
            }
            dc.DrawImage(bmp, destRect, sourceRect, 1f);
            if (_para != null)
            {
                dc.DrawString(modePosition, modeBrush, _para.ToString(), font, TextAlignment.Left);
            }
        }
        /// <summary>
        /// Drops the frame reference without disposing it and requests a repaint, so OnRender skips
        /// the image and the overlay text.
        /// </summary>
        public void ClearImage()
        {
            bmp = null;//下一帧将把图像擦除
            this.Invalidate();
        }
        /// <summary>
        /// Passes the action to MainThreadInvoker.RunAction, which runs it on the UI thread.
        /// </summary>
        public void ActionOnUI(CbGeneric action)
        {
            MainThreadLaunchers.MainThreadInvoker.RunAction(action);
        }

        /// <summary>
        /// Provides no native window handle; callers get IntPtr.Zero.
        /// </summary>
        public IntPtr GetWindowHandle()
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Top-left anchor of the parameter overlay text.
        /// </summary>
        CPF.Drawing.Point modePosition = new CPF.Drawing.Point(0, 0);

        /// <summary>
        /// Opaque pure green (R 0, G 255, B 0, alpha 255) for the overlay text.
        /// </summary>
        Brush modeBrush = new CPF.Drawing.SolidColorBrush(CPF.Drawing.Color.FromRgba(0, 255, 0, 255));

        /// <summary>
        /// Size-20 font for the overlay text.
        /// </summary>
        Font font = new Font("微软雅黑", 20);

        /// <summary>
        /// Does nothing; useGpu has no effect on how this panel renders.
        /// </summary>
        public void PrepairRendering(bool useGpu)
        {

        }

        /// <summary>
        /// Applies no offset: the rectangle is returned as given, so GPU and panel coordinates are
        /// treated as the same.
        /// </summary>
        public System.Drawing.Rectangle Translate4GpuRender(System.Drawing.Rectangle rectFromCurPanelOrigin)
        {
            return rectFromCurPanelOrigin;
        }
    }
}
