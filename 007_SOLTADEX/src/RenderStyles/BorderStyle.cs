using System.Numerics;
using CPF;
using CPF.Drawing;

namespace RenderStyles
{
    /// <summary>
    /// Holds a border's width, brush and dash state; the width setter writes into the held Stroke,
    /// so a stroke must be set before SetWidth or SetDashed is called.
    /// </summary>
    class BorderStyle
    {
        float width;
        Brush brush;
        bool isEnabled;
        Stroke stroke;

        /// <summary>
        /// A solid, or with dashed a dashed, stroke of the width drawn with the brush.
        /// </summary>
        internal BorderStyle(float width, Brush brush, bool dashed)
        {
            this.stroke = new Stroke(width);
            this.width = width;
            this.brush = brush;
            this.SetDashed(dashed);
        }

        internal float GetWidth() => width;
        internal void SetWidth(float a)
        {
            // Width is copied into the stroke here so the drawn line matches GetWidth.
            stroke.Width = a;
            width = a;
        }
        internal Brush GetBrush() => brush;
        internal void SetBrush(Brush a)
        {
            brush = a;
        }
        internal bool GetIsEnabled() => isEnabled;
        internal void SetDashed(bool a)
        {
            // Only enabling changes the dash style; disabling leaves the stroke dashed.
            if (a)
            {
                stroke.DashStyle = DashStyles.Dash;
            }
            isEnabled = a;
        }
        internal Stroke GetStroke() => stroke;
        internal void SetStroke(Stroke a)
        {
            stroke = a;
        }
    }
}
