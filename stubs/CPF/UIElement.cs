// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CPF.Drawing;
using CPF.Input;

namespace CPF
{
    /// <summary>
    /// A visual element: keeps its properties (raising PropertyChanged), its children and its
    /// events. There is no layout, rendering or input here: ActualSize comes from Width/Height
    /// (percentages and auto taken from the parent), and events fire only through RaiseEvent.
    /// An element is initialised (InitializeComponent, then its children, then OnInitialized)
    /// when its window is shown, or when it is added to an element that already is or is being
    /// initialised (so a control's InitializeComponent finds its children's parts made).
    /// </summary>
    public class UIElement : CpfObject
    {
        private static UIElement focused;
        internal bool initializing;

        public UIElement()
        {
            Children = new UIElementCollection(this);
            SetDefault(nameof(IsEnabled), true);
            SetDefault(nameof(Background), (ViewFill)Color.Transparent);
        }

        public string Name { get => GetValue<string>(); set => SetValue(value); }

        /// <summary>The control whose FindPresenterByName finds this element by Name.</summary>
        public UIElement PresenterFor { get => GetValue<UIElement>(); set => SetValue(value); }

        public object Tag { get => GetValue<object>(); set => SetValue(value); }

        public object ToolTip { get => GetValue<object>(); set => SetValue(value); }

        /// <summary>Style class names; kept only, as no style sheets are applied here.</summary>
        public Classes Classes { get => GetValue<Classes>(); set => SetValue(value); }

        public FloatField Width { get => GetValue<FloatField>(); set => SetValue(value); }

        public FloatField Height { get => GetValue<FloatField>(); set => SetValue(value); }

        public FloatField MarginLeft { get => GetValue<FloatField>(); set => SetValue(value); }

        public FloatField MarginTop { get => GetValue<FloatField>(); set => SetValue(value); }

        public FloatField MarginRight { get => GetValue<FloatField>(); set => SetValue(value); }

        public FloatField MarginBottom { get => GetValue<FloatField>(); set => SetValue(value); }

        public ThicknessField Margin
        {
            get => new ThicknessField(MarginLeft, MarginTop, MarginRight, MarginBottom);
            set
            {
                MarginLeft = value.Left;
                MarginTop = value.Top;
                MarginRight = value.Right;
                MarginBottom = value.Bottom;
            }
        }

