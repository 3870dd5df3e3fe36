/*
 * A rectangular view holding a text string and a font, which reports content and colour changes
 * through events and never allows rotation. A click sets a flag so the next interaction opens
 * editing directly, while a move clears it so that dragging the text does not start an edit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SOLTADEX.Engine.Paint.Views
{
    [Serializable]
    public class TextView : BaseRectangleView
    {
        /// <summary>
        /// 用于表示点击事件后，是否直接进入编辑状态
        /// </summary>
        private bool allowEdit;

        private string content;
        [Browsable(false)]        
        public override string Content
        {
            get { return content; }
            set
            {
                // The event fires only on a real change, so assigning the same text again raises
                // no second notification.
                if (value != content)
                {
                    content = value;
                    if (this.contentChanged != null)
                    {
                        this.contentChanged(this.ID, value);
                    }
                }
            }
        }

        public override void SetContent(string newContent)
        {
            // Unlike the Content setter, this writes the field without raising contentChanged, so
            // the text can be updated silently.
            this.content = newContent;
        }


        private void TextContentChanged(String id, bool isEmpty)
        {
            this.allowEdit = !isEmpty;
        }

        public override void SetTextFont(TextFont newFont)
        {
            this.textFont = newFont;
        }

        private TextFont textFont;

        [Browsable(false)]
        public TextFont TextFont
        {
            get { return textFont; }
            set { textFont = value; }
        }

        [Category("属性"), DisplayName("文本颜色")]
        public Color TextColor
        {
            get { return this.textFont.Color; }
            set
            {
                // The colour is written into the stored font and then the whole font is published,
                // so listeners receive the colour together with the other font settings.
                if (value != this.textFont.Color)
                {
                    this.textFont.Color = value;

                    if (this.textFontChanged != null)
                    {
                        this.textFontChanged(this.ID, this.textFont);
                    }
                }
            }
        }


        public override Boolean AllowRotate
        {
            get
            {
                return false;
            }
        }
        

        public override void OnClick(IPanel panel, CoordinateTransformatter transformatter)
        {            
            base.OnClick(panel, transformatter);
            this.allowEdit = true;
        }

        public override void Move(int deltX, int deltY)
        {            
            base.Move(deltX, deltY);

            //移动后，点击的时候就不要直接进入编辑状态了
            this.allowEdit = false;
        }

    }
}
