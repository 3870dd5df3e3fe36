/*
 * Ellipse view with no behaviour of its own; its geometry and hit-testing come from
 * BaseRectangleView.
 */
using System;
using System.Drawing;


namespace SOLTADEX.Engine.Paint.Views
{
    //椭圆,也包括了哦
    [Serializable]
    public class EllipseView : BaseRectangleView
    {
        public EllipseView()
        {
        }

        public EllipseView(Rectangle rect)
            :base(rect, false)
        {
        }
    }
}
