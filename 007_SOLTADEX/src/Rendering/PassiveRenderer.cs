/*
 * Implements the ISysRender drawing calls (lines, curves, ellipses, polygons, rectangles, images
 * and text) on a CPF DrawingContext, converting System.Drawing colors, points and rectangles to
 * CPF types along the way. SetDrawingContext has to run before any draw or fill call, because
 * every one of them goes through the stored context. Border styles, brushes and fonts sit in
 * static object managers keyed by their parameters, so every renderer instance reuses one object
 * per combination. Outline methods take stroke and brush from GetBorderStyle, and fill methods
 * take a brush from GetSolidBrush or from a width-1 solid style.
 */
using CPF.Drawing;
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Linux;
using SOLTADEX.Passive;
using RenderStyles;
using System;
using System.Runtime.CompilerServices;

namespace Rendering
{
    using Geometry = CPF.Drawing.Geometry;

    class PassiveRenderer : ISysRender
    {
        DrawingContext drawingContext;
        static ObjectManager<string, BorderStyle> styleManager = new ObjectManager<string, BorderStyle>();
        static ObjectManager<string, Font> fontManager = new ObjectManager<string, Font>();
        static ObjectManager<System.Drawing.Color, Brush> brushManager = new ObjectManager<System.Drawing.Color, Brush>();

