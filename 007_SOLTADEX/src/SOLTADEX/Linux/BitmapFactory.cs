using System;
using System.IO;
using System.Threading.Tasks;
using CPF.Drawing;
using Dialogs;
using SOLTADEX.Passive;

namespace BitmapConversion
{
    /// <summary>
    /// Turns the pictures of the whiteboard between their stored bytes (any format System.Drawing
    /// reads; written as PNG) and the CPF bitmaps the panel draws.
    /// </summary>
    public static class BitmapFactory
    {
        /// <summary>
        /// Decodes image bytes into an SoltadexImage holding a CPF Bitmap; null for no bytes.
        /// </summary>
        public static SoltadexImage BytesToSoltadexImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(data))
            using (System.Drawing.Bitmap source = new System.Drawing.Bitmap(stream))
            {
                Bitmap bitmap = new Bitmap(source.Width, source.Height);
                using (BitmapLock bits = bitmap.Lock())
                {
                    for (int y = 0; y < source.Height; y++)
                    {
                        for (int x = 0; x < source.Width; x++)
                        {
                            System.Drawing.Color c = source.GetPixel(x, y);
                            bits.SetPixel(x, y, c.A, c.R, c.G, c.B);
                        }
                    }
                }
                return new SoltadexImage { Target = bitmap, Size = new System.Drawing.Size(source.Width, source.Height) };
            }
        }

        /// <summary>
        /// Builds a width x height bitmap from a decoded frame: 4 bytes a pixel, row by row, in
        /// the order B, G, R, A (32-bit ARGB as it lies in memory).
        /// </summary>
        public static Bitmap CreateBitmap(byte[] data, int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (BitmapLock bits = bitmap.Lock())
            {
                for (int i = 0; i < width * height; i++)
                {
                    bits.SetPixel(i % width, i / width, data[i * 4 + 3], data[i * 4 + 2], data[i * 4 + 1], data[i * 4]);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Draws a page (pageIndex null: the current one) through the panels' renderer onto a bitmap of pageSize.
        /// </summary>
        public static Bitmap CreatePageBitmap(System.Drawing.Size pageSize, ESBasic.CbGeneric<ISysRender, int?> drawPage, int? pageIndex)
        {
            Bitmap bitmap = new Bitmap(pageSize.Width, pageSize.Height);
            using (DrawingContext context = DrawingContext.FromBitmap(bitmap))
            {
                Rendering.PassiveRenderer renderer = new Rendering.PassiveRenderer();
                renderer.SetDrawingContext(context);
                drawPage(renderer, pageIndex);
            }
            return bitmap;
        }

        /// <summary>
        /// Encodes the image as PNG; null for no image.
        /// </summary>
        public static byte[] SoltadexImageToBytes(SoltadexImage image)
        {
            Bitmap bitmap = ToBitmap(image);
            return bitmap == null ? null : BitmapEncoder.ToBytes(bitmap);
        }

        /// <summary>
        /// Returns a copy turned clockwise by angle degrees (0, 90, 180 or 270); null for no image.
        /// </summary>
        public static SoltadexImage Rotate(SoltadexImage image, int angle)
        {
            Bitmap source = ToBitmap(image);
            if (source == null)
            {
                return null;
            }
            angle = ((angle % 360) + 360) % 360;
            bool turned = angle == 90 || angle == 270;
            int width = turned ? source.Height : source.Width;
            int height = turned ? source.Width : source.Height;
            Bitmap result = new Bitmap(width, height);
            using (BitmapLock from = source.Lock())
            using (BitmapLock to = result.Lock())
            {
                for (int y = 0; y < source.Height; y++)
                {
                    for (int x = 0; x < source.Width; x++)
                    {
                        byte a, r, g, b;
                        from.GetPixel(x, y, out a, out r, out g, out b);
                        if (angle == 90)
                        {
                            to.SetPixel(source.Height - 1 - y, x, a, r, g, b);
                        }
                        else if (angle == 180)
                        {
                            to.SetPixel(source.Width - 1 - x, source.Height - 1 - y, a, r, g, b);
                        }
                        else if (angle == 270)
                        {
                            to.SetPixel(y, source.Width - 1 - x, a, r, g, b);
                        }
                        else
                        {
                            to.SetPixel(x, y, a, r, g, b);
                        }
                    }
                }
            }
            return new SoltadexImage { Target = result, Size = new System.Drawing.Size(width, height) };
        }

        /// <summary>
        /// Asks for an image file over the parent window (a CPF Window); null when none is chosen.
        /// </summary>
        public static string SelectImageFile(object parentWindow, string title)
        {
            Task<string[]> picking = FileDialogs.PickFiles(parentWindow as CPF.Controls.Window, title, new string[] { "jpg", "jpeg", "png", "bmp", "gif" });
            string[] files = picking == null ? null : picking.Result;
            return (files == null || files.Length == 0) ? null : files[0];
        }

        /// <summary>
        /// Reads an image file into an SoltadexImage holding a CPF Bitmap.
        /// </summary>
        public static SoltadexImage LoadImage(string path)
        {
            Bitmap bitmap = new Bitmap(Image.FromFile(path));
            return new SoltadexImage { Target = bitmap, Size = new System.Drawing.Size(bitmap.Width, bitmap.Height) };
        }

        /// <summary>
        /// Draws the page (its background and shapes) into a bitmap the size of its boundary.
        /// </summary>
        public static Bitmap CreateFromPage(SOLTADEX.Paint.Page page)
        {
            System.Drawing.Rectangle bounds = page.GetBoundary();
            Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);
            using (DrawingContext context = DrawingContext.FromBitmap(bitmap))
            {
                context.Transform = new Matrix { OffsetX = -bounds.X, OffsetY = -bounds.Y };
                Rendering.PassiveRenderer renderer = new Rendering.PassiveRenderer();
                renderer.SetDrawingContext(context);
                page.Draw(renderer);
            }
            return bitmap;
        }

        /// <summary>
        /// Returns a copy scaled so that its longer side is maxLength, keeping the aspect ratio.
        /// </summary>
        public static Image ScaleToMaxLength(Image image, int maxLength)
        {
            float scale = (float)maxLength / Math.Max(image.Width, image.Height);
            int width = Math.Max(1, (int)(image.Width * scale));
            int height = Math.Max(1, (int)(image.Height * scale));
            Bitmap result = new Bitmap(width, height);
            using (DrawingContext context = DrawingContext.FromBitmap(result))
            {
                context.DrawImage(image, new Rect(0, 0, width, height), new Rect(0, 0, image.Width, image.Height));
            }
            return result;
        }

        /// <summary>
        /// The CPF pointer shape for the cursor; diagonal sizing uses the corner shapes.
        /// </summary>
        public static CPF.Cursor ToCursor(SoltadexCursor cursor)
        {
            switch (cursor)
            {
                case SoltadexCursor.Cross:
                    return CPF.Cursors.Cross;
                case SoltadexCursor.Hand:
                    return CPF.Cursors.Hand;
                case SoltadexCursor.No:
                    return CPF.Cursors.No;
                case SoltadexCursor.Copy:
                    return CPF.Cursors.DragCopy;
                case SoltadexCursor.SizeAll:
                    return CPF.Cursors.SizeAll;
                case SoltadexCursor.SizeNS:
                    return CPF.Cursors.SizeNorthSouth;
                case SoltadexCursor.SizeWE:
                    return CPF.Cursors.SizeWestEast;
                case SoltadexCursor.SizeNWSE:
                    return CPF.Cursors.TopLeftCorner;
                case SoltadexCursor.SizeNESW:
                    return CPF.Cursors.TopRightCorner;
                default:
                    return CPF.Cursors.Arrow;
            }
        }

        private static Bitmap ToBitmap(SoltadexImage image)
        {
            if (image == null)
            {
                return null;
            }
            Bitmap bitmap = image.Target as Bitmap;
            if (bitmap == null && image.Target is Image)
            {
                bitmap = new Bitmap((Image)image.Target);
            }
            return bitmap;
        }
    }
}
