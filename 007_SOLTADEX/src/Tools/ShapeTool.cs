/*
 * Shared base for drawing tools: it tracks one press-move-release gesture in the start and end
 * points and two flags. It holds the line and fill style that subclasses copy into the views they
 * create, and keeps the page and panel those views go to. Subclasses call the base mouse methods
 * first, so the points and flags are updated before their own work. The default Draw previews a
 * rectangle during a drag.
 */
using SOLTADEX.Passive;
using SOLTADEX.Paint;
using System.Drawing;

namespace Tools
{
    internal abstract class ShapeTool : PaintElement
    {

        protected Point startPoint;       //起点
        protected IPaintPanel paintPanel;
        protected IPage page;
        protected Point endPoint;//坐标
        /// <summary>
        /// isPressed spans press to release; isDragging turns on at any move and off at press and
        /// release.
        /// </summary>
        protected bool isPressed = false;
        protected bool isDragging = false;

        protected ShapeTool(IPage page, IPaintPanel pp)
        {
            this.page = page;
            this.paintPanel = pp;
        }


        #region  属性

        private Color lineColor = Color.Red;
        public Color LineColor
        {
            get
            {
                return lineColor;
            }
            set
            {
                this.lineColor = value;
            }
        }

        private Color filledColor = Color.Transparent;       //填充色
        public Color FilledColor
        {
            get
            {
                return filledColor;
            }
            set
            {
                this.filledColor = value;
            }
        }

        private float lineWidth = 2;                          //线宽
        public float LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                this.lineWidth = value;
            }
        }

        private bool lineDash = false;
        public bool LineDash
        {
            get
            {
                return lineDash;
            }
            set
            {
                this.lineDash = value;
            }
        }
        #endregion  属性

        /// <summary>
        /// Changes the page later views are added to; the panel stays the same.
        /// </summary>
        public void SetPage(IPage page)
        {
            this.page = page;
        }


        #region 重载的虚函数


        public virtual void OnMouseDown(Point p)
        {
            isDragging = false;
            startPoint = p;
            isPressed = true;
            endPoint = p;
        }


        public virtual void OnMouseMove(Point p)
        {
            isDragging = true;
            endPoint = p;
            paintPanel.Refresh();
        }

        public virtual void OnMouseUp(Point p)
        {
            isDragging = false;
            isPressed = false;
        }

        public virtual void Draw(ISysRender curGraphic)
        {
            // Acts as an if: the rectangle preview appears only after a move, not on a bare press.
            while (isDragging)
            {
                curGraphic.DrawRectangle(this.LineColor, ESBasic.Geometry.GeometryHelper.CreateRectangle(startPoint, endPoint), LineWidth, LineDash);

                break;
            }

        }

        #endregion  重载的虚函数

        /// <summary>
        /// Zeroes both points after a view is committed; the next press overwrites them anyway.
        /// </summary>
        protected void ResetPoints()
        {
            startPoint = new Point(0, 0);
            endPoint = new Point(0, 0);
        }



    }
}
