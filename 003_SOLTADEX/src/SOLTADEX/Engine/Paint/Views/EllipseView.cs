/*
 * Draws an ellipse inside the inherited, never-square rectangle and reuses the base class's hit
 * testing, moving, resizing and corner handles, drawn only when selected and not in spring mode.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SOLTADEX.Engine.Paint.Common;
namespace SOLTADEX.Engine.Paint.Views
{
    /// <summary>
    /// 椭圆形类
    /// </summary>
    [Serializable]
    public class EllipseView : BaseRectangleView
    {
        public EllipseView(Rectangle rect)
            : base(rect, false)
        {
 
        }
        public override void Draw(System.Drawing.Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawEllipse(this.PenOfView, this.Rectangle);

            if (this.IsSelected)
            {
                if (!IsSpringEvent)
                    this.DrawBoundaryOnSelected(g);
            }
        }
    }
}
