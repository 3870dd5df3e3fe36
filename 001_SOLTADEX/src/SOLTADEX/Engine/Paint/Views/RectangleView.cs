/*
 * A plain rectangular view that adds no behaviour, only constructors passing to the rectangle
 * base.
 */
using System;

using System.Drawing;
using ESBasic;
using ESBasic.Geometry;
using SOLTADEX.Engine.Paint.Views;


namespace SOLTADEX.Engine.Paint.Views
{
    [Serializable]
    public class RectangleView : BaseRectangleView
    {
        public RectangleView() : base()
        {
        }

        public RectangleView(Rectangle rect)
            : base(rect, false)
        {
        }
    }
}
