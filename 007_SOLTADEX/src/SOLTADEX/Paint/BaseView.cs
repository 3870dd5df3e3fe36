/*
 * Defines the shared state and change notifications for a drawable shape on a paint canvas:
 * selection, fill and line styling, an ID, an optional canvas boundary and a colour for the border
 * drawn while moving. Each styling property setter compares the new value with the stored one, and
 * only on a real change does it store the value and raise the matching callback with the shape's
 * id and the new value. The Set* methods store their value without any notification. Geometry, hit
 * testing, drawing and moving are abstract. Resizing, rotating, text, content and click handling
 * are virtual defaults that do nothing or return null or false until a subclass overrides them.
 * Clone copies the whole object and then strips every subscriber from the copy through
 * ResetEventHandler.
 */
namespace SOLTADEX.Paint
{
    using System;
    using ESBasic;
    using System.Drawing;
    using SOLTADEX.Passive;
    using System.ComponentModel;
    using ESBasic.Geometry;
    using ESBasic.Converter;
    using Newtonsoft.Json;
    using ESBasic.Helpers;

    /// <summary>
    /// 展示对象
    /// </summary>
    [Serializable]
    public abstract class BaseView: IView, ICloneable, IDisposable
    {
        /// <summary>
        /// The callback delegates are plain fields marked [NonSerialized], so serializing a shape
        /// leaves its subscribers out. The events below expose them through explicit add and remove
        /// accessors.
        /// </summary>
        [NonSerialized]
        public CbGeneric<string, bool> selectedChanged;
        [NonSerialized]
        private CbGeneric<string, Color> filledColorChanged;
        [NonSerialized]
        private CbGeneric<string, Color> lineColorChanged;
        [NonSerialized]
        private CbGeneric<string, bool> lineDashChanged;
        [NonSerialized]
        private CbGeneric<string, float> lineWidthChanged;
        [NonSerialized]
        protected CbGeneric<string, TextFont> textFontChanged;
        [NonSerialized]
        protected CbGeneric<string, RotateAngle> rotated;
        [NonSerialized]
        protected CbGeneric<string, string> contentChanged;

        /// <summary>
        /// Because this field is [NonSerialized], binary deserialization skips this initializer,
        /// and a restored instance would hold Color.Empty here rather than Color.Red.
        /// </summary>
        [NonSerialized]
        private Color color4HotPoint = Color.Red;

        /// <summary>
        /// Null means no boundary has been set. Here it is only read and written through
        /// CanvasBoundary.
        /// </summary>
        protected Rectangle? canvasBoundary = null;

        /// <summary>
        /// Passed as the first argument of every change callback, so one handler can serve many
        /// shapes. Changing ID itself raises nothing.
        /// </summary>
        private string id;
        /// <summary>
        /// 唯一编号
        /// </summary>
        [Category("属性")]
        [DisplayName("编号")]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool bSelected = false;

        /// <summary>
        /// 被选中事件
        /// </summary>
        public event CbGeneric<string, bool> SelectedChanged
        {
            // Handlers are combined into the NonSerialized backing field, so they live only in
            // memory and are not carried into a clone.
            add { this.selectedChanged += value; }
            remove { this.selectedChanged -= value; }

        }

        public event CbGeneric<string, Color> FilledColorChanged
        {
            add { this.filledColorChanged += value; }
            remove { this.filledColorChanged -= value; }
        }

        public event CbGeneric<string, Color> LineColorChanged
        {
            add { this.lineColorChanged += value; }
            remove { this.lineColorChanged -= value; }
        }

        public event CbGeneric<string, bool> LineDashChanged
        {
            add { this.lineDashChanged += value; }
            remove { this.lineDashChanged -= value; }
        }

        public event CbGeneric<string, float> LineWidthChanged
        {
            add { this.lineWidthChanged += value; }
            remove { this.lineWidthChanged -= value; }
        }

        /// <summary>
        /// 字体改变事件
        /// </summary>
        public event CbGeneric<string, TextFont> TextFontChanged
        {
            add { this.textFontChanged += value; }
            remove { this.textFontChanged -= value; }

        }

        /// <summary>
        /// 旋转时的事件
        /// </summary>
        public event CbGeneric<string, RotateAngle> Rotated
        {
            add { this.rotated += value; }
            remove { this.rotated -= value; }
        }

