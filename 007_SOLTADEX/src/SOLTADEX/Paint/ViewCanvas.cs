/*
 * Connects one Page of views to an IPaintPanel and turns the panel's paint, mouse-up, key, wheel
 * and resize callbacks into page edits, redraws and scroll updates. The constructor creates one
 * CoordinateTransformatter and passes it by reference to the PaintViewController and
 * WorkSpaceDevice, so the scale and scroll values written here are the ones they read. SetPage
 * must run before most members, because they use currentPage without a null check. SetPage also
 * subscribes to the page's ViewAddedByOther, so views added from elsewhere can be selected and
 * scrolled into view. Most public methods act on the current selection and then Refresh the panel,
 * and copy, cut and paste share the copiedViews list.
 */
using System;
using System.Collections.Generic;
using SOLTADEX.Passive;
using System.Drawing;
using ESBasic;
using PaintViewControl;

namespace SOLTADEX.Paint
{
    public class ViewCanvas
    {
        /// <summary>
        /// Carries the canvas and the newly added view into ScrollToKeepVisible, so that work can
        /// be handed to the panel as a parameterless CbGeneric.
        /// </summary>
        private sealed class VisibleViewScroller
        {
            public ViewCanvas canvas;

            public IView view;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void ScrollToKeepVisible()
            {
                // Selection moves to the added view first, even when the view is already visible
                // and no scrolling follows.
                this.canvas.currentPage.SelectNone();
                this.view.Selected = true;
                // This is the visible part of the scroll area in panel pixels: the origin is the
                // negated AutoScrollPosition and the size is the panel size. Reads negate
                // AutoScrollPosition and the writes below pass positive values, and that sign rule
                // holds throughout this method.
                Rectangle availableArea = new Rectangle(-(this.canvas.paintPanel.AutoScrollPosition.X), -(this.canvas.paintPanel.AutoScrollPosition.Y), this.canvas.paintPanel.Width, this.canvas.paintPanel.Height);
                // Converts to page units by dividing every component by the current Scale. For
                // example, origin (300, 0) and size 800x600 at scale 1.5 become (200, 0) and
                // 533x400, with the int casts truncating.
                availableArea = this.canvas.ToLogicalRectangle(availableArea, 1f / this.canvas.coordinateTransformatter.Scale);
                // A view that lies entirely inside the visible area needs no scrolling, so
                // SyncScrollPosition is skipped as well.
                if (availableArea.Contains(this.view.Bounds))
                {
                    return;
                }

                Rectangle viewArea = this.view.Bounds;
                // when the view is out of the availableArea x < 0
                if (viewArea.X < availableArea.X)
                {
                    // Scrolls so the view's left edge sits 100 units inside the border, clamped at
                    // zero. A view at X = 250 scrolls to 150, and one at X = 50 scrolls to 0. The
                    // vertical position is re-sent so that only X changes.
                    int left = viewArea.X - 100;
                    if (left < 0)
                    {
                        left = 0;
                    }

                    this.canvas.paintPanel.AutoScrollPosition = new Point(left, -this.canvas.paintPanel.AutoScrollPosition.Y);
                }

                // when the view is out of the availableArea y < 0
                if (viewArea.Y < availableArea.Y)
                {
                    // Same rule for the top edge: a view at Y = 40 scrolls to 0 and one at Y = 400
                    // scrolls to 300, while the horizontal position is kept.
                    int top = viewArea.Y - 100;
                    if (top < 0)
                    {
                        top = 0;
                    }

                    this.canvas.paintPanel.AutoScrollPosition = new Point(-this.canvas.paintPanel.AutoScrollPosition.X, top);
                }

                // This is how far the view's right edge plus a 100-unit margin passes the visible
                // right edge, measured with availableArea as it was before any scrolling above.
                // For example, at scale 1 with an 800-pixel-wide panel at X = 0, a view at X = 900
                // with width 100 gives 900 + 100 - 800 + 100 = 300.
                int horizentalDistance = viewArea.X + viewArea.Width - (availableArea.X + this.canvas.paintPanel.Width) + 100;
                // Same measure for the bottom edge, using the view height and the panel height.
                int verticalDistance = viewArea.Y + viewArea.Height - (availableArea.Y + this.canvas.paintPanel.Height) + 100;
                // when the view is out of the availableArea x > 0
                if (horizentalDistance > 0)
                {
                    // A positive distance scrolls right from the earlier visible origin by that
                    // amount; in the example above the new X is 0 + 300 = 300.
                    this.canvas.paintPanel.AutoScrollPosition = new Point(availableArea.X + horizentalDistance, -this.canvas.paintPanel.AutoScrollPosition.Y);
                }

                // when the view is out of the availableArea y > 0
                if (verticalDistance > 0)
                {
                    this.canvas.paintPanel.AutoScrollPosition = new Point(-this.canvas.paintPanel.AutoScrollPosition.X, availableArea.Y + verticalDistance);
                }

                // Pushes the new scroll position into the transformer and the panel matrix, then
                // redraws.
                this.canvas.SyncScrollPosition();
            }

        }

