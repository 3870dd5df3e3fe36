/*
 * Rectangular text shape whose text, color and font live in one TextFont object. Changing the
 * content or the font calls ResetSizeByContent, which can widen the bounds to the measured text. A
 * content change also raises ContentChanged with the old and new text. OnClick maps the cursor
 * into view space and may split the first line with a newline.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SOLTADEX.Passive;
using SOLTADEX.Pen;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class TextView : BaseRectangleView
    {
        #region privates

        private bool userSetBackColor = false;
        private string content;
        private TextFont textFont;

        #endregion

        #region publics


        public override ViewType ViewType
        {
            get { return ViewType.TextView; }
        }


        #region Content

        [Browsable(false)]
        public override string Content
        {
            get
            {
                // Reads the live TextFont text rather than a separate field, so swapping the font
                // object changes what this returns.
                return m_TextFont.Text;
            }
            set
            {
                // Null is ignored rather than clearing the text, while an empty string still goes
                // through SetContent.
                if (value == null)
                {
                    return;
                }
                SetContent(value);
            }
        }

        public override void SetContent(string newContent)
        {
            string oldContent = m_TextFont.Text;//和约定中的该项不一定一样，
            // Equal text returns early, with no resize and no ContentChanged.
            if (oldContent != newContent)
            {
                ChangeContentContract contract = new ChangeContentContract(-1, "", newContent);
                m_TextFont.Text = newContent;
                ResetSizeByContent();
                // RaiseAction receives the contract and a lambda that calls a ContentChanged
                // handler with this view, the old text and the contract's Content.
                RaiseAction<ChangeContentContract>(ref ContentChanged, (source, m) => source(this, new ContentChangedEventArgs(oldContent, m.Content)), contract);
            }
        }
        #endregion

        #endregion

        #region constructors

        public TextView()
        {
        }
        public TextView(Rectangle rect, string _content)
        {
            this.m_TextFont.Text = _content;
            // Non-empty text replaces the rect's width and height with the measured size and keeps
            // its location. Empty text keeps the rect as given.
            if (m_TextFont.Text != "")
            {
                Size size = TextRenderer.MeasureText(m_TextFont.Text, m_TextFont.Font);
                rect.Width = size.Width;
                rect.Height = size.Height;
            }

            this.Bounds = rect;
        }
        private void ResetSizeByContent()
        {
            if (m_TextFont.Text != "")
            {
                Size size = TextRenderer.MeasureText(m_TextFont.Text, m_TextFont.Font);
                // Bounds only grow. When the measured width exceeds the current width, the whole
                // size is replaced, height included. For example, width 50 with text measuring
                // 80x20 becomes 80x20 at the same location, while text measuring 30 wide leaves
                // the bounds untouched.
                if (size.Width > m_Bounds.Width)
                {
                    SetBoundsWithOldRotation(new Rectangle(m_Bounds.Location, size));
                }
            }
        }
        #endregion

        #region textfont

        public override void SetTextFont(TextFont newFont)
        {
            m_TextFont = newFont;//设置到同一个对象
            ResetSizeByContent();
        }
        [DisplayName("字体"), Category("属性")]
        public override TextFont TextFont
        {
            get { return base.TextFont; }
            set
            {
                // Null is rejected here, unlike in the Content setter, because the text, color and
                // drawing are all read through the font object.
                if (value == null)
                {
                    throw new Exception("TextView的Font属性不能为null");
                }
                base.TextFont = value;
                ResetSizeByContent();
            }
        }


        [Category("属性"), DisplayName("文本颜色")]
        public Color TextColor
        {
            get { return m_TextFont.Color; }
            set
            {
                m_TextFont.Color = value;
            }
        }
        #endregion

        public override bool AllowRotate
        {
            get { return true; }
        }

        public override void OnClick(IPaintPanel panel, CoordinateTransformatter transformatter)
        {
            // Only one segment is examined: newlines are skipped up to the first other character,
            // and the loop then ends by return or break.
            int vRetBeginPos = 0, vRetNextPos = 0;

            //遍历是否能得到真实的目标字符
            for (int i = 0; i < Content.Length; i++)
            {
                // The segment length runs to the next newline or to the text end. At i=0, "ab\ncd"
                // gives 2, and for "abc" IndexOf returns -1, so the length is 3.
                char tempChar = Content[i];
                if (tempChar.ToString() == "\n")
                    continue;

                //找到下一个回车 获取这段文字
                if (Content.Substring(i).IndexOf('\n') > 0)
                    vRetNextPos = Content.Substring(i).IndexOf('\n');
                else
                    vRetNextPos = Content.Length - i;


                //获取点位
                Point point = Cursor.Position;
                // The click comes from the current cursor position rather than a parameter,
                // converted to panel client coordinates and then to view space.
                point = panel.PointToClient(point);

                //获取当前X,Y
                int vCurrentX = transformatter.ViewToView2D_X(point.X);
                int vCurrentY = transformatter.ViewToView2D_Y(point.Y);
                Point pot = new Point(vCurrentX, vCurrentY);

                Point potTemp = this.Bounds.Location;

                //对比当前X Y 是否在范围内
                if (vCurrentY < potTemp.Y || vCurrentY > potTemp.Y + this.Bounds.Height || vCurrentX < potTemp.X)
                    return;

                int vTempLength = TextRenderer.MeasureText(Content.Substring(i, vRetNextPos), new System.Drawing.Font(this.TextFont.FontFamily, this.TextFont.Font.Size)).Width;

                // A click right of the segment's measured end inserts a newline there, so "ab\ncd"
                // becomes "ab\n\ncd". Assigning Content goes through SetContent, so the resize and
                // the event follow.
                if (pot.X > potTemp.X + vTempLength)
                {
                    vRetBeginPos = i + vRetNextPos;

                    Content = Content.Insert(vRetBeginPos, "\n");
                }
                break;
            }
        }

        public override void Move(int deltX, int deltY)
        {
            m_Bounds.Offset(deltX, deltY);
            m_ClickRect.Offset(deltX, deltY);
            m_Pivot.Offset(deltX, deltY);
            m_RotationRotatorBounds.Offset(deltX, deltY);
            // Hot rects are recomputed only after every rectangle has been offset, and the
            // hot-rect array is then refreshed from them.
            CalculateHotRects();
            RefreshHotRectArrayFromHotRects();
        }
        public override void Draw(ISysRender g)
        {
            g.DrawRectangle(this.TextFont.BackColor, m_Bounds);

            g.DrawText(m_TextFont.Text, m_TextFont.Font, m_TextFont.Color, m_TextFont.TextWidth, m_Bounds, m_TextFont.Alignment);
            DrawThroughView(g);
        }

    }
}
