/*
 * Four mouse-driven drawing tools share the inherited start point, end point and pressed state of
 * Tools.ShapeTool. The arrow-line, picture and rectangle tools each turn one drag into a new view
 * on the page when the mouse is released. The select tool picks one of three modes on mouse down:
 * resize a hot point, move the selected views, or rubber-band select. It previews that mode in
 * Draw while dragging and applies it on mouse up.
 */
using System;
using System.Drawing;

using ESBasic.Geometry;

using SOLTADEX.Paint;
using SOLTADEX.Passive;

using App.Imaging;
using App.Localization;
using BitmapConversion;

namespace App.Drawing.Arrows
{
    internal class ArrowLineTool : Tools.ShapeTool
    {
        /// <summary>
        /// The same style is used for the drag preview in Draw and for the LineView created on
        /// release.
        /// </summary>
        private LineArrowStyle arrowStyle;

        public ArrowLineTool(IPage page, IPaintPanel paintPanel, LineArrowStyle arrowStyle) : base(page, paintPanel)
        {
            this.arrowStyle = arrowStyle;
        }

        public override void OnMouseUp(Point point)
        {
            base.OnMouseUp(point);

            // The release point is measured from the start by Manhattan distance, so a drag from
            // (0,0) to (6,3) gives 9 and no line is created.
            int distance = Math.Abs(this.startPoint.X - point.X) + Math.Abs(this.startPoint.Y - point.Y);
            if (distance < 10)
            {
                return;
            }

            // The new line takes the tool's current pen colour, width and dash at release time,
            // not at press time.
            LineView lineView = new LineView(this.startPoint, point, this.arrowStyle);
            lineView.LineColor = this.LineColor;
            lineView.LineWidth = this.LineWidth;
            lineView.LineDash = this.LineDash;
            this.page.NewView(lineView);
            this.paintPanel.Refresh();
            this.ResetPoints();
        }

        public override void Draw(ISysRender render)
        {
            // The preview line is drawn only while the button is held, from the start point to the
            // last tracked end point.
            if (!this.isPressed)
            {
                return;
            }

            render.DrawLine(this.LineColor, this.LineWidth, this.startPoint, this.endPoint, false, this.arrowStyle);
        }
    }
}

namespace App.Drawing.Selection
{
    internal class SelectTool : Tools.ShapeTool
    {
        private const SoltadexCursor CopyCursor = (SoltadexCursor)4;
        private const SoltadexCursor MoveCursor = (SoltadexCursor)5;

        private CoordinateTransformatter transformatter;
        private bool moved;
        /// <summary>
        /// This is null when the press hit no view. Otherwise it keeps the view's selected state
        /// from before ClickAt changed it.
        /// </summary>
        private bool? clickedViewSelected;
        private SelectionMode selectionMode;
        private IResizeAction resizeAction;

        /// <summary>
        /// transformatter goes to the clicked views, e.g. to place a text view's edit box on the screen.
        /// </summary>
        public SelectTool(IPage page, IPaintPanel paintPanel, CoordinateTransformatter transformatter) : base(page, paintPanel)
        {
            this.transformatter = transformatter;
        }

        public override void OnMouseDown(Point point)
        {
            base.OnMouseDown(point);
            this.moved = false;
            this.clickedViewSelected = null;

            // A resize hot point takes priority over hitting a view, and the method returns before
            // ClickAt can change the selection.
            IResizeAction action = this.page.HotPointTest(point);
            if (action != null)
            {
                this.resizeAction = action;
                this.selectionMode = SelectionMode.Resize;
                this.paintPanel.SetCursor(SoltadexCursor.Cross);
                this.paintPanel.Refresh();
                return;
            }

            // This is read before ClickAt so that a ctrl-click without a drag can toggle against
            // the state the view had before this click.
            IView view = this.page.HitTest(point);
            if (view != null)
            {
                this.clickedViewSelected = view.Selected;
            }

            this.page.ClickAt(this.paintPanel, point, this.paintPanel.IsCtrlDown(), this.transformatter);
            // The mode depends on the selection after the click: if anything is selected, a drag
            // moves it; if nothing is, a drag draws a selection rectangle.
            this.selectionMode = this.page.SelectedViewList.Count == 0 ? SelectionMode.Select : SelectionMode.Move;
            if (this.selectionMode == SelectionMode.Move)
            {
                this.paintPanel.SetCursor(this.paintPanel.IsCtrlDown() ? CopyCursor : MoveCursor);
            }

            this.paintPanel.Refresh();
        }

        public override void OnMouseMove(Point point)
        {
            if (!this.isPressed)
            {
                return;
            }

            base.OnMouseMove(point);
            // Dragging is marked even while the pointer is still on the start point, but moved
            // stays false until the pointer first leaves it.
            this.isDragging = true;
            this.endPoint = point;

            if (!this.moved && this.startPoint.Equals(point))
            {
                return;
            }

            this.moved = true;
            if (this.selectionMode == SelectionMode.Resize)
            {
                this.paintPanel.SetCursor(SoltadexCursor.Cross);
            }
            else if (this.selectionMode == SelectionMode.Move)
            {
                this.paintPanel.SetCursor(this.paintPanel.IsCtrlDown() ? CopyCursor : MoveCursor);
            }

            this.paintPanel.Refresh();
        }

