// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;
using System.Collections.Generic;
using System.Globalization;
using CPF.Drawing;

namespace CPF
{
    /// <summary>
    /// A length: a plain number, a percentage of the parent ("50%"), or auto (unset, or text that is
    /// not a number). Value is the number given, 0 for auto.
    /// </summary>
    public struct FloatField
    {
        private readonly float value;
        private readonly byte kind; // 0 auto, 1 plain, 2 percent

        private FloatField(float value, byte kind)
        {
            this.value = value;
            this.kind = kind;
        }

        public float Value => value;

        public bool IsAuto => kind == 0;

        public bool IsPercent => kind == 2;

        public static implicit operator FloatField(float value)
        {
            return new FloatField(value, 1);
        }

        public static implicit operator FloatField(string text)
        {
            if (text != null)
            {
                string t = text.Trim();
                bool percent = t.EndsWith("%");
                if (percent)
                {
                    t = t.Substring(0, t.Length - 1);
                }
                float number;
                if (float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return new FloatField(number, percent ? (byte)2 : (byte)1);
                }
            }
            return default(FloatField);
        }

        /// <summary>The length in pixels given the parent's length; auto takes the parent's whole length.</summary>
        internal float Resolve(float parentLength)
        {
            switch (kind)
            {
                case 1: return value;
                case 2: return parentLength * value / 100f;
                default: return parentLength;
            }
        }

        public override string ToString()
        {
            switch (kind)
            {
                case 1: return value.ToString(CultureInfo.InvariantCulture);
                case 2: return value.ToString(CultureInfo.InvariantCulture) + "%";
                default: return "Auto";
            }
        }
    }

    /// <summary>A width and height together; Fill is 100% by 100%.</summary>
    public struct SizeField
    {
        public SizeField(FloatField width, FloatField height)
        {
            Width = width;
            Height = height;
        }

        public FloatField Width { get; }

        public FloatField Height { get; }

        public static SizeField Fill => new SizeField("100%", "100%");
    }

    /// <summary>Four edge lengths (margins, padding). Text is one number for all edges or "left,top,right,bottom".</summary>
    public struct ThicknessField
    {
        public ThicknessField(FloatField left, FloatField top, FloatField right, FloatField bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public FloatField Left { get; }

        public FloatField Top { get; }

        public FloatField Right { get; }

        public FloatField Bottom { get; }

        public static implicit operator ThicknessField(float all)
        {
            return new ThicknessField(all, all, all, all);
        }

        public static implicit operator ThicknessField(Thickness t)
        {
            return new ThicknessField(t.Left, t.Top, t.Right, t.Bottom);
        }

        public static implicit operator ThicknessField(string text)
        {
            string[] parts = Parts.Split(text);
            if (parts.Length == 4)
            {
                return new ThicknessField(parts[0], parts[1], parts[2], parts[3]);
            }
            if (parts.Length == 2)
            {
                return new ThicknessField(parts[0], parts[1], parts[0], parts[1]);
            }
            FloatField all = parts.Length == 1 ? (FloatField)parts[0] : default(FloatField);
            return new ThicknessField(all, all, all, all);
        }
    }

    /// <summary>Four edge widths in pixels (border thickness).</summary>
    public struct Thickness
    {
        public Thickness(float all) : this(all, all, all, all)
        {
        }

        public Thickness(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; }

        public float Top { get; }

        public float Right { get; }

        public float Bottom { get; }

        public static implicit operator Thickness(float all)
        {
            return new Thickness(all);
        }

        public static implicit operator Thickness(string text)
        {
            float[] n = Parts.Numbers(text);
            if (n.Length == 4)
            {
                return new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (n.Length == 2)
            {
                return new Thickness(n[0], n[1], n[0], n[1]);
            }
            return new Thickness(n.Length == 1 ? n[0] : 0);
        }
    }

    /// <summary>Corner radii, clockwise from top left. Text is one number or four.</summary>
    public struct CornerRadius
    {
        public CornerRadius(float all) : this(all, all, all, all)
        {
        }

        public CornerRadius(float topLeft, float topRight, float bottomRight, float bottomLeft)
        {
            TopLeft = topLeft;
            TopRight = topRight;
            BottomRight = bottomRight;
            BottomLeft = bottomLeft;
        }

        public float TopLeft { get; }

        public float TopRight { get; }

        public float BottomRight { get; }

        public float BottomLeft { get; }

        public static implicit operator CornerRadius(string text)
        {
            float[] n = Parts.Numbers(text);
            if (n.Length == 4)
            {
                return new CornerRadius(n[0], n[1], n[2], n[3]);
            }
            return new CornerRadius(n.Length >= 1 ? n[0] : 0);
        }
    }

    /// <summary>Style class names, from text split at commas or spaces.</summary>
    public class Classes : List<string>
    {
        public static implicit operator Classes(string text)
        {
            Classes classes = new Classes();
            if (text != null)
            {
                classes.AddRange(text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return classes;
        }

        public override string ToString()
        {
            return string.Join(",", this);
        }
    }

    /// <summary>
    /// What fills an area. Only solid colours are understood: a Color, or text "#RRGGBB",
    /// "#RRGGBBAA", "r,g,b" / "r,g,b,a", or a colour name. Other text is kept as given and fills
    /// with transparent.
    /// </summary>
    public class ViewFill
    {
        private readonly string text;

        private ViewFill(Color color, string text)
        {
            Color = color;
            this.text = text;
        }

        public Color Color { get; }

        public static ViewFill Parse(string text)
        {
            Color color;
            if (Color.TryParse(text, out color))
            {
                return new ViewFill(color, null);
            }
            return new ViewFill(Color.Transparent, text);
        }

        public static implicit operator ViewFill(Color color)
        {
            return new ViewFill(color, null);
        }

        public static implicit operator ViewFill(string text)
        {
            return text == null ? null : Parse(text);
        }

        /// <summary>The colour as Color.ToString gives it, or the text given when it was not a colour.</summary>
        public override string ToString()
        {
            return text ?? Color.ToString();
        }
    }

    internal static class Parts
    {
        internal static string[] Split(string text)
        {
            if (text == null)
            {
                return new string[0];
            }
            return text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static float[] Numbers(string text)
        {
            string[] parts = Split(text);
            float[] numbers = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]);
            }
            return numbers;
        }
    }
}
