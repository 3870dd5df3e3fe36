/*
 * Lets the user drag a text area and type into a modal edit box placed over it. On release, a
 * dragged rectangle that is too small is widened to boundsSize. The rectangle is then mapped
 * through the transformatter to position and size the editor. If non-blank text is entered, it is
 * stored as a TextView using textFont and the fill colour. SetBoundsSize and SetTextFont supply
 * the state OnMouseUp reads.
 */
namespace TextBoxOutline
{
    /// <summary>
    /// 文本框
    /// </summary>
    internal class TextBoxShape : Tools.ShapeTool
    {
        private SOLTADEX.Paint.CoordinateTransformatter coordinateTransformatter;

        private SOLTADEX.Paint.TextFont textFont;

        /// <summary>
        /// Minimum size of the text area; OnMouseUp compares the dragged rectangle against it.
        /// </summary>
        private System.Drawing.Size boundsSize;

        /// <summary>
        /// transformatter places the edit box on the screen over the text being drawn.
        /// </summary>
        public TextBoxShape(SOLTADEX.Paint.IPage page, SOLTADEX.Paint.IPaintPanel paintPanel, SOLTADEX.Paint.CoordinateTransformatter transformatter)
            : base(page, paintPanel)
        {
            this.coordinateTransformatter = transformatter;
        }

        public System.Drawing.Size GetBoundsSize()
        {
            return this.boundsSize;
        }

        public void SetBoundsSize(System.Drawing.Size a)
        {
            this.boundsSize = a;
        }

        public SOLTADEX.Paint.TextFont GetTextFont()
        {
            return this.textFont;
        }

        public void SetTextFont(SOLTADEX.Paint.TextFont a)
        {
            this.textFont = a;
        }

        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        /// <param name="a"></param>
        public override void OnMouseDown(System.Drawing.Point a)
        {
            base.OnMouseDown(a);            
        }

        /// <summary>
        /// 截获鼠标指针
        /// </summary>
        /// <param name="point"></param>
        public override void OnMouseUp(System.Drawing.Point point)
        {
            base.OnMouseUp(point);

            System.Drawing.Rectangle originalRectangle = ESBasic.Geometry.GeometryHelper.CreateRectangle(startPoint, point);

            //如果只画了一个小Rectangle, 将采用默认的大小
            if (originalRectangle.Width < this.boundsSize.Width && originalRectangle.Height < this.boundsSize.Height)
            {
                originalRectangle = new System.Drawing.Rectangle(originalRectangle.X, originalRectangle.Y, this.boundsSize.Width, this.boundsSize.Height);
            }
            else if (originalRectangle.Width < this.boundsSize.Width)
            {
                originalRectangle = new System.Drawing.Rectangle(originalRectangle.X, originalRectangle.Y, this.boundsSize.Width, originalRectangle.Height);
            }

            // The editor is placed from the transformed rectangle, while the TextView below keeps
            // the untransformed one.
            System.Drawing.Rectangle zeroedRectangle = coordinateTransformatter.AntiTranslate(originalRectangle);

            SOLTADEX.Paint.ITextEditForm editForm = paintPanel.CreateTextEditForm("", textFont);
            editForm.Location = paintPanel.PointToScreen(new System.Drawing.Point(zeroedRectangle.Left, zeroedRectangle.Top));
            editForm.Size = zeroedRectangle.Size;
            // Blank or whitespace-only input adds nothing, but the text that is kept is the
            // untrimmed InputString. The panel is refreshed either way.
            if (editForm.ShowDialog() && editForm.InputString.Trim() != "")
            {
                SOLTADEX.Paint.TextView view = new SOLTADEX.Paint.TextView(originalRectangle, editForm.InputString);
                view.FilledColor = FilledColor;
                view.TextFont = textFont;
                page.NewView(view);
            }
            paintPanel.Refresh();
        }
    }
}
