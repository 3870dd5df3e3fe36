/*
 * Models an elbow connector: three axis-aligned segments from a start point to an end point, with
 * the middle segment at a turning coordinate. That coordinate is an X value for vertical elbows
 * and a Y value for horizontal ones. It is computed lazily as the midpoint of the two ends and
 * cached until the elbow type changes or a resize or move sets it. Draw renders the settled shape,
 * while DrawOnMoving and DrawOnResizing pass preview positions to the same private Draw in the
 * moving color without handles. HotPointTest returns a resize action indexed 0, 1 or 2 for the
 * start, end or middle handle, and Resize applies that index to the stored points and the cached
 * coordinate.
 */
using ESBasic;
using ESBasic.Geometry;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using SOLTADEX.Passive;
using Handles;
namespace SOLTADEX.Paint
{
	[Serializable]
	public class ElbowView : BaseView
	{
		private Point start;

		private Point end;

		/// <summary>
		/// Cached turning coordinate; null means the next read of TurningPointCoordinate derives it
		/// from the endpoints.
		/// </summary>
		private int? turnPointCoord;

		private ElbowType elbowType;

		private LineArrowStyle arrowStyle;

		public Point Start
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return start;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				start = value;
			}
		}

		public Point End
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return end;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				end = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public int TurningPointCoordinate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!turnPointCoord.HasValue)
				{
					// Example: vertical, start (10,0), end (50,40) gives a turn X of 30; integer
					// division truncates toward zero, so (-3+0)/2 is -1.
					turnPointCoord = ((elbowType == ElbowType.Vertical) ? new int?((start.X + end.X) / 2) : new int?((start.Y + end.Y) / 2));
				}
				return turnPointCoord.Value;
			}
		}

		public override ViewType ViewType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ViewType.Elbow;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ElbowView()
		{
		}

		/// <summary>
		/// 从start到end的肘形连接线，拐点在两点正中
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ElbowView(Point start, Point end)
		{
			// The turning coordinate stays unset here, so the first read centers it between these
			// points.
			this.start = start;
			this.end = end;
		}

		[System.ComponentModel.DisplayName("肘的形状")]
		[System.ComponentModel.Category("属性")]
		public ElbowType ElbowType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return elbowType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (value != elbowType)
				{
					elbowType = value;
					// Cleared because the stored value belongs to the old axis; the next read
					// recomputes it on the new one.
					turnPointCoord = null;
				}
			}
		}

		[System.ComponentModel.Category("属性")]
		[System.ComponentModel.DisplayName("箭头")]
		public LineArrowStyle LineArrowStyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return arrowStyle;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				arrowStyle = value;
			}
		}

		public override Rectangle Bounds
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Depends only on start and end, not on the turning coordinate.
				return GeometryHelper.CreateRectangle(start, end);
			}
		}

		public override Point Center
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Midpoint of the endpoints, which need not lie on any of the three segments.
				return new Point((start.X + end.X) / 2, (start.Y + end.Y) / 2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Draw(ISysRender g)
		{
			Draw(g, start, end, TurningPointCoordinate, isDrawMoving: false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Draw(ISysRender g, Point start, Point end, int turnPointCoord, bool isDrawMoving)
		{
			Color color2 = isDrawMoving ? Color4Moving : LineColor;
			if (elbowType == ElbowType.Vertical)
			{
				// The first segment runs from the turn point back to start, so an End arrow there
				// points at start; it gets one only for Bidirection. The last segment gets an
				// arrow at end for any style other than None.
				g.DrawLine(color2, LineWidth, new Point(turnPointCoord, start.Y), start, dash: false, (arrowStyle == LineArrowStyle.Bidirection) ? LineArrowStyle.End : LineArrowStyle.None);
				g.DrawLine(color2, LineWidth, new Point(turnPointCoord, start.Y), new Point(turnPointCoord, end.Y), dash: false, LineArrowStyle.None);
				g.DrawLine(color2, LineWidth, new Point(turnPointCoord, end.Y), end, dash: false, (arrowStyle == LineArrowStyle.None) ? LineArrowStyle.None : LineArrowStyle.End);
			}
			else
			{
				g.DrawLine(color2, LineWidth, new Point(start.X, turnPointCoord), start, dash: false, (arrowStyle == LineArrowStyle.Bidirection) ? LineArrowStyle.End : LineArrowStyle.None);
				g.DrawLine(color2, LineWidth, new Point(start.X, turnPointCoord), new Point(end.X, turnPointCoord), dash: false, LineArrowStyle.None);
				g.DrawLine(color2, LineWidth, new Point(end.X, turnPointCoord), end, dash: false, (arrowStyle == LineArrowStyle.None) ? LineArrowStyle.None : LineArrowStyle.End);
			}
			// Previews stop here, and handles are drawn only for a selected view.
			if (isDrawMoving)
			{
				return;
			}
			if (!Selected)
			{
				return;
			}
			Rectangle startBounds = GripGeometry.GetHandleBounds(start);
			Rectangle endBounds = GripGeometry.GetHandleBounds(end);
			g.DrawEllipse(Color4HotPoint, startBounds, 1f, false);
			g.FillEllipse(Color4HotPoint, startBounds);
			g.DrawEllipse(Color4HotPoint, endBounds, 1f, false);
			g.FillEllipse(Color4HotPoint, endBounds);
			// The middle handle sits halfway along the middle segment: start (10,0), end (50,40),
			// turn 30 puts it at (30,20).
			Rectangle rectangle = ((elbowType == ElbowType.Vertical) ? GripGeometry.GetHandleBounds(new Point(turnPointCoord, (start.Y + end.Y) / 2)) : GripGeometry.GetHandleBounds(new Point((start.X + end.X) / 2, turnPointCoord)));
			g.DrawRectangle(Color4HotPoint, rectangle, 1f, false);
			g.FillRectangle(Color4HotPoint, rectangle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Contains(Point pt)
		{
			bool result;
			if (elbowType == ElbowType.Vertical)
			{
				// Tests the same three segments Draw produces; reading TurningPointCoordinate here
				// may fill the cache.
				result = ViewHelper.PointIsOnLine(new Point(TurningPointCoordinate, start.Y), start, pt)
					|| ViewHelper.PointIsOnLine(new Point(TurningPointCoordinate, start.Y), new Point(TurningPointCoordinate, end.Y), pt)
					|| ViewHelper.PointIsOnLine(new Point(TurningPointCoordinate, end.Y), end, pt);
			}
			else
			{
				result = ViewHelper.PointIsOnLine(new Point(start.X, TurningPointCoordinate), start, pt)
					|| ViewHelper.PointIsOnLine(new Point(start.X, TurningPointCoordinate), new Point(end.X, TurningPointCoordinate), pt)
					|| ViewHelper.PointIsOnLine(new Point(end.X, TurningPointCoordinate), end, pt);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void DrawOnMoving(ISysRender g, Point start, Point ptNow)
		{
			Point point = this.start;
			Point point2 = end;
			// The start parameter is the drag origin and hides the field, so both copies of the
			// ends shift by the drag delta.
			point.Offset(ptNow.X - start.X, ptNow.Y - start.Y);
			point2.Offset(ptNow.X - start.X, ptNow.Y - start.Y);
			if (canvasBoundary.HasValue && CheckBoundary)
			{
				Rectangle rectangle = canvasBoundary.Value;
				// If either shifted end leaves the canvas, nothing is drawn for this frame.
				if (!rectangle.Contains(point) || !rectangle.Contains(point2))
				{
					return;
				}
			}
			// The turn shifts by the delta on its own axis: turn 30, drag from (100,100) to
			// (105,90), vertical, gives 35.
			int num = (elbowType == ElbowType.Vertical) ? (TurningPointCoordinate + ptNow.X - start.X) : (TurningPointCoordinate + ptNow.Y - start.Y);
			Draw(g, point, point2, num, isDrawMoving: true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IResizeAction HotPointTest(Point pt)
		{
			Rectangle rectangle = GripGeometry.GetHandleBounds(start);
			if (rectangle.Contains(pt))
			{
				// Indices 0, 1 and 2 are what DrawOnResizing and Resize switch on; start is tested
				// first, so overlapping handles resolve to start, then end.
				return new SinglePointResizeAction(this, 0);
			}
			Rectangle rectangle2 = GripGeometry.GetHandleBounds(end);
			if (rectangle2.Contains(pt))
			{
				return new SinglePointResizeAction(this, 1);
			}
			Rectangle rectangle3 = ((elbowType == ElbowType.Vertical) ? GripGeometry.GetHandleBounds(new Point(TurningPointCoordinate, (start.Y + end.Y) / 2)) : GripGeometry.GetHandleBounds(new Point((start.X + end.X) / 2, TurningPointCoordinate)));
			IResizeAction resizeAction = ((!rectangle3.Contains(pt)) ? null : new SinglePointResizeAction(this, 2));
			return resizeAction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void DrawOnResizing(IResizeAction action, ISysRender g, Point ptNow)
		{
			// Only the pointer position is checked against the canvas, not the resulting segments.
			if (CheckBoundary && canvasBoundary.HasValue && !canvasBoundary.Value.Contains(ptNow))
			{
				return;
			}
			// The cast expects the SinglePointResizeAction made by HotPointTest; any other action
			// type throws InvalidCastException.
			SinglePointResizeAction singlePointResizeAction = (SinglePointResizeAction)action;
			if (singlePointResizeAction.SinglePointIndex == 0)
			{
				// Dragging an end re-centers the turn between the pointer and the other end,
				// discarding any custom turn position.
				int num = (elbowType == ElbowType.Vertical) ? ((ptNow.X + end.X) / 2) : ((ptNow.Y + end.Y) / 2);
				Draw(g, ptNow, end, num, isDrawMoving: true);
				return;
			}
			if (singlePointResizeAction.SinglePointIndex == 1)
			{
				int num2 = (elbowType == ElbowType.Vertical) ? ((ptNow.X + start.X) / 2) : ((ptNow.Y + start.Y) / 2);
				Draw(g, start, ptNow, num2, isDrawMoving: true);
				return;
			}
			// Any index other than 0 or 1 is treated as the middle handle, whose turn follows the
			// pointer on its axis.
			int num3 = (elbowType == ElbowType.Vertical) ? ptNow.X : ptNow.Y;
			Draw(g, start, end, num3, isDrawMoving: true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Resize(IResizeAction action, Point ptNow)
		{
			if (CheckBoundary && canvasBoundary.HasValue && !canvasBoundary.Value.Contains(ptNow))
			{
				return;
			}
			SinglePointResizeAction singlePointResizeAction = (SinglePointResizeAction)action;
			if (singlePointResizeAction.SinglePointIndex == 0)
			{
				// Uses the same formulas as DrawOnResizing, so the committed shape matches the
				// last preview.
				turnPointCoord = ((elbowType == ElbowType.Vertical) ? new int?((ptNow.X + end.X) / 2) : new int?((ptNow.Y + end.Y) / 2));
				start = ptNow;
			}
			else if (singlePointResizeAction.SinglePointIndex == 1)
			{
				turnPointCoord = ((elbowType == ElbowType.Vertical) ? new int?((ptNow.X + start.X) / 2) : new int?((ptNow.Y + start.Y) / 2));
				end = ptNow;
			}
			else
			{
				turnPointCoord = ((elbowType == ElbowType.Vertical) ? new int?(ptNow.X) : new int?(ptNow.Y));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Move(int deltX, int deltY)
		{
			Point point = start;
			Point point2 = end;
			point.Offset(deltX, deltY);
			point2.Offset(deltX, deltY);
			// With no canvas boundary the move always applies; with one, CheckBoundary decides
			// whether it is enforced.
			if (canvasBoundary.HasValue)
			{
				Rectangle rectangle = canvasBoundary.Value;
				// CheckBoundary gates both the start and the end test.
				bool isOutside = CheckBoundary && (!rectangle.Contains(point) || !rectangle.Contains(point2));
				if (isOutside)
				{
					return;
				}
			}
			// The fields change only after the boundary test on the copies has passed.
			start.Offset(deltX, deltY);
			end.Offset(deltX, deltY);
			int num = TurningPointCoordinate;
			// The turn moves with the shape along its own axis: by deltX for vertical elbows, by
			// deltY for horizontal ones.
			turnPointCoord = ((elbowType == ElbowType.Vertical) ? new int?(num + deltX) : new int?(num + deltY));
		}
	}
}
