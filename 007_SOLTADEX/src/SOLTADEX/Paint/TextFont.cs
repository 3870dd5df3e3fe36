/*
 * Holds a font's name, pixel size and colour as a serializable value, with equality defined over
 * those three fields.
 */
using System;
using SOLTADEX;
using System.Drawing;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 字体
    /// </summary>
    [Serializable]
    public class TextFont
    {
        /// <summary>
        /// Leaves the name null, the size 0 and the colour Color.Empty until they are set.
        /// </summary>
        public TextFont()
        {
        }

        /// <summary>
        /// 以字体名称、像素大小和颜色构造
        /// </summary>
        public TextFont(string fontName, float fontSize, Color color)
        {
            this.fontName = fontName;
            this.fontSize = fontSize;
            this.color = color;
        }

        private float fontSize;
        /// <summary>
        /// 字体像素大小
        /// </summary>
        public float FontSize 
        {
            get { return this.fontSize; }
            set { this.fontSize = value; }
        }

        private string fontName;
        /// <summary>
        /// 字体名称
        /// </summary>
        public string FontName
        {
            get { return this.fontName; }
            set { this.fontName = value; }
        }

        private Color color;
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

        public override bool Equals(object obj)
        {
            TextFont font = obj as TextFont;
            if (font == null)
            {
                return false;
            }
            else
            {
                // Names are compared with string ==, which is ordinal and case-sensitive; sizes
                // with exact float equality; colours with Color ==, which also compares colour
                // names. So "Arial" and "arial" differ, and Color.Red differs from
                // Color.FromArgb(255, 0, 0).
                return (font.fontName == fontName) && (font.fontSize == fontSize) && (font.color == color);
            }
        }

    }
}