        int lineWidth;
        int lineOffset;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDrawingContext(DrawingContext context)
        {
            drawingContext = context;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private BorderStyle GetBorderStyle(System.Drawing.Color color, float width, bool dashed)
        {
            // The key joins the color's text form, the width and the flag, so red, width 2 and not
            // dashed gives "Color [Red]:2:False", and each distinct combination builds its style
            // only once.
            string key = string.Format("{0}:{1}:{2}", color, width, dashed);
            if (!styleManager.Contains(key))
            {
                // The style takes its brush from GetSolidBrush, so it shares the cached brush for
                // that color; dashing is switched on afterwards, and only when requested.
                BorderStyle style = new BorderStyle(width, GetSolidBrush(color), false);
                if (dashed)
                {
                    style.SetDashed(dashed);
                }

                styleManager.Add(key, style);
            }
            return styleManager.Get(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Brush GetSolidBrush(System.Drawing.Color color)
        {
            // Brushes are keyed by the System.Drawing.Color value itself, whose equality also
            // compares the color's name and state, so a named color and the same ARGB built with
            // FromArgb can get separate brushes.
            if (!brushManager.Contains(color))
            {
                CPF.Drawing.Color cpfColor = CPF.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                brushManager.Add(color, new SolidColorBrush(cpfColor));
            }
            return brushManager.Get(color);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Font GetFont(string fontName, float fontSize)
        {
            // A font of name "Arial" at size 12 is keyed as "Arial[12]" and created with the
            // regular style.
            string key = string.Format("{0}[{1}]", fontName, fontSize);
            if (!fontManager.Contains(key))
            {
                fontManager.Add(key, new Font(fontName, fontSize, FontStyles.Regular));
            }
            return fontManager.Get(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawCurve(System.Drawing.Color color, System.Drawing.Point[] points, float width = 1, bool dashed = false)
        {
            BorderStyle style = GetBorderStyle(color, width, dashed);
            // Connects each point to the next one, so n points give n-1 segments; an empty or
            // single-point array draws nothing.
            for (int i = 0; i < points.Length; i++)
            {
                bool isLast = i + 1 == points.Length;
                if (!isLast)
                {
                    System.Drawing.Point next = points[i + 1];
                    drawingContext.DrawLine(style.GetStroke(), style.GetBrush(), CpfRenderHelper.Convert4System_Point(points[i]), CpfRenderHelper.Convert4System_Point(next));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawEllipse(System.Drawing.Color color, System.Drawing.Rectangle rect, float width = 1, bool dashed = false)
        {
            BorderStyle style = GetBorderStyle(color, width, dashed);
            // Rectangle sizes are ints, so both center and radii use integer division: X 10 and
            // Width 5 give center X 12 and horizontal radius 2.
            Point center = new Point((int)(rect.X + rect.Width / 2), (int)(rect.Y + rect.Height / 2));
            drawingContext.DrawEllipse(style.GetBrush(), style.GetStroke(), center, rect.Width / 2, rect.Height / 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawImage(object image, System.Drawing.Rectangle rect)
        {
            // The cast throws unless the object is a SoltadexImage wrapping a CPF Image.
            SoltadexImage soltadexImage = (SoltadexImage)image;
            Image target = (Image)soltadexImage.Target;
            // The source rectangle covers the whole image, so the full image is scaled into the
            // destination rectangle at full opacity.
            Rect source = new Rect(0, 0, target.Width, target.Height);
            drawingContext.DrawImage(target, CpfRenderHelper.Convert4Rectangle(rect), source, 1f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawLine(System.Drawing.Color color, float width, System.Drawing.Point startPoint, System.Drawing.Point endPoint, bool dashed = false, LineArrowStyle arrowStyle = LineArrowStyle.None)
        {
            Point start = new Point(startPoint.X, startPoint.Y);
            Point end = new Point(endPoint.X, endPoint.Y);
            // The style is fetched before width is changed, so the line keeps the caller's width;
            // the adjusted width below only sizes the arrowheads.
            BorderStyle style = GetBorderStyle(color, width, dashed);

            // Arrowhead size is bumped: a width below 5 becomes 6, a width from 5 up to 8 becomes
            // 8, and 8 or more stays as given.
            if (width < 5f)
            {
                width = 6f;
            }
            else if (width < 8f)
            {
                width = 8f;
            }

            // The angle points from end back toward start; the end tip sits 14 pixels past end
            // along the line, and the wings sit width units back and to either side.
            double angle = Math.Atan2(start.Y - end.Y, start.X - end.X);
            double sin = Math.Sin(angle);
            double cos = Math.Cos(angle);

            if (arrowStyle == LineArrowStyle.Direction || arrowStyle == LineArrowStyle.Bidirection)
            {
                // For start (0,0), end (100,0) and width 1: the angle is pi, cos -1 and sin 0, so
                // the wings land at (94,-6) and (94,6) and the tip at (114,0).
                Point endWing1 = new Point((int)(end.X + (width * cos - width * sin)), (int)(end.Y + (width * sin + width * cos)));
                Point endTip = new Point((int)(end.X - 14 * cos), (int)(end.Y - 14 * sin));
                Point endWing2 = new Point((int)(end.X + (width * cos + width * sin)), (int)(end.Y - (width * cos - width * sin)));

                PathGeometry endArrow = new PathGeometry();
                endArrow.BeginFigure(endWing1.X, endWing1.Y);
                endArrow.LineTo(endTip.X, endTip.Y);
                endArrow.LineTo(endWing2.X, endWing2.Y);
                endArrow.EndFigure(true);
                drawingContext.FillGeometry(style.GetBrush(), new Geometry(endArrow));
            }

            if (arrowStyle == LineArrowStyle.Bidirection)
            {
                // Mirrors the end arrow: with the same numbers the start tip is (-14,0) and the
                // wings are (6,6) and (6,-6).
                Point startWing1 = new Point((int)(start.X - (width * cos - width * sin)), (int)(start.Y - (width * sin + width * cos)));
                Point startTip = new Point((int)(start.X + 14 * cos), (int)(start.Y + 14 * sin));
                Point startWing2 = new Point((int)(start.X - (width * cos + width * sin)), (int)(start.Y + (width * cos - width * sin)));

                PathGeometry startArrow = new PathGeometry();
                startArrow.BeginFigure(startWing1.X, startWing1.Y);
                startArrow.LineTo(startTip.X, startTip.Y);
                startArrow.LineTo(startWing2.X, startWing2.Y);
                startArrow.EndFigure(true);
                drawingContext.FillGeometry(style.GetBrush(), new Geometry(startArrow));
            }

            // The line is drawn last, from the caller's original points, so it lies over any
            // arrowheads.
            drawingContext.DrawLine(style.GetStroke(), style.GetBrush(), CpfRenderHelper.Convert4System_Point(startPoint), CpfRenderHelper.Convert4System_Point(endPoint));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawPolygon(System.Drawing.Color color, System.Drawing.Point[] points, float width = 1, bool dashed = false)
        {
            BorderStyle style = GetBorderStyle(color, width, dashed);
            PathGeometry path = new PathGeometry();
            // Indexing points[0] requires a non-empty array; EndFigure(true) closes the outline
            // back to the first point.
            path.BeginFigure(points[0].X, points[0].Y);
            for (int i = 1; i < points.Length; i++)
            {
                path.LineTo(points[i].X, points[i].Y);
            }
            path.EndFigure(true);
            drawingContext.DrawPath(style.GetBrush(), style.GetStroke(), path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawRectangle(System.Drawing.Color color, System.Drawing.Rectangle rect, float width = 1, bool dashed = false)
        {
            BorderStyle style = GetBorderStyle(color, width, dashed);
            Rect target = CpfRenderHelper.Convert4Rectangle(rect);
            drawingContext.DrawRectangle(style.GetBrush(), style.GetStroke(), target);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawString(System.Drawing.Color color, string fontName, float fontSize, System.Drawing.Rectangle rect, string text)
        {
            Font font = GetFont(fontName, fontSize);
            Brush brush = GetSolidBrush(color);
            // Only the rectangle's top-left corner is used; this code does nothing with its width
            // or height, so it does not wrap or clip the text.
            float x = rect.X;
            float y = rect.Y;
            Point location = new Point(x, y);
            drawingContext.DrawString(location, brush, text, font);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillEllipse(System.Drawing.Color color, System.Drawing.Rectangle rect)
        {
            Brush brush = GetSolidBrush(color);
            // Integer division happens before the float conversion, so X 10 and Width 5 give
            // center X 12 and radius 2, as in DrawEllipse.
            float centerX = rect.X + rect.Width / 2;
            float centerY = rect.Y + rect.Height / 2;
            Point center = new Point(centerX, centerY);
            drawingContext.FillEllipse(brush, center, rect.Width / 2, rect.Height / 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillPolygon(System.Drawing.Color color, System.Drawing.Point[] points)
        {
            PathGeometry path = new PathGeometry();
            // Builds the same closed outline as DrawPolygon, needs at least one point, and is
            // filled with the cached solid brush and no stroke.
            path.BeginFigure(points[0].X, points[0].Y);
            for (int i = 1; i < points.Length; i++)
            {
                path.LineTo(points[i].X, points[i].Y);
            }
            path.EndFigure(true);
            Geometry geometry = new Geometry(path);
            drawingContext.FillGeometry(GetSolidBrush(color), geometry);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillRectangle(System.Drawing.Color color, System.Drawing.Rectangle rect)
        {
            // The brush comes from the width-1, non-dashed border style, so it shares a cache
            // entry with a DrawRectangle call of the same color at width 1.
            BorderStyle style = GetBorderStyle(color, 1, false);
            Rect target = CpfRenderHelper.Convert4Rectangle(rect);
            drawingContext.FillRectangle(style.GetBrush(), target);
        }
    }
}
