/*
 * Freehand curve tool: it collects the pointer positions of one drag into a point list and
 * previews them as a curve. On release, three or more points become a CurveView that takes the
 * tool's line colour, width and dash and is added to the page. The base class keeps the press
 * state; the point list is kept here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SOLTADEX.Paint;
using Tools;

namespace Curves
{
    internal class CurveTool : ShapeTool
    {
        /// <summary>
        /// Points of the current stroke; emptied on each press and after a curve is committed.
        /// </summary>
        private List<Point> ptList = new List<Point>();

        public CurveTool(IPage page, IPaintPanel pp)
            : base(page, pp)
        {

        }

        public override void OnMouseDown(Point p)
        {
            base.OnMouseDown(p);
            ptList.Clear();
            ptList.Add(p);
        }

        public override void OnMouseMove(Point p)
        {
            // Skips a point equal to the last one, so holding the pointer still adds nothing; the
            // point is stored before the base method refreshes the panel.
            if ((ptList.Count == 0) || (!ptList[ptList.Count - 1].Equals(p)))
            {
                ptList.Add(p);
            }
            base.OnMouseMove(p);
        }

        public override void OnMouseUp(Point p)
        {
            base.OnMouseUp(p);
            if ((ptList.Count == 0) || (!ptList[ptList.Count - 1].Equals(p)))
            {
                ptList.Add(p);
            }

            // Example: press at (0,0), move to (5,5), release at (5,5) gives two points, so no
            // view is made and the list stays until the next press clears it.
            bool isOk = (ptList.Count >= 3);
            if (isOk)
            {
                CurveView videoViewer = new CurveView(ptList.ToArray());
                videoViewer.LineColor = this.LineColor;

                videoViewer.LineWidth = this.LineWidth;

                videoViewer.LineDash = this.LineDash;
                page.NewView(videoViewer);
                paintPanel.Refresh();
                ptList.Clear();
            }
        }

        public override void Draw(SOLTADEX.Passive.ISysRender curGraphic)
        {
            // Acts as an if: the preview is drawn only once the stroke has three points.
            while (ptList.Count >= 3)
            {
                curGraphic.DrawCurve(LineColor, ptList.ToArray(), LineWidth, LineDash);

                break;
            }
        }

    }
}
