/*
 * Routes a paint panel's painting and left-button mouse input to one drawing tool, chosen by the
 * current view type, and keeps shared style settings (line color, fill, width, dash) in step
 * across those tools. The constructor builds one tool per view type, gives each the same starting
 * style and subscribes to the panel's events. SetPage then hands the page to the controller and to
 * every tool. Mouse points pass through the coordinate transformer before reaching the active
 * tool, and a finished left-button gesture switches back to Operation except for Curve.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using ESBasic;

using Point = System.Drawing.Point;

using Size = System.Drawing.Size;

using SOLTADEX.Passive;
using SOLTADEX.Paint;
using App.Drawing.Selection;

namespace PaintViewControl
{
	internal class PaintViewController
	{
		/// <summary>
		/// Holds 13 entries, all added in the constructor; OnRender and the mouse handlers index it
		/// by currentViewType, so a view type with no entry here throws KeyNotFoundException.
		/// </summary>
		private Dictionary<ViewType, PaintElement> elementDictionary;
		private IPaintPanel paintPanel;
		private IPage page;
		private CoordinateTransformatter coordinateTransformatter;
		/// <summary>
		/// Listeners for view type changes; Add and Remove update it with a compare-and-swap loop
		/// rather than a lock.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CbGeneric<ViewType> viewTypeChanged;
		/// <summary>
		/// Starts at Operation and changes only through ChangeViewType, which raises
		/// viewTypeChanged.
		/// </summary>
		private ViewType currentViewType;
		/// <summary>
		/// These style fields are what the getters return; the setters also push each value to the
		/// tools they apply to.
		/// </summary>
		private Color lineColor;
		private Color fillColor;
		private float lineWidth;
		private bool lineDash;
		/// <summary>
		/// When true, all three mouse handlers return at once, so no tool sees input and the cursor
		/// is not refreshed.
		/// </summary>
		private bool isInteractive;

		/// <summary>
		/// One tool per view type; the tools draw their previews after what was subscribed to
		/// the panel's Paint before this controller. The page comes with SetPage.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PaintViewController(IPaintPanel a, CoordinateTransformatter b)
		{
			paintPanel = a;
			coordinateTransformatter = b;
			lineColor = Color.Red;
			fillColor = Color.Transparent;
			lineWidth = 2;
			// Kept in a local so its font can be set before it is stored; the text getters and
			// setters later cast the Text entry back to this type.
			TextBoxOutline.TextBoxShape textTool = new TextBoxOutline.TextBoxShape(null, a, b);
			textTool.SetTextFont(new TextFont { FontName = "Arial", FontSize = 12, Color = Color.Black });
			elementDictionary = new Dictionary<ViewType, PaintElement>();
			// PageRenderer's Draw is empty, so in None mode a panel repaint adds no tool preview.
			elementDictionary[ViewType.None] = new PaintPageLayers.PageRenderer(null, a);
			elementDictionary[ViewType.Operation] = new SelectTool(null, a, b);
			elementDictionary[ViewType.Line] = new App.Drawing.Arrows.ArrowLineTool(null, a, LineArrowStyle.None);
			elementDictionary[ViewType.DirectionLine] = new App.Drawing.Arrows.ArrowLineTool(null, a, LineArrowStyle.Direction);
			elementDictionary[ViewType.BidirectionLine] = new App.Drawing.Arrows.ArrowLineTool(null, a, LineArrowStyle.Bidirection);
			elementDictionary[ViewType.Rectangle] = new App.Drawing.Rectangles.RectangleTool(null, a);
			elementDictionary[ViewType.Ellipse] = new Ellipses.EllipseTool(null, a);
			elementDictionary[ViewType.Triangle] = new TriangleOutline.TriangleShape(null, a);
			elementDictionary[ViewType.Elbow] = new Elbows.ElbowTool(null, a);
			elementDictionary[ViewType.Text] = textTool;
			elementDictionary[ViewType.Picture] = new App.Drawing.Pictures.PictureTool(null, a);
			elementDictionary[ViewType.Curve] = new Curves.CurveTool(null, a);
			elementDictionary[ViewType.Square] = new SquareOutline.SquareShape(null, a);
			// Every tool, including the select and text tools, starts with red, transparent fill
			// and width 2; lineDash is not pushed here, so it stays false until SetLineDash.
			foreach (PaintElement element in elementDictionary.Values)
			{
				element.LineColor = lineColor;
				element.FilledColor = fillColor;
				element.LineWidth = lineWidth;
			}
			currentViewType = ViewType.Operation;
			a.Paint += OnRender;
			a.MouseDown += OnMouseDown;
			a.MouseMove2 += OnMouseMove;
			a.MouseUp += OnMouseUp;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddViewTypeChanged(CbGeneric<ViewType> a)
		{
			// Combines the handler with the value read, then stores the result only if the field
			// still holds that value; otherwise it retries with the newer value, so concurrent
			// adds are not lost.
			CbGeneric<ViewType> left = viewTypeChanged;
			CbGeneric<ViewType> val3;
			do
			{
				val3 = left;
				CbGeneric<ViewType> value2 = (CbGeneric<ViewType>)Delegate.Combine(val3, a);
				left = Interlocked.CompareExchange(ref viewTypeChanged, value2, val3);
			}
			while ((object)left != val3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveViewTypeChanged(CbGeneric<ViewType> a)
		{
			// Same retry loop using Delegate.Remove; removing a handler that is not subscribed
			// leaves the list unchanged.
			CbGeneric<ViewType> left = viewTypeChanged;
			CbGeneric<ViewType> val3;
			do
			{
				val3 = left;
				CbGeneric<ViewType> value2 = (CbGeneric<ViewType>)Delegate.Remove(val3, a);
				left = Interlocked.CompareExchange(ref viewTypeChanged, value2, val3);
			}
			while ((object)left != val3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ViewType GetCurrentViewType()
		{
			return currentViewType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Color GetLineColor()
		{
			return lineColor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Color GetFillColor()
		{
			return fillColor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetLineWidth()
		{
			return lineWidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Color GetTextColor()
		{
			// Read from the text tool's current font, so it reflects the last SetTextFont, black
			// at first.
			return ((TextBoxOutline.TextBoxShape)elementDictionary[ViewType.Text]).GetTextFont().Color;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetLineDash()
		{
			return lineDash;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetIsInteractive()
		{
			return isInteractive;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetIsInteractive(bool a)
		{
			isInteractive = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRender(ISysRender a)
		{
			// Only the active tool draws on each repaint.
			elementDictionary[currentViewType].Draw(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPage(IPage a)
		{
			// Tools were built with a null page; this call supplies it to all of them and to
			// UpdateCursor's hit tests.
			page = a;
			foreach (PaintElement element in elementDictionary.Values)
			{
				element.SetPage(a);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMouseDown(bool leftButton, Point location)
		{
			if (isInteractive)
			{
				return;
			}
			if (!leftButton)
			{
				return;
			}
			// The panel takes focus on each left press before the tool gets the point.
			paintPanel.Focus();
			Point p = coordinateTransformatter.Translate(location);
			elementDictionary[currentViewType].OnMouseDown(p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMouseMove(Point location, bool leftButton)
		{
			if (isInteractive)
			{
				return;
			}
			// Moves without the left button only refresh the cursor; drags go to the active tool.
			if (!leftButton)
			{
				UpdateCursor();
				return;
			}
			Point p = coordinateTransformatter.Translate(location);
			elementDictionary[currentViewType].OnMouseMove(p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMouseUp(bool leftButton, Point location)
		{
			if (isInteractive)
			{
				return;
			}
			if (!leftButton)
			{
				return;
			}
			Point p = coordinateTransformatter.Translate(location);
			elementDictionary[currentViewType].OnMouseUp(p);
			// After the release, every tool but Curve hands control back to Operation; for
			// example, once a rectangle is drawn, the next press goes to the select tool.
			if (currentViewType != ViewType.Curve)
			{
				ChangeViewType(ViewType.Operation);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateCursor()
		{
			// Cursor feedback is given only in Operation mode; other modes keep the last cursor
			// set.
			if (currentViewType != ViewType.Operation)
			{
				return;
			}
			// Screen position is turned into client coordinates and then translated, the same
			// space the mouse handlers pass to tools.
			Point p = paintPanel.GetCursorPosition();
			p = paintPanel.PointToClient(p);
			p = coordinateTransformatter.Translate(p);
			// A resize hot point wins over a view body, so a point on both shows the hot point's
			// cursor.
			IResizeAction val = page.HotPointTest(p);
			if (val != null)
			{
				paintPanel.SetCursor(val.Cursor);
				return;
			}
			IView view = page.HitTest(p);
			if (view != null)
			{
				// Over a view: Hand while Ctrl is held, SizeAll otherwise; empty space gets
				// Default.
				paintPanel.SetCursor(paintPanel.IsCtrlDown() ? SoltadexCursor.Hand : SoltadexCursor.SizeAll);
				return;
			}
			paintPanel.SetCursor(SoltadexCursor.Default);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeViewType(ViewType a)
		{
			// Choosing the current type again raises no event.
			if (a == currentViewType)
			{
				return;
			}
			currentViewType = a;
			if (viewTypeChanged != null)
				viewTypeChanged(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLineColor(Color a)
		{
			lineColor = a;
			// The select tool keeps its starting colors; every drawing tool, text included, takes
			// the new one.
			foreach (PaintElement current in elementDictionary.Values)
			{
				if (current is SelectTool)
				{
					continue;
				}
				current.LineColor = a;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFillColor(Color a)
		{
			fillColor = a;
			foreach (PaintElement current in elementDictionary.Values)
			{
				if (!(current is SelectTool))
				{
					current.FilledColor = a;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLineWidth(float a)
		{
			lineWidth = a;
			foreach (PaintElement current in elementDictionary.Values)
			{
				// Width skips the text tool as well as the select tool, so text boxes keep the
				// width 2 set at construction.
				if (!(current is TextBoxOutline.TextBoxShape) && !(current is SelectTool))
				{
					current.LineWidth = a;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLineDash(bool a)
		{
			lineDash = a;
			foreach (PaintElement current in elementDictionary.Values)
			{
				// Only the select tool is skipped for dash.
				if (!(current is SelectTool))
				{
					current.LineDash = a;
				}
			}
		}

		/// <summary>
		/// Only the Text entry's font changes; the cast relies on that entry being the TextBoxShape
		/// stored in the constructor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTextFont(TextFont a)
		{
			((TextBoxOutline.TextBoxShape)elementDictionary[ViewType.Text]).SetTextFont(a);
		}

		/// <summary>
		/// Sets the bounds size on the text tool only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTextSize(Size a)
		{
			((TextBoxOutline.TextBoxShape)elementDictionary[ViewType.Text]).SetBoundsSize(a);
		}
	}
}
namespace PaintPageLayers
{
	/// <summary>
	/// Shape tool used for ViewType.None whose drawing is suppressed.
	/// </summary>
	internal class PageRenderer : Tools.ShapeTool
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PageRenderer(IPage a, IPaintPanel b) : base(a, b)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Draw(ISysRender a)
		{
		}
	}
}