        /// <summary>
        /// Supplies the input events, scroll position and extent, drawing matrix, cursor and
        /// refresh; the constructor subscribes to its events.
        /// </summary>
        private IPaintPanel paintPanel;

        /// <summary>
        /// Holds the zoom scale and the scroll offsets in page units; viewController and
        /// workSpaceDevice receive this same instance.
        /// </summary>
        private CoordinateTransformatter coordinateTransformatter;

        /// <summary>
        /// Holds the active tool type, the interactive flag, and the line, fill and text defaults
        /// that are also pushed to selected views.
        /// </summary>
        private PaintViewController viewController;

        /// <summary>
        /// Distance in page units for each arrow-key move; it starts at 1.
        /// </summary>
        private int keyMoveDistance;

        /// <summary>
        /// When false, arrow keys do nothing but still return before the Ctrl shortcuts are
        /// checked.
        /// </summary>
        private bool arrowKeyEnabled;

        /// <summary>
        /// Kept here so that SetPage can hand it to each page set later.
        /// </summary>
        private bool displayBorder;

        /// <summary>
        /// Owns the laser pointer visibility and the scroll-event setting exposed through
        /// SpringEventWhenScrollWorkSpace.
        /// </summary>
        private WorkSpaceDevice workSpaceDevice;

        /// <summary>
        /// SetPage puts this color back on the panel after a null page has turned the panel gray.
        /// </summary>
        private Color backgroundColor;

        /// <summary>
        /// OnViewAddedByOther reads this to decide whether a view added by another source gets
        /// selected and scrolled to.
        /// </summary>
        private bool focusOnNewViewByOther;

        /// <summary>
        /// Stays null until the first SetPage with a non-null page; a later SetPage(null) leaves
        /// the previous page here.
        /// </summary>
        private Page currentPage;

        /// <summary>
        /// CopySelectedViews and CutSelectedViews fill this from the page's SelectedViewList, and
        /// each paste replaces it with the clones it created.
        /// </summary>
        private IList<IView> copiedViews;

        /// <summary>
        /// 在绘图面板上编辑页面；页面由SetPage给出
        /// </summary>
        public ViewCanvas(IPaintPanel paintPanel)
        {
            this.paintPanel = paintPanel;
            // The canvas creates its own transformer, and the controller and device built below
            // receive this same instance.
            this.coordinateTransformatter = new CoordinateTransformatter();
            this.keyMoveDistance = 1;
            this.arrowKeyEnabled = true;
            this.backgroundColor = Color.White;
            // The page is drawn first, then the current tool's preview, then the laser pointers.
            this.paintPanel.Paint += new CbGeneric<ISysRender>(this.DrawPage);
            this.viewController = new PaintViewController(paintPanel, this.coordinateTransformatter);
            // Every tool change is routed to OnViewTypeChanged, which can hide the laser pointer.
            this.viewController.AddViewTypeChanged(new CbGeneric<ViewType>(this.OnViewTypeChanged));
            this.workSpaceDevice = new WorkSpaceDevice(paintPanel, this.coordinateTransformatter);
            // Context menus are driven from MouseUp; OnMouseClick ignores left-button releases.
            this.paintPanel.MouseUp += new CbGeneric<bool, Point>(this.OnMouseClick);
            this.paintPanel.PreviewKeyDown += new CbGeneric<int, bool>(this.OnKeyDown);
            // Wheel and size changes both resync the transformer and the matrix from the panel's
            // scroll position.
            this.paintPanel.MouseWheel += new CbGeneric<int>(this.OnScroll);
            this.paintPanel.SizeChanged += new CbGeneric(this.OnSizeChanged);
        }

