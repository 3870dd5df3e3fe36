/*
 * Hosts a hand-drawn page inside a double-buffered WinForms control. InitializeComponent builds a
 * StrokeStore that holds the pen settings and a Page bound back to this control, and starts it in
 * Select mode with SpringEvent off. On each Paint the control fills its area white and lets the
 * page draw every view. GetHandWriting repeats that rendering onto a bitmap, and Clear empties the
 * page and schedules a repaint.
 */
using System.Windows.Forms;
using System.Drawing;
using SOLTADEX.Engine.Paint.Common;
using SOLTADEX.Engine.Paint.Views;

namespace SOLTADEX.Engine.Paint.Application
{
    /// <summary>
    /// 板块类
    /// </summary>
    public class HandWritingBoard : UserControl
    {
        #region variables
        /// <summary>
        /// Receives the pen colour and width from the write-only properties below;
        /// InitializeComponent starts it at Tomato, width 2.
        /// </summary>
        private StrokeStore viewFactory;
        private CoordinateTransformatter m_coordinateTransformatter;
        private Page page;
        private System.ComponentModel.IContainer components;
        private DrawingState drawingState;
        #endregion
        #region Properties
        /// <summary>
        /// Write-only: the value goes straight into the stroke store, so reading the current colour
        /// or width back has to go through the store.
        /// </summary>
        public Color PenColor
        {
            set { this.viewFactory.PenColor = value; }
        }
        public float PenWidth
        {
            set { this.viewFactory.PenWidth = value; }
        }
        #endregion
        #region constructors
        /// <summary>
        /// 构造函数
        /// </summary>
        public HandWritingBoard()
        {
            InitializeComponent();
            this.Dock = DockStyle.None;
        }
        #endregion
        #region UserControl Events

        /// <summary>
        /// 描绘面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandWritingBoard_Paint(object sender, PaintEventArgs e)
        {
            // In the designer only the control's name is drawn, in blue at (1,1), and the page is
            // never asked to draw.
            if (this.DesignMode)
            {
                e.Graphics.DrawString(this.Name, Font, new SolidBrush(Color.Blue), new PointF(1, 1));
                return;
            }
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //画出白色背景
            e.Graphics.FillRectangle(new SolidBrush(Color.White), new Rectangle(0, 0, this.Width, this.Height));
            //绘图
            page.DrawPage(e.Graphics);
        }
        #endregion
        #region Methods
        /// <summary>
        /// 获得手写内容的图像
        /// </summary>
        /// <returns></returns>
        public Bitmap GetHandWriting()
        {
            // Runs only when the page holds at least two views, and then only the last one is
            // passed to the store to be deselected before rendering.
            if (page.Views.Count > 1)
            {
                this.viewFactory.UnIsSelectedOnView(page.Views[page.Views.Count - 1]);
            }
           
            // The image matches the control's current Width and Height, so a board with zero width
            // or height gives an invalid bitmap size; the caller owns the returned bitmap.
            Bitmap bmp = new Bitmap(this.Width, this.Height);
            Graphics g = Graphics.FromImage(bmp);
            g.FillRectangle(new SolidBrush(Color.White), new Rectangle(0, 0, this.Width, this.Height));
            page.DrawPage(g);
            return bmp;
        }
        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            this.page.Clear();
            // Invalidate queues a Paint, so the emptied page is redrawn as a white area.
            Invalidate();
        }
        #endregion
        #region Destructors
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region COMPONENT DESIGNER

        /// <summary>
        /// initialization
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.viewFactory = new StrokeStore();
            this.m_coordinateTransformatter = new SOLTADEX.Engine.Paint.Views.CoordinateTransformatter();
            this.page = new SOLTADEX.Engine.Paint.Views.Page(this.components);
            this.SuspendLayout();
            //viewFactory
            this.viewFactory.PenColor = Color.Tomato;
            this.viewFactory.PenWidth = 2F;
            //PaperView
            this.BackColor = System.Drawing.Color.White;
            this.Cursor = System.Windows.Forms.Cursors.UpArrow;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(20);
            this.Name = "myBoard";
            this.page.HandWritingForm = this;
            this.page.SpringEvent = false;
            this.page.ViewType = SOLTADEX.Engine.Paint.Views.ViewType.Select;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.HandWritingBoard_Paint);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
