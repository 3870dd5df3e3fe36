// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;
using System.Globalization;

namespace CPF.Drawing
{
    public struct Color
    {
        private Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public byte A { get; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color(r, g, b, a);
        }

        public static Color FromRgba(byte r, byte g, byte b, byte a)
        {
            return new Color(r, g, b, a);
        }

        public static Color White => new Color(255, 255, 255, 255);

        public static Color Red => new Color(255, 0, 0, 255);

        public static Color LightGray => new Color(211, 211, 211, 255);

        public static Color Transparent => new Color(0, 0, 0, 0);

        /// <summary>"#RRGGBB" when opaque, otherwise "#RRGGBBAA" (alpha last).</summary>
        public override string ToString()
        {
            return A == 255
                ? string.Format("#{0:X2}{1:X2}{2:X2}", R, G, B)
                : string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", R, G, B, A);
        }

        /// <summary>Reads "#RGB", "#RRGGBB", "#RRGGBBAA", "r,g,b", "r,g,b,a" or a known colour name.</summary>
        internal static bool TryParse(string text, out Color color)
        {
            color = Transparent;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            string t = text.Trim();
            if (t.StartsWith("#"))
            {
                string hex = t.Substring(1);
                if (hex.Length == 3)
                {
                    hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                }
                uint n;
                if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out n))
                {
                    return false;
                }
                if (hex.Length == 6)
                {
                    color = new Color((byte)(n >> 16), (byte)(n >> 8), (byte)n, 255);
                }
                else
                {
                    color = new Color((byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n);
                }
                return true;
            }
            string[] parts = t.Split(',');
            if (parts.Length == 3 || parts.Length == 4)
            {
                byte[] c = { 0, 0, 0, 255 };
                for (int i = 0; i < parts.Length; i++)
                {
                    if (!byte.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out c[i]))
                    {
                        return false;
                    }
                }
                color = new Color(c[0], c[1], c[2], c[3]);
                return true;
            }
            System.Drawing.Color named = System.Drawing.Color.FromName(t);
            if (named.IsKnownColor)
            {
                color = new Color(named.R, named.G, named.B, named.A);
                return true;
            }
            return false;
        }
    }

    public struct Point
    {
        public Point(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }

    public struct PixelPoint
    {
        public PixelPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    public struct Size
    {
        public Size(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }

        public float Height { get; set; }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public bool Contains(Point point)
        {
            return point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height;
        }
    }

    public struct Vector
    {
        public Vector(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Length => (float)Math.Sqrt(X * X + Y * Y);
    }

    public abstract class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public enum DashStyles
    {
        Solid,
        Dash,
    }

    /// <summary>How lines are drawn: width and dash.</summary>
    public class Stroke
    {
        public Stroke(float width)
        {
            Width = width;
        }

        public float Width { get; set; }

        public DashStyles DashStyle { get; set; }
    }

    [Flags]
    public enum FontStyles
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
    }

    public struct Font
    {
        public Font(string fontFamily, float fontSize, FontStyles fontStyle = FontStyles.Regular)
        {
            FontFamily = fontFamily;
            FontSize = fontSize;
            FontStyle = fontStyle;
        }

        public string FontFamily { get; }

        public float FontSize { get; }

        public FontStyles FontStyle { get; }
    }

    public enum TextAlignment
    {
        Left,
    }

    /// <summary>An image: a size and 32-bit pixels.</summary>
    public abstract class Image : IDisposable
    {
        public abstract int Width { get; }

        public abstract int Height { get; }

        /// <summary>Reads an image file (any format System.Drawing can decode).</summary>
        public static Image FromFile(string fileName)
        {
            using (var source = new System.Drawing.Bitmap(fileName))
            {
                var bitmap = new Bitmap(source.Width, source.Height);
                for (int y = 0; y < source.Height; y++)
                {
                    for (int x = 0; x < source.Width; x++)
                    {
                        System.Drawing.Color c = source.GetPixel(x, y);
                        bitmap.Pixels[y * source.Width + x] = Bitmap.Pack(c.A, c.R, c.G, c.B);
                    }
                }
                return bitmap;
            }
        }

        public abstract object Clone();

        public virtual void Dispose()
        {
        }
    }

    public class Bitmap : Image
    {
        private readonly int width;
        private readonly int height;

        public Bitmap(int width, int height)
        {
            this.width = width;
            this.height = height;
            Pixels = new uint[width * height];
        }

        /// <summary>A copy of the image's pixels.</summary>
        public Bitmap(Image image) : this(image.Width, image.Height)
        {
            Bitmap source = image as Bitmap;
            if (source != null && source.Pixels != null)
            {
                Array.Copy(source.Pixels, Pixels, Pixels.Length);
            }
        }

        public override int Width => width;

        public override int Height => height;

        /// <summary>ARGB, row by row; null once disposed.</summary>
        internal uint[] Pixels { get; private set; }

        internal static uint Pack(byte a, byte r, byte g, byte b)
        {
            return ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
        }

        /// <summary>Gives write access to the pixels until disposed.</summary>
        public BitmapLock Lock()
        {
            return new BitmapLock(this);
        }

        public override object Clone()
        {
            return new Bitmap(this);
        }

        public override void Dispose()
        {
            Pixels = null;
        }
    }

    public static class BitmapEncoder
    {
        /// <summary>The image as a PNG file.</summary>
        public static byte[] ToBytes(Image image)
        {
            Bitmap bitmap = image as Bitmap ?? new Bitmap(image);
            using (var target = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height))
            using (var stream = new System.IO.MemoryStream())
            {
                for (int i = 0; i < bitmap.Pixels.Length; i++)
                {
                    target.SetPixel(i % bitmap.Width, i / bitmap.Width, System.Drawing.Color.FromArgb((int)bitmap.Pixels[i]));
                }
                target.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }

    public class BitmapLock : IDisposable
    {
        private readonly Bitmap bitmap;

        internal BitmapLock(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public void SetPixel(int x, int y, byte a, byte r, byte g, byte b)
        {
            bitmap.Pixels[y * bitmap.Width + x] = Bitmap.Pack(a, r, g, b);
        }

        public void GetPixel(int x, int y, out byte a, out byte r, out byte g, out byte b)
        {
            uint p = bitmap.Pixels[y * bitmap.Width + x];
            a = (byte)(p >> 24);
            r = (byte)(p >> 16);
            g = (byte)(p >> 8);
            b = (byte)p;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A 2D affine matrix; a new one is the identity.</summary>
    public class Matrix
    {
        public float M11 { get; set; } = 1;

        public float M12 { get; set; }

        public float M21 { get; set; }

        public float M22 { get; set; } = 1;

        public float OffsetX { get; set; }

        public float OffsetY { get; set; }

        /// <summary>Appends a scale about the origin.</summary>
        public void Scale(float scaleX, float scaleY)
        {
            M11 *= scaleX;
            M21 *= scaleX;
            OffsetX *= scaleX;
            M12 *= scaleY;
            M22 *= scaleY;
            OffsetY *= scaleY;
        }

        /// <summary>Appends a scale about the point (centerX, centerY).</summary>
        public void ScaleAt(float scaleX, float scaleY, float centerX, float centerY)
        {
            OffsetX -= centerX;
            OffsetY -= centerY;
            Scale(scaleX, scaleY);
            OffsetX += centerX;
            OffsetY += centerY;
        }
    }

    public abstract class Transform
    {
    }

    public class MatrixTransform : Transform
    {
        public MatrixTransform(Matrix matrix)
        {
            Matrix = matrix;
        }

        public Matrix Matrix { get; }
    }

    /// <summary>A path; figures are not kept, as drawing does nothing here.</summary>
    public class PathGeometry
    {
        public void BeginFigure(float x, float y)
        {
        }

        public void LineTo(float x, float y)
        {
        }

        public void EndFigure(bool closed)
        {
        }
    }

    public class Geometry
    {
        public Geometry(PathGeometry path)
        {
            Path = path;
        }

        public PathGeometry Path { get; }
    }

    /// <summary>Where a control draws. Only the transform is kept; every drawing call does nothing.</summary>
    public class DrawingContext : IDisposable
    {
        /// <summary>A context drawing on the bitmap (which, drawing doing nothing, stays as it is).</summary>
        public static DrawingContext FromBitmap(Bitmap bitmap)
        {
            return new DrawingContext();
        }

        public Matrix Transform { get; set; } = new Matrix();

        public void Dispose()
        {
        }

        public void DrawImage(Image image, Rect destination, Rect source, float opacity = 1f)
        {
        }

        public void DrawString(Point location, Brush brush, string text, Font font, TextAlignment alignment = TextAlignment.Left)
        {
        }

        public void DrawLine(Stroke stroke, Brush brush, Point start, Point end)
        {
        }

        public void DrawEllipse(Brush brush, Stroke stroke, Point center, float radiusX, float radiusY)
        {
        }

        public void FillEllipse(Brush brush, Point center, float radiusX, float radiusY)
        {
        }

        public void DrawRectangle(Brush brush, Stroke stroke, Rect rect)
        {
        }

        public void FillRectangle(Brush brush, Rect rect)
        {
        }

        public void DrawPath(Brush brush, Stroke stroke, PathGeometry path)
        {
        }

        public void FillGeometry(Brush brush, Geometry geometry)
        {
        }
    }

    /// <summary>Text measuring, by an estimate: each character is 0.6 of the font size wide, a line 1.2 of it high.</summary>
    public class DrawingFactory
    {
        public static DrawingFactory Default { get; } = new DrawingFactory();

        public Size MeasureString(string text, Font font)
        {
            return MeasureString(text, font, 0);
        }

        /// <summary>With maxWidth above 0 the text wraps at that width.</summary>
        public Size MeasureString(string text, Font font, float maxWidth)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new Size(0, 0);
            }
            float lineHeight = font.FontSize * 1.2f;
            float width = text.Length * font.FontSize * 0.6f;
            if (maxWidth > 0 && width > maxWidth)
            {
                int lines = (int)Math.Ceiling(width / maxWidth);
                return new Size(maxWidth, lines * lineHeight);
            }
            return new Size(width, lineHeight);
        }
    }
}