        #region events

        /// <summary>
        /// Raised only by NewPage; the canvas itself creates no page.
        /// </summary>
        public event CbGeneric NewPageClicked;

        /// <summary>
        /// Raised only by RemovePage; the handler does the deletion.
        /// </summary>
        public event CbGeneric DeletePageClicked;

        /// <summary>
        /// DrawPage invokes this with the panel's renderer before the page draws, and invokes
        /// DrawLast after the page.
        /// </summary>
        public event CbGeneric<ISysRender> DrawFirst;

        public event CbGeneric<ISysRender> DrawLast;

        /// <summary>
        /// Raised on a right-button release over empty page area, with the location already
        /// translated to page coordinates.
        /// </summary>
        public event CbGeneric<Point> CallBlankContextMenu;

        /// <summary>
        /// Raised on a right-button release over a view, with the translated location and the view
        /// found by HitTest.
        /// </summary>
        public event CbGeneric<Point, IView> CallViewContextMenu;
        #endregion

        #region Properties

        public int KeyMoveDistance
        {
            get
            {
                return this.keyMoveDistance;
            }

            set
            {
                this.keyMoveDistance = value;
            }

        }

        public bool ArrowKeyEnabled
        {
            get
            {
                return this.arrowKeyEnabled;
            }

            set
            {
                this.arrowKeyEnabled = value;
            }

        }

        /// <summary>
        /// Passes straight through to the current page, so a page must have been set with SetPage.
        /// </summary>
        public bool NewViewSelected
        {
            get
            {
                return this.currentPage.NewViewSelected;
            }

            set
            {
                this.currentPage.NewViewSelected = value;
            }

        }

        /// <summary>
        /// This is the controller's interactive flag itself: the getter returns GetIsInteractive
        /// and the setter passes the value to SetIsInteractive. While it is true, right-clicks and
        /// keys are ignored, and SortH, SortV, InsertImage and ChangeLaserPointerState change
        /// nothing.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.viewController.GetIsInteractive();
            }