        /// <summary>Width and Height together.</summary>
        public SizeField Size
        {
            get => new SizeField(Width, Height);
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public CPF.Controls.VerticalAlignment VerticalAlignment { get => GetValue<CPF.Controls.VerticalAlignment>(); set => SetValue(value); }

        public Visibility Visibility { get => GetValue<Visibility>(); set => SetValue(value); }

        public bool IsEnabled { get => GetValue<bool>(); set => SetValue(value); }

        public bool Focusable { get => GetValue<bool>(); set => SetValue(value); }

        public bool IsAntiAlias { get => GetValue<bool>(); set => SetValue(value); }

        public ViewFill Background { get => GetValue<ViewFill>(); set => SetValue(value); }

        public Cursor Cursor { get => GetValue<Cursor>(); set => SetValue(value); }

        public Transform RenderTransform { get => GetValue<Transform>(); set => SetValue(value); }

        public UIElementCollection Children { get; }

        public UIElement Parent { get; internal set; }

        /// <summary>The topmost ancestor (the window, once the element is in one); the element itself when it has no parent.</summary>
        public UIElement Root
        {
            get
            {
                UIElement e = this;
                while (e.Parent != null)
                {
                    e = e.Parent;
                }
                return e;
            }
        }

        /// <summary>Values of attached properties such as Grid.RowIndex, keyed by the attached property.</summary>
        public Dictionary<object, object> Attacheds { get; } = new Dictionary<object, object>();

        /// <summary>Width and Height in pixels; a percentage or auto is taken from the parent's ActualSize.</summary>
        public Size ActualSize
        {
            get
            {
                Size parent = Parent != null ? Parent.ActualSize : new Size(0, 0);
                return new Size(Width.Resolve(parent.Width), Height.Resolve(parent.Height));
            }
        }

        public bool DesignMode => false;

        public bool IsInitialized { get; private set; }

        public event EventHandler DesiredSizeChanged;

        public event EventHandler<MouseButtonEventArgs> PreviewMouseDown;

        public event EventHandler<MouseButtonEventArgs> MouseDown;

        public event EventHandler<MouseButtonEventArgs> MouseUp;

        public event EventHandler<MouseEventArgs> MouseMove;

        public event EventHandler<MouseEventArgs> MouseLeave;

        public event EventHandler<MouseWheelEventArgs> MouseWheel;

        public event EventHandler<KeyEventArgs> KeyDown;

        public event EventHandler<KeyEventArgs> KeyUp;

        public event EventHandler<GotFocusEventArgs> GotFocus;

        public event EventHandler<RoutedEventArgs> LostFocus;

        /// <summary>
        /// Raises the named event: the element's own event of that name (PreviewMouseDown, MouseDown,
        /// MouseUp, MouseMove, MouseLeave, MouseWheel, KeyDown, KeyUp, GotFocus, LostFocus), then the
        /// Commands bound to the name. Any other name only runs the Commands.
        /// </summary>
        public void RaiseEvent(EventArgs e, string eventName)
        {
            switch (eventName)
            {
                case nameof(PreviewMouseDown): PreviewMouseDown?.Invoke(this, (MouseButtonEventArgs)e); break;
                case nameof(MouseDown): OnMouseDown((MouseButtonEventArgs)e); break;
                case nameof(MouseUp): MouseUp?.Invoke(this, (MouseButtonEventArgs)e); break;
                case nameof(MouseMove): MouseMove?.Invoke(this, (MouseEventArgs)e); break;
                case nameof(MouseLeave): MouseLeave?.Invoke(this, (MouseEventArgs)e); break;
                case nameof(MouseWheel): MouseWheel?.Invoke(this, (MouseWheelEventArgs)e); break;
                case nameof(KeyDown): KeyDown?.Invoke(this, (KeyEventArgs)e); break;
                case nameof(KeyUp): KeyUp?.Invoke(this, (KeyEventArgs)e); break;
                case nameof(GotFocus): GotFocus?.Invoke(this, (GotFocusEventArgs)e); break;
                case nameof(LostFocus): LostFocus?.Invoke(this, (RoutedEventArgs)e); break;
            }
            Commands.Invoke(this, eventName, e);
        }

        protected virtual void OnMouseDown(MouseButtonEventArgs e)
        {
            MouseDown?.Invoke(this, e);
        }

        protected virtual void OnCaptureMouse()
        {
        }

        /// <summary>Moves the focus here; the element that had it gets LostFocus, this one GotFocus.</summary>
        public bool Focus()
        {
            if (focused != this)
            {
                UIElement old = focused;
                focused = this;
                old?.RaiseEvent(new RoutedEventArgs(), nameof(LostFocus));
                RaiseEvent(new GotFocusEventArgs(), nameof(GotFocus));
            }
            return true;
        }

        /// <summary>Asks for a redraw; nothing is drawn here.</summary>
        public void Invalidate()
        {
        }

        protected virtual void OnRender(DrawingContext dc)
        {
        }

        /// <summary>Coordinates are not mapped here: points come back as given.</summary>
        public Point PointToScreen(Point point) => point;

        public Point PointToClient(Point point) => point;

        public Point PointToView(Point point) => point;

        public Point TransformPoint(Point point) => point;

        protected virtual void InitializeComponent()
        {
        }

        protected virtual void OnInitialized()
        {
        }

        internal void Initialize()
        {
            if (IsInitialized || initializing)
            {
                return;
            }
            initializing = true;
            InitializeComponent();
            foreach (UIElement child in Children.ToArray())
            {
                child.Initialize();
            }
            IsInitialized = true;
            initializing = false;
            OnInitialized();
        }

        protected override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnPropertyChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(Width) || propertyName == nameof(Height))
            {
                DesiredSizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>An element's children; adding sets the child's Parent, and initialises it when the owner already is or is being initialised.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        public void Add<T>(T element) where T : UIElement
        {
            base.Add(element);
        }

        internal UIElement[] ToArray()
        {
            UIElement[] array = new UIElement[Count];
            CopyTo(array, 0);
            return array;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            item.Parent = owner;
            if (owner.IsInitialized || owner.initializing)
            {
                item.Initialize();
            }
        }

        protected override void SetItem(int index, UIElement item)
        {
            this[index].Parent = null;
            base.SetItem(index, item);
            item.Parent = owner;
            if (owner.IsInitialized || owner.initializing)
            {
                item.Initialize();
            }
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (UIElement item in this)
            {
                item.Parent = null;
            }
            base.ClearItems();
        }
    }
}
