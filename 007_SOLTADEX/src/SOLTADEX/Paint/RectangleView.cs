/*
 * A plain rectangle shape that takes all of its geometry and drawing from BaseRectangleView,
 * adding only its ViewType and a constructor that passes false as the base's second argument.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class RectangleView : BaseRectangleView
    {
        public override ViewType ViewType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ViewType.Rectangle;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RectangleView()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RectangleView(Rectangle rect) : base(rect, false)
        {
        }
    }
}
