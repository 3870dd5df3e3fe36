/*
 * A rectangular drawing element that holds a text string and a font, draws them inside its
 * rectangle and lets the text be edited in place. The property setters raise contentChanged or
 * textFontChanged with the view's ID only when the value differs, while SetContent and SetTextFont
 * assign without raising them. Editing depends on _isInputing: a click arms it, a later click on
 * the selected view opens the edit form, and moving the view disarms it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using SOLTADEX.Passive;
using SOLTADEX.Paint;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class TextView : BaseRectangleView
    {
        private string _content;
        public override ViewType ViewType
        {
            get
            {
                return ViewType.Text;
            }
        }

        [Browsable(false)]
        public override string Content
        {
            get
            {
                return _content;
            }
            set
            {
                // Equal values raise no event, so assigning the same text twice notifies listeners
                // only once.
                if (value != _content)
                {
                    _content = value;
                    if (this.contentChanged != null)
                    {
                        this.contentChanged(this.ID, value);
                    }
                }
            }
        }

        /// <summary>
        /// Assigns without raising contentChanged, unlike the Content setter.
        /// </summary>
        public override void SetContent(string newContent)
        {
            _content = newContent;
        }

        /// <summary>
        /// Every OnClick ends by setting this to true and Move clears it, so the editor opens only
        /// on a click that follows an earlier click with no move in between.
        /// </summary>
        bool _isInputing = false;
        private void entry_Leave(string text, bool confirmed)
        {
            _isInputing = !confirmed;
        }

        private TextFont _textFont = new TextFont();

        public TextView()
        {
        }

        public TextView(Rectangle rect, string content)
            : base(rect, false)
        {
            _content = content;
        }
        public override void SetTextFont(TextFont newFont)
        {
            _textFont = newFont;
        }

        [DisplayName("字体"), Category("属性")]
        public override TextFont TextFont
        {
            get
            {
                return this._textFont;
            }
            set
            {
                if (!this._textFont.Equals(value))
                {
                    this._textFont = value;
                    if (this.textFontChanged != null)
                    {
                        this.textFontChanged(this.ID, this._textFont);
                    }
                }
            }
        }

        [DisplayName("文本颜色"), Category("属性")]
        public Color TextColor
        {
            get
            {
                return this._textFont.Color;
            }

            set
            {
                // Changes the color inside the existing TextFont object instead of replacing it,
                // then passes that same object to textFontChanged.
                if (value != this._textFont.Color)
                {
                    this._textFont.Color = value;
                    if (this.textFontChanged != null)
                    {
                        this.textFontChanged(this.ID, this._textFont);
                    }
                }
            }
        }

        public override bool AllowRotate
        {
            get 
            {
                return false;
            }
        }
        public override void OnClick(IPaintPanel panel, CoordinateTransformatter transformatter)
        {
            base.OnClick(panel, transformatter);
            // The base handler runs first, so Selected already reflects this click; the editor
            // also needs the flag armed by a previous click.
            if (this.Selected && _isInputing)
            {
                ITextEditForm entry = panel.CreateTextEditForm(this.Content, this._textFont);
                // The bounds go through AntiTranslate and then PointToScreen, so the edit form is
                // placed over the view on screen.
                Rectangle r = transformatter.AntiTranslate(this.Bounds);
                entry.Location = panel.PointToScreen(r.Location);
                entry.Size = r.Size;
                if (entry.ShowDialog())
                {
                    // The Content setter raises contentChanged only if the confirmed text differs
                    // from the current text.
                    this.Content = entry.InputString;
                }
                this.Selected = false;
            }
            _isInputing = true;
        }

        public override void Move(int deltX, int deltY)
        {
            base.Move(deltX, deltY);
            _isInputing = false;
        }

        public override void Draw(ISysRender g)
        {
            // Outline, fill and text are drawn in that order, and the selection boundary comes
            // last so it is drawn on top.
            g.DrawRectangle(this.LineColor, this.Rectangle, this.LineWidth, this.LineDash);
            g.FillRectangle(this.FilledColor, this.Rectangle);
            g.DrawString(this.TextColor, this._textFont.FontName, this._textFont.FontSize, this.Rectangle, _content);
            this.DrawBoundaryOnSelected(g);
        }
    }
}
