/*
 * Holds the font name, size and colour for a run of text, defaulting to Arial, 12 and black.
 * Equals treats two instances as equal only when all three fields match, and it returns false for
 * null or non-TextFont arguments.
 */
using System;
using System.Drawing;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 一串文字的字体
    /// </summary>
    [Serializable]
    public class TextFont
    {
        /// <summary>
        /// 字号
        /// </summary>
        private float fontSize = 12;

        /// <summary>
        /// 字号
        /// </summary>
        public float FontSize
        {
            set
            {
                this.fontSize = value;
            }
            get
            {
                return this.fontSize;
            }
        }

        /// <summary>
        /// 字体名
        /// </summary>
        private string fontName = "Arial";

        /// <summary>
        /// 字体名
        /// </summary>
        public string FontName
        {
            set
            {
                this.fontName = value;
            }
            get
            {
                return this.fontName;
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        private Color color = Color.Black;

        /// <summary>
        /// 颜色
        /// </summary>
        public Color Color
        {
            get
            {
                return this.color;
            }
            set
            {
                this.color = value;
            }
        }

        public TextFont()
        {

        }

        /// <summary>
        /// Stores the arguments as given, without checking the name or the size.
        /// </summary>
        public TextFont(string name, float size, Color c)
        {
            this.fontName = name;
            this.fontSize = size;
            this.color = c;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The as cast also accepts instances of subclasses, so they are compared by the same
            // three fields.
            TextFont t = obj as TextFont;
            if (t == null)
            {
                return false;
            }
            // Color equality compares the colour's name and known-colour state as well as its ARGB
            // value. So Color.Black and Color.FromArgb(255, 0, 0, 0) are not equal. Sizes must
            // match exactly as floats.
            bool same = t.fontName == this.fontName && t.color == this.color && t.fontSize == this.fontSize;
            if (same)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