        /// <summary>
        /// 内容改变时的事件
        /// </summary>
        public event CbGeneric<string, string> ContentChanged
        {
            add { this.contentChanged += value; }
            remove { this.contentChanged -= value; }
        }

        /// <summary>
        /// Concrete shapes supply these members. GetInflateRegion below is built on Bounds.
        /// </summary>
        [Browsable(false)]
        public abstract ViewType ViewType { get; }
        [Browsable(false)]
        public abstract Point Center { get; }
        [Browsable(false)]
        public abstract Rectangle Bounds { get; }
        public abstract bool Contains(Point pt);
        public abstract void Draw(ISysRender g);
        public abstract void Move(int deltX, int deltY);
        public abstract void DrawOnMoving(ISysRender g, Point start, Point ptNow);


        protected Color Color4HotPoint
        {
            get { return this.color4HotPoint; }
        }

        public Rectangle? CanvasBoundary
        {
            get { return this.canvasBoundary; }
            set { this.canvasBoundary = value; }
        }


        [Browsable(false)]
        public bool Selected
        {
            get { return this.bSelected; }
            set
            {
                if (value == this.bSelected) //只有值变化才出发事件
                {
                    return;
                }                
                this.bSelected = value;               

                if (this.selectedChanged != null)
                {
                    this.selectedChanged(id, value);
                }
            }
        }

        private Color filledColor = Color.White;

        /// <summary>
        /// 填充颜色
        /// </summary>
        [Category("属性")]
        [DisplayName("填充颜色")]
        public Color FilledColor
        {
            get
            {
                return this.filledColor;
            }
            set
            {
                // Color's == compares the colour name and known-colour state as well as ARGB.
                // Assigning Color.FromArgb(255, 255, 255) while the field holds Color.White
                // therefore counts as a change and raises the event.
                if (value == this.filledColor)
                {
                    return;
                }
                this.filledColor = value;
                if (this.filledColorChanged != null)
                {
                    this.filledColorChanged(this.id, value);
                }
            }
        }

        /// <summary>
        /// 设置填充颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetFilledColor(Color color)
        {
            // Stores the colour without comparing it and without raising FilledColorChanged, so
            // subscribers are not told. The FilledColor setter is the path that notifies.
            this.filledColor = color;
        }

        private Color lineColor = Color.Blue;
        /// <summary>
        /// 线条颜色
        /// </summary>
        [Category("属性")]
        [DisplayName("线条颜色")]
        public Color LineColor
        {
            get
            {
                return this.lineColor;
            }
            set
            {
                if (value == this.lineColor)
                {
                    return;
                }
                this.lineColor = value;
                if (this.lineColorChanged != null)
                {
                    this.lineColorChanged(this.id, value);
                }
            }
        }

        /// <summary>
        /// 设置线条颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetLineColor(Color color)
        {
            // Like SetFilledColor, this bypasses LineColorChanged entirely.
            this.lineColor = color;
        }

        private float lineWidth = 1f;
        /// <summary>
        /// 线条宽度
        /// </summary>
        [Category("属性")]
        [DisplayName("线条宽度")]
        public float LineWidth
        {
            get
            {
                return this.lineWidth;
            }
            set
            {
                // Exact float comparison with no tolerance. No range check is made, so a zero or
                // negative width is stored and announced as given.
                if (value == this.lineWidth)
                {
                    return;
                }
                this.lineWidth = value;
                if (this.lineWidthChanged != null)
                {
                    this.lineWidthChanged(this.id, value);
                }
            }
        }

        /// <summary>
        /// 设置线宽
        /// </summary>
        /// <param name="width"></param>
        public void SetLineWidth(float width)
        {
            // Silent write, with no change check and no LineWidthChanged.
            this.lineWidth = width;
        }

        private bool bLineDash = false;
        /// <summary>
        /// 是否虚线
        /// </summary>
        [Category("属性")]
        [DisplayName("虚线")]
        public bool LineDash
        {
            get
            {
                return this.bLineDash;
            }
            set
            {
                if (value == this.bLineDash)
                {
                    return;
                }

                this.bLineDash = value;
                if (this.lineDashChanged != null)
                {
                    this.lineDashChanged(this.id, value);
                }
            }
        }

        /// <summary>
        /// 设置虚线
        /// </summary>
        /// <param name="isDash"></param>
        public void SetLineDash(bool isDash)
        {
            // Silent write, with no change check and no LineDashChanged.
            this.bLineDash = isDash;
        }

