/*
 * Holds the shared state and behaviour of a drawable view. Geometry (Center, Bounds, Contains,
 * Move) is left abstract, while ID, selection, fill and line styling are stored here. Each styling
 * property raises its change event with the view's ID and the new value, but only when the value
 * differs from the stored one. The matching Set methods store a value without raising anything.
 * Font, content, rotation, click and resize are empty virtual hooks; subclasses can raise the
 * protected font, rotation and content delegates themselves. Clone makes a shallow copy and strips
 * every handler from it, and all handler fields are NonSerialized so they are never written with
 * the view.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace SOLTADEX.Engine.Paint.Views
{
    /// <summary>
    /// Serialization writes every field not marked NonSerialized. So id, selection, the colours,
    /// width, dash, canvasBoundary, color4Moving and checkBoundary travel with the view, while none
    /// of the eight handler delegates do.
    /// </summary>
    [Serializable]
    public abstract class BaseView : IView, ICloneable, IDisposable
    {
        #region IView 成员
        [Browsable(false)]
        public abstract Point Center
        {
            get;
        }

        [Browsable(false)]
        public abstract Rectangle Bounds
        {
            get;
        }

        public abstract bool Contains(Point pt);

        public abstract void Move(int deltX, int deltY);
        #endregion


        /// <summary>
        /// (bool value)
        /// </summary>
        [NonSerialized]
        public ESBasic.CbGeneric<string, bool> selectedChanged = null;
        /// <summary>
        /// The custom accessors add to and remove from the selectedChanged field. That field is
        /// also public, so outside code can reach the delegate directly; handlers receive the view
        /// ID and the new selection flag.
        /// </summary>
        public event ESBasic.CbGeneric<string, bool> SelectedChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                this.selectedChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                this.selectedChanged -= value;
            }
        }

        /// <summary>
        /// Never assigned in this class, so it stays null until ID is set; every change event
        /// passes whatever it holds at that moment.
        /// </summary>
        private string id;
        private bool selected = false;

        /// <summary>
        /// Starts as Transparent, so a new view shows no fill until FilledColor or SetFilledColor
        /// changes it.
        /// </summary>
        private Color filledColor = Color.Transparent;
        /// <summary>
        /// (Color color)
        /// </summary>
        [NonSerialized]
        private ESBasic.CbGeneric<string, Color> filledColorChanged;
        public event ESBasic.CbGeneric<string, Color> FilledColorChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                this.filledColorChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                this.filledColorChanged -= value;
            }
        }

        /// <summary>
        /// (Color color)
        /// </summary>
        private System.Drawing.Color lineColor = System.Drawing.Color.Black;
        [NonSerialized]
        private ESBasic.CbGeneric<string, Color> lineColorChanged;
        public event ESBasic.CbGeneric<string, Color> LineColorChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                this.lineColorChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                this.lineColorChanged -= value;
            }
        }

        /// <summary>
        /// (float width)
        /// </summary>
        private float lineWidth = 1.8f;
        [NonSerialized]
        private ESBasic.CbGeneric<string, float> lineWidthChanged;
        public event ESBasic.CbGeneric<string, float> LineWidthChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                this.lineWidthChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                this.lineWidthChanged -= value;
            }
        }

        /// <summary>
        /// (bool isDash)
        /// </summary>
        private bool lineDash = false;
        [NonSerialized]
        private ESBasic.CbGeneric<string, bool> lineDashChanged;
        public event ESBasic.CbGeneric<string, bool> LineDashChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                this.lineDashChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                this.lineDashChanged -= value;
            }
        }

        /// <summary>
        /// This is protected, unlike the private colour and line delegates, because nothing in this
        /// class raises it; a subclass that overrides TextFont or SetTextFont can invoke it
        /// directly.
        /// </summary>
        [NonSerialized]
        protected ESBasic.CbGeneric<string, TextFont> textFontChanged;
        public event ESBasic.CbGeneric<string, TextFont> TextFontChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                this.textFontChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                this.textFontChanged -= value;
            }
        }

        /// <summary>
        /// Also protected: the base Rotate is empty, so only an overriding Rotate in a subclass can
        /// raise this with the angle it applied.
        /// </summary>
        [NonSerialized]
        protected ESBasic.CbGeneric<string, RotateAngle> rotated;
        public event ESBasic.CbGeneric<string, RotateAngle> Rotated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                this.rotated += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                this.rotated -= value;
            }
        }

        /// <summary>
        /// Also protected and never raised here; an override of Content or SetContent can invoke it
        /// with the view ID and the new text.
        /// </summary>
        [NonSerialized]
        protected ESBasic.CbGeneric<string, string> contentChanged;
        public event ESBasic.CbGeneric<string, string> ContentChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                this.contentChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                this.contentChanged -= value;
            }
        }

        /// <summary>
        /// Null by default, meaning no boundary has been assigned; this class only stores it and
        /// never reads it.
        /// </summary>
        protected Rectangle? canvasBoundary = default(Rectangle?);
        public Rectangle? CanvasBoundary
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return canvasBoundary;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.canvasBoundary = value;
            }
        }

        #region 属性
        [Category("属性"), DisplayName("编号")]
        public string ID
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.id;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.id = value;
            }
        }

        [Browsable(false)]
        public bool Selected
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.selected;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // The early return makes assigning the current value a no-op, so handlers fire
                // only on real transitions; for example, setting true twice notifies once.
                if (value == this.selected)
                {
                    return;
                }

                this.selected = value;

                // The null check skips notification when no handler is attached. The field id is
                // passed directly, which is the same value ID returns.
                if (this.selectedChanged != null)
                    this.selectedChanged(this.id, value);
            }
        }

        [Category("属性"), DisplayName("填充颜色")]
        public Color FilledColor
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.filledColor;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Same guard as Selected: assigning a colour equal to the stored one raises
                // nothing.
                if (value == this.filledColor)
                {
                    return;
                }

                this.filledColor = value;

                if (this.filledColorChanged != null)
                    this.filledColorChanged(this.ID, value);
            }
        }

        /// <summary>
        /// Bypasses both the equality check and FilledColorChanged. Use it when a change must not
        /// notify listeners, and use the FilledColor property when it must.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetFilledColor(Color color)
        {
            this.filledColor = color;
        }

        [Category("属性"), DisplayName("线条颜色")]
        public Color LineColor
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.lineColor;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (value == this.lineColor)
                {
                    return;
                }

                this.lineColor = value;

                if (this.lineColorChanged != null)
                    this.lineColorChanged(this.ID, value);
            }
        }

        /// <summary>
        /// Like SetFilledColor, this silently overwrites the line colour without raising
        /// LineColorChanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLineColor(Color color)
        {
            this.lineColor = color;
        }

        [Category("属性"), DisplayName("线条宽度")]
        public float LineWidth
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.lineWidth;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // This is an exact float comparison, so 1.8f and 1.80001f count as different and
                // trigger a notice.
                if (value == this.lineWidth)
                {
                    return;
                }

                this.lineWidth = value;

                if (this.lineWidthChanged != null)
                    this.lineWidthChanged(this.ID, value);
            }
        }

        /// <summary>
        /// Stores any width, including zero or negative values, without checking it or raising
        /// LineWidthChanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLineWidth(float width)
        {
            this.lineWidth = width;
        }

        [Category("属性"), DisplayName("虚线")]
        public bool LineDash
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.lineDash;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (value == this.lineDash)
                {
                    return;
                }

                this.lineDash = value;

                if (this.lineDashChanged != null)
                    this.lineDashChanged(this.ID, value);
            }
        }

        /// <summary>
        /// Silently sets the dash flag; LineDashChanged is not raised.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLineDash(bool isDash)
        {
            this.lineDash = isDash;
        }

        [Browsable(false)]
        public virtual TextFont TextFont
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // A base view carries no text. Each read builds a new default font, and the setter
                // discards assignments, so a subclass that holds text must override both the
                // property and SetTextFont.
                TextFont font = new TextFont("宋体", 9, Color.Black);
                return font;

            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void SetTextFont(TextFont font)
        {
        }

        public virtual string Content
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Null signals that a base view has no text content; assignments through Content
                // or SetContent are ignored unless a subclass overrides them.
                return null;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void SetContent(string content)
        {
        }

        private Color color4Moving = Color.LimeGreen;
        [Category("属性"), DisplayName("移动时边框的颜色")]
        public Color Color4Moving
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return color4Moving;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                color4Moving = value;
            }
        }

        //一般的策略都需要进行边界检测，如果需要脱离边界检测，则设为false.
        public bool CheckBoundary { get { return this.checkBoundary; } set { this.checkBoundary = value; } }
        private bool checkBoundary = false;
        #endregion

        #region 是否支持旋转
        /// <summary>
        /// 默认为false.
        /// </summary>
        public virtual bool AllowRotate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Base views refuse rotation. A subclass that returns true here must also override
                // Rotate, because the base Rotate does nothing.
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Rotate(RotateAngle angle)
        {
        }
        #endregion

        /// <summary>
        /// This is a no-op hook. The panel and transformatter let an override map the click point
        /// into logical coordinates with Translate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void OnClick(IPanel panel, CoordinateTransformatter transformatter)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Resize(IResizeAction action, Point ptNow)
        {
        }

        /// <summary>
        /// Base views expose no resize handles, so every point tests as null. The base Resize
        /// likewise ignores whatever action it is given.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual IResizeAction HotPointTest(Point pt)
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual Rectangle GetInflateRegion(Point start, Point ptNow)
        {
            // Bounds returns a Rectangle struct, so Offset moves this local copy and leaves the
            // view untouched. For example, Bounds (10,10,50,20) with start (5,5) and ptNow (12,3)
            // is offset by (7,-2) and gives (17,8,50,20).
            Rectangle rect = this.Bounds;
            rect.Offset(ptNow.X - start.X, ptNow.Y - start.Y);
            return rect;
        }

        #region 复制和销毁
        /// <summary>
        /// 因为事件有可能序列化，所以可能复制克隆后仍然指向同一个事件处理者，
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ResetEventHandler()
        {
            // Every change notice is cleared, including selection, font, rotation and content.
            this.selectedChanged = null;
            this.textFontChanged = null;
            this.rotated = null;
            this.contentChanged = null;
            this.filledColorChanged = null;
            this.lineColorChanged = null;
            this.lineDashChanged = null;
            this.lineWidthChanged = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object Clone()
        {
            // This runs on the copy after it is made, so the original keeps its handlers.
            BaseView copy = (BaseView)this.MemberwiseClone();
            // MemberwiseClone copied every delegate reference, so without this reset the copy
            // would notify the same handlers as the original.
            copy.ResetEventHandler();
            // Because MemberwiseClone is shallow, the copy keeps the original's ID, selection and
            // styling, and any reference fields added by subclasses are shared rather than
            // duplicated.
            return copy;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Dispose()
        {
        }
        #endregion
    }


}
