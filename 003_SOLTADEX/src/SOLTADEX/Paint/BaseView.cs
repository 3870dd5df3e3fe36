/*
 * Holds the state and behavior shared by drawable views: ID, selection flag, fill and line
 * styling, text font, canvas boundary and moving color. Subclasses provide geometry, hit testing,
 * drawing and moving. Style properties raise their change events only when the new value differs,
 * passing the view ID and the value, while the matching Set methods assign silently. Events are
 * backed by NonSerialized delegate fields, so Clone, which copies by binary serialization, yields
 * a view with no subscribers. The resize hooks do nothing by default, and HotPointTest returns
 * null.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;
using System.Windows.Forms;
using ESBasic;
using SOLTADEX.Passive;

namespace SOLTADEX.Paint
{
    [Serializable]
    public abstract class BaseView : IView, ICloneable, IDisposable
    {
        /// <summary>
        /// 类型：(string viewID, bool value)
        /// </summary>
        [NonSerialized]
        public ESBasic.CbGeneric<string, bool> selectedChanged;

        /// <summary>
        /// 类型：(string viewID, Color value)
        /// </summary>
        [NonSerialized]
        CbGeneric<string, Color> filledColorChanged;

        /// <summary>
        /// 类型：(string viewID, Color value)
        /// </summary>
        [NonSerialized]
        CbGeneric<string, Color> lineColorChanged ;


        /// <summary>
        /// 类型：(string viewID, bool value)
        /// </summary>
        [NonSerialized]
        CbGeneric<string, bool> lineDashChanged;

        /// <summary>
        /// 类型：(string viewID, float value)
        /// </summary>
         [NonSerialized]
        CbGeneric<string, float> lineWidthChanged;

        /// <summary>
        /// 类型：(string viewID, TextFont value)
        /// </summary>
          [NonSerialized]
        protected ESBasic.CbGeneric<string, TextFont> textFontChanged;

        /// <summary>
        /// 类型：(string viewID, angle value)
        /// </summary>
          [NonSerialized]
        protected ESBasic.CbGeneric<string, RotateAngle> rotated;

          /// <summary>
          /// 类型：(string viewID, string value)
          /// </summary>
          [NonSerialized]
          protected ESBasic.CbGeneric<string, string> contentChanged;

        /// <summary>
        /// Like the event fields, this field is not serialized, so a clone gets default(Color),
        /// which equals Color.Empty, and not any color set on the source.
        /// </summary>
        [NonSerialized]
        Color color4Moving = Color.Empty ;
        /// <summary>
        /// Serialized with the view; when it is non-null, BaseRectangleView.Draw outlines it.
        /// </summary>
        protected Rectangle? canvasBoundary = null;

        private string id;

        bool selected = false;
        /// <summary>
        /// Defaults are a gray fill and a solid green line of width 3, with a brown TextFont built
        /// from 12.
        /// </summary>
        private Color filledColor = Color.Gray;
        private Color lineColor = Color.Green;
        private float lineWidth = 3;
        private bool lineDash = false;
        private TextFont textFont = new TextFont(12, Color.Brown);
        private Color color4HotPoint = Color.Tomato;

        /// <summary>
        /// Cleared by Rotate; otherwise it is only read and written through CheckBoundary.
        /// </summary>
        private bool checkBoundary = false;

        [System.ComponentModel.Browsable(false)]
        public abstract ViewType ViewType { get; }

        #region IView 成员

        [System.ComponentModel.Browsable(false)]
        public abstract Point Center { get;}

        [System.ComponentModel.Browsable(false)]
        public abstract Rectangle Bounds{get;}

        public abstract bool Contains(Point pt);

        public abstract void Draw(ISysRender g);

        public abstract void Move(int deltX, int deltY);

        public abstract void DrawOnMoving(ISysRender g, Point start, Point ptNow);

        /// <summary>
        /// Each accessor adds to or removes from a private delegate field; all of these fields are
        /// NonSerialized, so subscriptions are not carried into a clone.
        /// </summary>
        public event CbGeneric<string, bool> SelectedChanged
        {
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

        public event CbGeneric<string, TextFont> TextFontChanged
        {
            add { this.textFontChanged += value; }
            remove { this.textFontChanged -= value; }
        }

        public event CbGeneric<string, RotateAngle> Rotated
        {
            add { this.rotated += value; }
            remove { this.rotated -= value; }
        }

        public event CbGeneric<string, string> ContentChanged
        {
            add { this.contentChanged += value; }
            remove { this.contentChanged -= value; }
        }
       

        /// <summary>
        /// There is no setter and the field is private, so this keeps its initial Tomato value;
        /// BaseRectangleView.Initialize passes it to the hot-point cache.
        /// </summary>
        protected Color Color4HotPoint
        {
            get { return this.color4HotPoint; }
        }

        public Rectangle? CanvasBoundary
        {
            get { return this.canvasBoundary; }
            set { this.canvasBoundary = value; }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID.</value>
        [System.ComponentModel.Category("属性"), System.ComponentModel.DisplayName("编号")]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The setter only stores the flag; it does not raise SelectedChanged.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        [System.ComponentModel.Category("属性"), System.ComponentModel.DisplayName("填充颜色")]
        public System.Drawing.Color FilledColor
        {
            get { return this.filledColor; }
            set
            {
                // Notifies only on an actual change, passing the ID and the new color, so
                // assigning the current color raises nothing; the line color, width, dash and text
                // font setters follow the same pattern.
                if (value != this.filledColor)
                {
                    this.SetFilledColor(value);
                    if (this.filledColorChanged != null)
                        this.filledColorChanged(this.ID, this.FilledColor);
                }
            }
        }

        /// <summary>
        /// Assigns without raising FilledColorChanged, as the other Set methods do for their
        /// values, so a value can be applied without notifying subscribers.
        /// </summary>
        public void SetFilledColor(Color color)
        {
            this.filledColor = color;
        }

        [System.ComponentModel.Category("属性"), System.ComponentModel.DisplayName("线条颜色")]
        public System.Drawing.Color LineColor
        {
            get { return this.lineColor; }
            set
            {
                if (value != this.lineColor)
                {
                    this.SetLineColor(value);
                    if (this.lineColorChanged != null)
                        this.lineColorChanged(this.ID, this.LineColor);
                }
            }
        }
        public void SetLineColor(Color color)
        {
            this.lineColor = color;
        }

        [System.ComponentModel.Category("属性"),System.ComponentModel.DisplayName("线条宽度")]
        public float LineWidth
        {
            get { return this.lineWidth; }
            set 
            {
                if (value != this.lineWidth)
                {
                    this.SetLineWidth(value);
                    if (this.lineWidthChanged != null)
                        this.lineWidthChanged(this.ID, this.LineWidth);
                }
            }
        }

        public void SetLineWidth(float width)
        {
            this.lineWidth = width;
        }

        [System.ComponentModel.Category("属性"),System.ComponentModel.DisplayName("虚线")]
        public bool LineDash
        {
            get { return this.lineDash; }
            set
            {
                if (value != this.lineDash)
                {
                    this.SetLineDash(value);
                    if (this.lineDashChanged != null)
                        this.lineDashChanged(this.ID, this.LineDash);
                }
            }
        }

        public void SetLineDash(bool isDash)
        {
            this.lineDash = isDash;
        }

     

        [System.ComponentModel.Browsable(false)]
        public virtual TextFont TextFont
        {
            get { return this.textFont; }
            set
            {
                // The decision to notify rests on TextFont's != operator.
                if (value != this.textFont)
                {
                    this.SetTextFont(value);
                    if (this.textFontChanged != null)
                        this.textFontChanged(this.ID, this.TextFont);
                }
            }
        }

        public virtual void SetTextFont(TextFont font)
        {
            this.textFont = font;
        }

        /// <summary>
        /// In the base class the content is always empty and assignments are ignored.
        /// </summary>
        public virtual string Content
        {
            get { return string.Empty; }
            set { }
        }

        public virtual void SetContent(string content)
        {
        }

        [System.ComponentModel.Category("属性"), System.ComponentModel.DisplayName("移动时边框的颜色")]
        public System.Drawing.Color Color4Moving
        {
            set { this.color4Moving = value; }
            get { return this.color4Moving; }
        }

        public bool CheckBoundary
        {
            get { return checkBoundary; }
            set { checkBoundary = value; }
        }

        /// <summary>
        /// Only clears CheckBoundary; BaseRectangleView calls this before raising Rotated.
        /// </summary>
        public virtual void Rotate(RotateAngle angle)
        {
            this.checkBoundary = false;
        }

        public virtual bool AllowRotate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Takes the cursor's screen position from Control.MousePosition, passes it through
        /// AbsPos2LogicPos, and records the result on the panel as its mouse-down location.
        /// </summary>
        public virtual void OnClick(IPaintPanel panel, CoordinateTransformatter transformatter)
        {
            panel.PointPanelMouseDownLocation = transformatter.AbsPos2LogicPos(Control.MousePosition);
        }

        /// <summary>
        /// The resize hooks are no-ops in the base, and HotPointTest returns null, so a view that
        /// does not override them reports no hot point and ignores resize requests.
        /// </summary>
        public virtual void DrawOnResizing(IResizeAction action, ISysRender g, Point ptNow)
        {
        }

        public virtual void Resize(IResizeAction action, Point ptNow)
        {
        }

        public virtual IResizeAction HotPointTest(Point pt)
        {
            return null;
        }        

        #endregion

        /// <summary>
        /// Normalizes the two points into a rectangle and grows it by 2 on every side: start
        /// (10,20) and ptNow (4,30) give (4,20,6,10), which inflates to (2,18,10,14).
        /// </summary>
        public virtual Rectangle GetInflateRegion(Point start, Point ptNow)
        {
            int inflate = 2;
            int minX = Math.Min(start.X, ptNow.X);
            int minY = Math.Min(start.Y, ptNow.Y);
            int maxX = Math.Max(start.X, ptNow.X);
            int maxY = Math.Max(start.Y, ptNow.Y);
            Rectangle region = new Rectangle(minX, minY, maxX - minX, maxY - minY);
            region.Inflate(inflate, inflate);
            return region;
        }

        /// <summary>
        /// Sets all eight delegate fields to null, which drops every subscriber of every change
        /// event.
        /// </summary>
        public void ResetEventHandler()
        {
            this.selectedChanged = null;
            this.filledColorChanged = null;
            this.lineColorChanged = null;
            this.lineWidthChanged = null;
            this.textFontChanged = null;
            this.lineDashChanged = null;
            this.rotated = null;
            this.contentChanged = null;
        }        

        #region ICloneable 成员

        /// <summary>
        /// Makes a deep copy by a binary round trip through a memory stream. The copy has no event
        /// subscribers, and every NonSerialized field, including a subclass's, holds its default
        /// value. Everything reachable from serialized fields must itself be serializable, or
        /// Serialize throws.
        /// </summary>
        public object Clone()
        {
            MemoryStream mem = new MemoryStream();
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(mem, this);
            mem.Position = 0;
            object myObject = formatter.Deserialize(mem);
            return myObject;
        }

        #endregion

        #region IDisposable 成员

        /// <summary>
        /// Does nothing at this level; subclasses may override it.
        /// </summary>
        public virtual void Dispose()
        {
            
        }

        #endregion
    }
}