        private TextFont textFont;
        /// <summary>
        /// 字体
        /// </summary>
        [Browsable(false)]
        public virtual TextFont TextFont
        {
            // textFont is private and no member of this class assigns it, so in the base this
            // getter returns null unless deserialization filled the field. The empty setter
            // discards its value. A subclass must override both to carry a font and raise
            // textFontChanged.
            get { return this.textFont; }
            set { }
        }

        /// <summary>
        /// 设置字体
        /// </summary>
        /// <param name="font"></param>
        public virtual void SetTextFont(TextFont font)
        {
        }

        /// <summary>
        /// 该展示对象的内容
        /// </summary>
        public virtual string Content
        {
            // In the base, the getter returns null and the setter and SetContent drop their input.
            // contentChanged is never raised here and is left for overriding subclasses.
            get { return null; }
            set { }
        }

        /// <summary>
        /// 设置内容
        /// </summary>
        /// <param name="content"></param>
        public virtual void SetContent(string content)
        {
        }

        private Color color4Moving = Color.DarkGray;

        /// <summary>
        /// 移动时边框的颜色
        /// </summary>
        [Category("属性")]
        [DisplayName("移动时边框的颜色")]
        public Color Color4Moving
        {
            get
            {
                return this.color4Moving;
            }
            set
            {
                // Unlike the styling properties, this setter neither compares nor notifies.
                this.color4Moving = value;
            }
        }

        bool checkBoundary;
        /// <summary>
        /// 检测是否越过最大的边界
        /// </summary>
        public bool CheckBoundary
        {
            get
            {
                return this.checkBoundary;
            }
            set
            {
                this.checkBoundary = value;
            }
        }

        /// <summary>
        /// 是否可旋转
        /// </summary>
        public virtual bool AllowRotate
        {
            get
            {
                // The base reports that the shape cannot rotate. Its Rotate does nothing, and the
                // protected rotated callback is never raised at this level.
                return false;
            }
        }

        /// <summary>
        /// 旋转
        /// </summary>
        public virtual void Rotate(RotateAngle angle)
        {

        }

        /// <summary>
        /// 某点被单击
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="transformatter"></param>
        public virtual void OnClick(IPaintPanel panel, CoordinateTransformatter transformatter)
        {

        }

        public virtual void DrawOnResizing(IResizeAction action, ISysRender g, Point ptNow)
        {
            return;
        }

        public virtual void Resize(IResizeAction action, Point ptNow)
        {

        }

        /// <summary>
        /// 热点测试
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public virtual IResizeAction HotPointTest(Point pt)
        {
            // Null means no resize handle lies at pt. The IResizeAction returned by an override is
            // the same type that DrawOnResizing and Resize accept; both do nothing in the base.
            return null;
        }

        /// <summary>
        /// 获取在移动时的点中区域
        /// </summary>
        /// <param name="start"></param>
        /// <param name="ptNow"></param>
        /// <returns></returns>
        public virtual Rectangle GetInflateRegion(Point start, Point ptNow)
        {
            // Rectangle is a struct, so rect is a copy and offsetting it leaves the shape
            // untouched. Example: Bounds (10, 10, 50, 30), start (100, 100) and ptNow (120, 90)
            // give a delta of (20, -10), and the method returns (30, 0, 50, 30).
            Rectangle rect = this.Bounds;
            rect.Offset(ptNow.X - start.X, ptNow.Y - start.Y);
            return rect;
        }

        /// <summary>
        /// 克隆、序列化时清空事件处理句柄.
        /// </summary>
        public void ResetEventHandler()
        {             
            // All event handler lists are cleared.
            this.selectedChanged = null;
            this.textFontChanged = null;
            this.rotated = null;
            this.contentChanged = null;
            this.filledColorChanged = null;
            this.lineColorChanged = null;
            this.lineDashChanged = null;
            this.lineWidthChanged = null;
        }

        public object Clone()
        {
            // Clearing happens on the copy only, so the original keeps its handlers and the clone
            // starts without them.
            // Shallow copy: reference fields such as textFont and canvasBoundary's boxed value are
            // shared with the original.
            BaseView clone = (BaseView)this.MemberwiseClone();
            clone.ResetEventHandler();
            return clone;
        }

        /// <summary>
        /// Releases nothing in the base. Clone does not call it.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