        public override void OnMouseUp(Point point)
        {
            if (!this.isPressed)
            {
                return;
            }

            base.OnMouseUp(point);

            // A press and release with no movement never moves or resizes; it falls through to the
            // ctrl-toggle case below.
            if (!this.moved)
            {
                this.selectionMode = SelectionMode.Select;
            }

            if (this.selectionMode == SelectionMode.Resize)
            {
                this.page.ResizeView(this.resizeAction, point, true);
                this.paintPanel.SetCursor(SoltadexCursor.Default);
                this.resizeAction = null;
            }
            else if (this.selectionMode == SelectionMode.Move)
            {
                if (this.paintPanel.IsCtrlDown())
                {
                    // With ctrl held, each selected view is cloned and offset by the drag, the
                    // clone is added, and the original is deselected and left in place.
                    foreach (IView view in this.page.SelectedViewList)
                    {
                        IView copy = (IView)view.Clone();
                        copy.Move(point.X - this.startPoint.X, point.Y - this.startPoint.Y);
                        this.page.NewView(copy);
                        view.Selected = false;
                    }
                }
                else
                {
                    // The offset is the release point minus the start point, so a press at (10,10)
                    // and release at (25,40) moves the selection by (15,30).
                    this.page.MoveSlectedViews(point.X - this.startPoint.X, point.Y - this.startPoint.Y);
                }
            }
            else if (this.moved)
            {
                // The rectangle is built from the two corner points. Ctrl is passed along so
                // GroupChoose can treat it as adding to the existing selection.
                Rectangle area = GeometryHelper.CreateRectangle(this.startPoint, point);
                this.page.GroupChoose(area, this.paintPanel.IsCtrlDown());
            }
            else if (this.paintPanel.IsCtrlDown() && this.clickedViewSelected.HasValue)
            {
                IView view = this.page.HitTest(point);
                view.Selected = !this.clickedViewSelected.Value;
            }

            this.paintPanel.Refresh();
        }

        public override void Draw(ISysRender render)
        {
            if (!this.isDragging)
            {
                return;
            }

            // While moving, each selected view draws its own preview for the offset from the start
            // point to the current end point, instead of actually being moved.
            if (this.selectionMode == SelectionMode.Move)
            {
                foreach (IView view in this.page.SelectedViewList)
                {
                    view.DrawOnMoving(render, this.startPoint, this.endPoint);
                }
                return;
            }

            if (this.selectionMode == SelectionMode.Resize)
            {
                this.resizeAction.Target.DrawOnResizing(this.resizeAction, render, this.endPoint);
                return;
            }

            // In Select mode the preview is the rubber-band rectangle, drawn with the tool's pen
            // settings.
            render.DrawRectangle(this.LineColor, GeometryHelper.CreateRectangle(this.startPoint, this.endPoint), this.LineWidth, this.LineDash);
        }

        private enum SelectionMode
        {
            Select = 0,
            Move = 1,
            Resize = 2
        }
    }
}

namespace App.Drawing.Pictures
{
    internal class PictureTool : Tools.ShapeTool
    {
        public PictureTool(IPage page, IPaintPanel paintPanel) : base(page, paintPanel)
        {
        }

        public override void OnMouseUp(Point point)
        {
            base.OnMouseUp(point);
            // The panel is repainted before the image-file dialog opens.
            this.paintPanel.Refresh();

            try
            {
                string imagePath = BitmapFactory.SelectImageFile(this.paintPanel.ParentWindow, ResourceStringLoader.LoadResourceString(28366));
                // A view is added only when a path comes back; its bounds are the dragged
                // rectangle, with no minimum size.
                if (imagePath != null)
                {
                    SoltadexImage image = BitmapFactory.LoadImage(imagePath);
                    Rectangle area = GeometryHelper.CreateRectangle(this.startPoint, point);
                    this.page.NewView(new PictureView(area, image));
                }

                this.paintPanel.Refresh();
            }
            catch (Exception ex)
            {
                // Any exception from choosing, loading or placing the image is reported with its
                // message appended to a localized prefix, and nothing is added.
                this.paintPanel.ShowMessageBox(ResourceStringLoader.LoadResourceString(28388) + ex.Message);
            }
        }
    }
}

namespace App.Drawing.Rectangles
{
    internal class RectangleTool : Tools.ShapeTool
    {
        public RectangleTool(IPage page, IPaintPanel paintPanel) : base(page, paintPanel)
        {
        }

        public override void OnMouseUp(Point point)
        {
            base.OnMouseUp(point);

            Rectangle area = GeometryHelper.CreateRectangle(this.startPoint, point);
            // Each side must be at least 10, so a 12 by 8 drag is discarded with only a repaint.
            if (area.Width < 10 || area.Height < 10)
            {
                this.paintPanel.Refresh();
                return;
            }

            RectangleView rectangleView = new RectangleView(area);
            rectangleView.LineColor = this.LineColor;
            rectangleView.LineWidth = this.LineWidth;
            rectangleView.FilledColor = this.FilledColor;
            rectangleView.LineDash = this.LineDash;
            this.page.NewView(rectangleView);
            this.paintPanel.Refresh();
            // The points are reset only after a rectangle was created; the too-small path returns
            // before this.
            this.ResetPoints();
        }
    }
}