            set
            {
                this.viewController.SetIsInteractive(value);
                // True shows the No cursor and false restores the Default cursor.
                this.paintPanel.SetCursor((value) ? SoltadexCursor.No : SoltadexCursor.Default);
            }

        }

        public bool DisplayBorder
        {
            get
            {
                return this.displayBorder;
            }

            set
            {
                // The value is stored even when no page is set, so the next SetPage applies it.
                this.displayBorder = value;
                if ((this.currentPage != null))
                {
                    this.currentPage.DisplayBorder = value;
                }

            }

        }

        public bool SpringEventWhenScrollWorkSpace
        {
            get
            {
                return this.workSpaceDevice.SpringEventWhenScrollWorkSpace;
            }

            set
            {
                this.workSpaceDevice.SpringEventWhenScrollWorkSpace = value;
            }

        }

        public WorkSpaceDevice WorkSpaceDevice
        {
            get
            {
                return this.workSpaceDevice;
            }

        }

        public SoltadexImage BackgroundImage
        {
            get
            {
                // With no page, the getter returns null and the setter is ignored.
                if (this.currentPage == null)
                {
                    return null;
                }

                return this.currentPage.BackImage;
            }

            set
            {
                if (this.currentPage == null)
                {
                    return;
                }

                this.currentPage.BackImage = value;
            }

        }

        public Color BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }

            set
            {
                this.backgroundColor = value;
                // Applied to the panel at once; SetPage applies it again after a null page has
                // grayed the panel.
                this.paintPanel.BackColor = value;
            }

        }

        public bool FocusOnNewViewByOther
        {
            get
            {
                return this.focusOnNewViewByOther;
            }

            set
            {
                this.focusOnNewViewByOther = value;
            }

        }

        public Page CurrentPage
        {
            get
            {
                return this.currentPage;
            }

        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnViewTypeChanged(ViewType viewType)
        {
            // Picking any tool other than None hides the laser pointer; None leaves the pointer as
            // it is.
            if (viewType != ViewType.None)
            {
                this.workSpaceDevice.LaserPointerVisible = false;
            }

        }

        #region collection and group

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetPage(Page mgr)
        {
            // Detaching from the old page first means only the current page's ViewAddedByOther
            // reaches this canvas.
            if (this.currentPage != null)
            {
                this.currentPage.ViewAddedByOther -= new CbView(this.OnViewAddedByOther);
            }

            // A null page grays the panel and returns. currentPage still refers to the previous
            // page, but that page no longer reports added views.
            if (mgr == null)
            {
                this.paintPanel.BackColor = Color.Gray;
                return;
            }

            // The border setting and the background color are applied before the page is adopted
            // and subscribed.
            mgr.DisplayBorder = this.displayBorder;
            this.paintPanel.BackColor = this.backgroundColor;
            this.currentPage = mgr;
            this.currentPage.ViewAddedByOther += new CbView(this.OnViewAddedByOther);
            // The controller gets the new page before the selection is cleared and the tool is
            // reset to Operation.
            this.viewController.SetPage(this.currentPage);
            this.currentPage.SelectNone();
            this.viewController.ChangeViewType(ViewType.Operation);
            Rectangle boundary = this.currentPage.GetBoundary();
            // The scroll extent is the page boundary times the current scale, with no padding; for
            // example, 1000x800 at 0.5 gives 500x400. The scroll position itself is not reset
            // here.
            this.paintPanel.AutoScrollMinSize = new Size((int)((boundary.Width * this.coordinateTransformatter.Scale)), (int)((boundary.Height * this.coordinateTransformatter.Scale)));
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnPageBoundaryChanged()
        {
            if (this.currentPage == null)
            {
                return;
            }

            Rectangle boundary = this.currentPage.GetBoundary();
            this.paintPanel.AutoScrollMinSize = new Size((int)((boundary.Width * this.coordinateTransformatter.Scale)), (int)((boundary.Height * this.coordinateTransformatter.Scale)));
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Rectangle ToLogicalRectangle(Rectangle rect, float scale)
        {
            // Each component is divided by coordinateTransformatter.Scale and truncated by the int
            // cast; for example, X = 301 at scale 1.5 gives 200.
            return new Rectangle((int)((rect.X / this.coordinateTransformatter.Scale)), (int)((rect.Y / this.coordinateTransformatter.Scale)), (int)((rect.Width / this.coordinateTransformatter.Scale)), (int)((rect.Height / this.coordinateTransformatter.Scale)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnViewAddedByOther(int index, IView view)
        {
            // The scroller is created and given the canvas before the checks. The method returns
            // when focusing is off or the panel has been disposed.
            VisibleViewScroller scroller = new VisibleViewScroller();
            scroller.canvas = this;
            if (!this.focusOnNewViewByOther)
            {
                return;
            }

            if (this.paintPanel.IsDisposed)
            {
                return;
            }

            scroller.view = view;
            // The scroll work is passed to paintPanel.ActionOnUI instead of running here.
            this.paintPanel.ActionOnUI(new CbGeneric(scroller.ScrollToKeepVisible));
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetScacle(PageZoomFactor factor)
        {
            // The factor's integer value is read as a percentage, so a factor whose value is 150
            // gives a scale of 1.5.
            float scale = ((float)(int)factor) / 100f;
            Rectangle boundary = this.currentPage.GetBoundary();
            this.coordinateTransformatter.Scale = scale;
            // The scale goes to the transformer, whose Translate maps mouse locations, and to the
            // panel matrix used for drawing.
            this.paintPanel.Matrix.Scale = scale;
            // Unlike SetPage, this extent adds 5 pixels of padding: an 800x600 boundary at 1.5
            // gives 1205x905. The scroll offsets are not resynced here; SyncScrollPosition runs on
            // the next wheel or resize event.
            this.paintPanel.AutoScrollMinSize = new Size((((int)((boundary.Width * scale))) + 5), (((int)((boundary.Height * scale))) + 5));
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float GetFitHeightScale()
        {
            Rectangle boundary = this.currentPage.GetBoundary();
            // Leaves a 20-pixel margin: a 620-pixel-high panel and a 1200-high boundary give 600 /
            // 1200 = 0.5. Because this is float division, a zero-height boundary yields Infinity
            // or NaN instead of an exception.
            return (((float)(this.paintPanel.Height - 20)) / ((float)(boundary.Height)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float GetFitWidthScale()
        {
            Rectangle boundary = this.currentPage.GetBoundary();
            // Same rule for width: an 820-pixel-wide panel and a 1600-wide boundary give 0.5.
            return (((float)(this.paintPanel.Width - 20)) / ((float)(boundary.Width)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawPage(ISysRender render)
        {
            // Every exception in the paint pass is swallowed, including the one from a missing
            // page. A throw in DrawFirst skips both the page and DrawLast for that frame.
            try
            {
                if ((this.DrawFirst != null))
                {
                    this.DrawFirst(render);
                }

                this.currentPage.Draw(render);
                if ((this.DrawLast != null))
                {
                    this.DrawLast(render);
                }

            }

            catch (Exception)
            {
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnMouseClick(bool leftButton, Point location)
        {
            if (this.ReadOnly)
            {
                return;
            }

            // The location is translated to page coordinates before the button test; a left-button
            // release then returns without doing anything.
            Point translatedLocation = this.coordinateTransformatter.Translate(location);
            if (leftButton)
            {
                return;
            }

            // The hit test runs before the page handles the right click, and the chosen menu
            // depends on that result.
            IView hitedView = this.currentPage.HitTest(translatedLocation);
            this.currentPage.ClickRightMouseButton(translatedLocation);
            this.paintPanel.Refresh();
            if ((hitedView != null))
            {
                if ((this.CallViewContextMenu != null))
                {
                    this.CallViewContextMenu(translatedLocation, hitedView);
                }

            }

            else
            {
                if ((this.CallBlankContextMenu != null))
                {
                    this.CallBlankContextMenu(translatedLocation);
                }

            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnKeyDown(int keyCode, bool ctrlPressed)
        {
            if (this.ReadOnly)
            {
                return;
            }

            // Delete, Escape and the arrow keys each return after their own work. The Ctrl+A, C, V
            // and X checks fall through to the Tab check, which then returns because none of them
            // is Tab.
            bool deletePressed = keyCode == 46;
            if (deletePressed)
            {
                this.currentPage.RemoveSelectedViews();
                this.paintPanel.Refresh();
                return;
            }

            bool escapePressed = keyCode == 27;
            if (escapePressed)
            {
                // Escape hides the laser pointer and switches back to the Operation tool.
                this.workSpaceDevice.LaserPointerVisible = false;
                this.viewController.ChangeViewType(ViewType.Operation);
                this.paintPanel.Refresh();
                return;
            }

            bool moveLeft = keyCode == 37;
            bool moveTop = keyCode == 38;
            bool moveRight = keyCode == 39;
            bool moveBottom = keyCode == 40;
            // Only one direction is applied per press, checked in the order left, right, up, down,
            // and each moves the selection by KeyMoveDistance page units.
            if (moveLeft || moveTop || moveRight || moveBottom)
            {
                if (!this.ArrowKeyEnabled)
                {
                    return;
                }

                if (moveLeft)
                {
                    this.currentPage.MoveSlectedViews(-this.KeyMoveDistance, 0);
                }

                else if (moveRight)
                {
                    this.currentPage.MoveSlectedViews(this.KeyMoveDistance, 0);
                }

                else if (moveTop)
                {
                    this.currentPage.MoveSlectedViews(0, -this.KeyMoveDistance);
                }

                else if (moveBottom)
                {
                    this.currentPage.MoveSlectedViews(0, this.KeyMoveDistance);
                }

                this.paintPanel.Refresh();
                return;
            }

            // Each Ctrl shortcut needs the Ctrl flag; the plain letter key without Ctrl does
            // nothing.
            bool ctrlA = (keyCode == 65) && ctrlPressed;
            if (ctrlA)
            {
                this.currentPage.SelectAll();
                this.paintPanel.Refresh();
            }

            bool ctrlC = (keyCode == 67) && ctrlPressed;
            if (ctrlC)
            {
                this.CopySelectedViews();
            }

            bool ctrlV = (keyCode == 86) && ctrlPressed;
            if (ctrlV)
            {
                this.PasteCopyViews();
            }

            bool ctrlX = (keyCode == 88) && ctrlPressed;
            if (ctrlX)
            {
                this.CutSelectedViews();
            }

            bool tabPressed = (keyCode == 9);
            if (!tabPressed)
            {
                return;
            }

            // Tab clears the selection only when the page has a reference view and at least one
            // view is selected.
            IView refView = this.currentPage.ReferenceView;
            if ((refView == null))
            {
                return;
            }

            if ((this.currentPage.SelectedViewList.Count == 0))
            {
                return;
            }

            this.currentPage.SelectNone();
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnScroll(int value)
        {
            this.SyncScrollPosition();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSizeChanged()
        {
            this.SyncScrollPosition();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncScrollPosition()
        {
            // Converts the panel's scroll position to page units and keeps its sign:
            // AutoScrollPosition.X = -300 at scale 1.5 gives -200. The matrix offsets are set from
            // the same values so drawing and input translation agree.
            this.coordinateTransformatter.HScrollValue = ((int)(((this.paintPanel.AutoScrollPosition.X / this.coordinateTransformatter.Scale))));
            this.coordinateTransformatter.VScrollValue = ((int)(((this.paintPanel.AutoScrollPosition.Y / this.coordinateTransformatter.Scale))));
            this.paintPanel.Matrix.OffsetX = this.coordinateTransformatter.HScrollValue;
            this.paintPanel.Matrix.OffsetY = this.coordinateTransformatter.VScrollValue;
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResetScrollPosition()
        {
            // Scrolls to the origin and then copies the position the panel reports into the
            // transformer and matrix without dividing by Scale.
            this.paintPanel.AutoScrollPosition = new Point(0, 0);
            this.coordinateTransformatter.HScrollValue = this.paintPanel.AutoScrollPosition.X;
            this.coordinateTransformatter.VScrollValue = this.paintPanel.AutoScrollPosition.Y;
            this.paintPanel.Matrix.OffsetX = this.coordinateTransformatter.HScrollValue;
            this.paintPanel.Matrix.OffsetY = this.coordinateTransformatter.VScrollValue;
        }

        #region the api for outside

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CopySelectedViews()
        {
            // The while with break works as a single if, so an empty selection leaves copiedViews
            // as it was. The list returned by SelectedViewList is stored as it is, and cloning
            // happens only at paste.
            while ((this.currentPage.SelectedViewList.Count != 0))
            {
                this.copiedViews = this.currentPage.SelectedViewList;
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CutSelectedViews()
        {
            while ((this.currentPage.SelectedViewList.Count != 0))
            {
                // Cut stores the selection before removing it from the page, so a later paste can
                // still clone the removed views.
                this.copiedViews = this.currentPage.SelectedViewList;
                this.currentPage.RemoveSelectedViews();
                this.paintPanel.Refresh();
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PasteCopyViews()
        {
            // Clears the selection and then adds a clone of each copied view through NewView,
            // shifted with Move(15, 15). copiedViews is replaced by these clones, so the next
            // paste starts from them and applies Move(15, 15) on top of the last paste.
            this.currentPage.SelectNone();
            List<IView> copiedViewList = new List<IView>();
            foreach (IView viewCopied in this.copiedViews)
            {
                IView viewToPaste = (IView)viewCopied.Clone();
                viewToPaste.Move(15, 15);
                this.currentPage.NewView(viewToPaste);
                copiedViewList.Add(viewToPaste);
            }

            this.copiedViews = copiedViewList;
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RotateView(string viewID, RotateAngle angle)
        {
            // The loop runs once: with no page it does nothing, and otherwise it rotates the view
            // with that ID and redraws.
            while (true)
            {
                if ((this.currentPage == null))
                {
                    break;
                }

                this.currentPage.RotateView(viewID, angle, true);
                this.paintPanel.Refresh();
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RotateFirstSelectedView(RotateAngle angle)
        {
            while (true)
            {
                bool allowRotate;
                // Nothing happens when no view is selected or when the first selected view does
                // not allow rotation.
                if ((this.currentPage.FirstSelectedView != null))
                {
                    allowRotate = this.currentPage.FirstSelectedView.AllowRotate;
                }

                else
                {
                    allowRotate = false;
                }

                if (!allowRotate)
                {
                    break;
                }

                this.currentPage.RotateView(this.currentPage.FirstSelectedView.ID, angle, true);
                this.paintPanel.Refresh();
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveSelectedViews()
        {
            this.currentPage.RemoveSelectedViews();
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveView(Point location)
        {
            // The location goes to HitTest as given, without the Translate step that OnMouseClick
            // applies. Only the view returned by the hit test is removed, by its ID.
            if (this.currentPage == null)
            {
                return;
            }

            IView aimedView = this.currentPage.HitTest(location);
            if ((aimedView == null))
            {
                return;
            }

            this.currentPage.RemoveView(aimedView.ID);
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveView(string viewID)
        {
            // The loop runs once and does nothing when no page is set.
            while ((this.currentPage != null))
            {
                this.currentPage.RemoveView(viewID);
                this.paintPanel.Refresh();
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TopMostSelectedViews()
        {
            // Each selected view is passed by ID, in the order SelectedViewList returns them; the
            // three methods below follow the same pattern.
            foreach (IView view in this.currentPage.SelectedViewList)
            {
                this.currentPage.TopMost(view.ID, true);
            }

            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BottomMostSelectedViews()
        {
            foreach (IView view in this.currentPage.SelectedViewList)
            {
                this.currentPage.BottomMost(view.ID, true);
            }

            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TopStepSelectedViews()
        {
            foreach (IView view in this.currentPage.SelectedViewList)
            {
                this.currentPage.TopStep(view.ID, true);
            }

            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BottomStepSelectedViews()
        {
            foreach (IView view in this.currentPage.SelectedViewList)
            {
                this.currentPage.BottomStep(view.ID, true);
            }

            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Clear()
        {
            this.currentPage.Clear(true);
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemovePage()
        {
            // Raises DeletePageClicked once when it has a subscriber; otherwise it does nothing.
            while ((this.DeletePageClicked != null))
            {
                this.DeletePageClicked();
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void NewPage()
        {
            // Raises NewPageClicked once when it has a subscriber; otherwise it does nothing.
            while ((this.NewPageClicked != null))
            {
                this.NewPageClicked();
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SortH()
        {
            // Skipped while the controller's interactive flag (ReadOnly) is set, or when fewer
            // than two views are selected. Views are arranged against the reference view's center
            // Y.
            if (this.viewController.GetIsInteractive())
            {
                return;
            }

            if (this.currentPage.SelectedViewList.Count < 2)
            {
                return;
            }

            this.currentPage.SortH(this.currentPage.ReferenceView.Center.Y);
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SortV()
        {
            // Same guards as SortH, with the reference view's center X as the line.
            if (this.viewController.GetIsInteractive())
            {
                return;
            }

            if (this.currentPage.SelectedViewList.Count < 2)
            {
                return;
            }

            this.currentPage.SortV(this.currentPage.ReferenceView.Center.X);
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ChangeLaserPointerState()
        {
            // While the interactive flag is set, the current visibility is reported unchanged.
            // Otherwise the tool becomes None and the pointer visibility is flipped and returned.
            if (this.viewController.GetIsInteractive())
            {
                return this.workSpaceDevice.LaserPointerVisible;
            }

            this.viewController.ChangeViewType(ViewType.None);
            this.workSpaceDevice.LaserPointerVisible = !this.workSpaceDevice.LaserPointerVisible;
            return this.workSpaceDevice.LaserPointerVisible;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetCurrentViewType(ViewType viewType)
        {
            // Any value other than None also hides the laser pointer through OnViewTypeChanged.
            this.viewController.ChangeViewType(viewType);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLineDash(bool lineDash)
        {
            // The controller keeps the setting even with no page set. The selected views then get
            // it, and focus goes back to the panel so its key handling continues.
            this.viewController.SetLineDash(lineDash);
            if (this.currentPage == null)
            {
                return;
            }

            this.currentPage.SetLineDash4SelectedViews(lineDash);
            this.paintPanel.Refresh();
            this.paintPanel.Focus();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLineDash4SelectedViews()
        {
            // Reapplies whatever dash setting the controller currently holds to the selected
            // views.
            this.currentPage.SetLineDash4SelectedViews(this.viewController.GetLineDash());
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLineWidth(int lineWidth)
        {
            // Same order as SetLineDash: the controller default is set first, then the selection
            // is updated when a page exists.
            this.viewController.SetLineWidth(lineWidth);
            if (this.currentPage == null)
            {
                return;
            }

            this.currentPage.SetLineWidth4SelectedViews(lineWidth);
            this.paintPanel.Refresh();
            this.paintPanel.Focus();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLineWidth4SelectedViews()
        {
            // Reapplies the controller's stored line width to the selected views.
            this.currentPage.SetLineWidth4SelectedViews(this.viewController.GetLineWidth());
            this.paintPanel.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetTextBoxMinSize(Size minSize)
        {
            // The minimum size reaches the controller only while a page is set.
            while ((this.currentPage != null))
            {
                this.viewController.SetTextSize(minSize);
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetFilledColor(Color filledColor)
        {
            // The fill default is stored first; the loop runs once and recolors the selection only
            // when a page exists.
            this.viewController.SetFillColor(filledColor);
            while ((this.currentPage != null))
            {
                this.currentPage.SetFilledColor4SelectedViews(filledColor);
                this.paintPanel.Refresh();
                this.paintPanel.Focus();
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLineColor(Color lineColor)
        {
            // Same pattern as SetFilledColor, applied to the line color.
            this.viewController.SetLineColor(lineColor);
            while ((this.currentPage != null))
            {
                this.currentPage.SetLineColor4SelectedViews(lineColor);
                this.paintPanel.Refresh();
                this.paintPanel.Focus();
                break;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetTextFormat(TextFont font)
        {
            // The font is stored on the controller even without a page, then applied to the
            // selected views.
            this.viewController.SetTextFont(font);
            if (this.currentPage == null)
            {
                return;
            }

            this.currentPage.SetTextFont4SelectedViews(font);
            this.paintPanel.Refresh();
            this.paintPanel.Focus();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string InsertImage(SoltadexImage image, Point? location = null)
        {
            // Returns null while the interactive flag is set; otherwise it returns the ID that
            // NewView gives the new PictureView.
            if (this.viewController.GetIsInteractive())
            {
                return null;
            }

            else
            {
                // Without a location the PictureView constructor that takes only the image is
                // used.
                PictureView pictureView = (location == null) ? new PictureView(image) : new PictureView(image, location.Value);
                string viewID = this.currentPage.NewView(pictureView);
                this.paintPanel.Refresh();
                return viewID;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetBackImageFirstSelectedView()
        {
            if ((this.currentPage.FirstSelectedView == null))
            {
                return;
            }

            // Only a first selected view that is a PictureView can become the page's back image;
            // any other view type does nothing.
            PictureView pv = this.currentPage.FirstSelectedView as PictureView;
            if ((pv != null))
            {
                this.currentPage.SetPictureViewAsBackImage(pv.ID, true);
                this.paintPanel.Refresh();
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearBackImage()
        {
            // A null view ID is passed to remove the back image through the same page call.
            this.currentPage.SetPictureViewAsBackImage(null, true);
            this.paintPanel.Refresh();
        }

        #endregion
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Rectangle GetPageBoundary()
        {
            // Needs a page set with SetPage; the boundary comes straight from the page.
            return this.currentPage.GetBoundary();
        }

    }

}
