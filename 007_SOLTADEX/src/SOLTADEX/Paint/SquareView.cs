/*
 * A square shape built on BaseRectangleView that reports ViewType.Square and passes true to the
 * base constructor, where RectangleView and PictureView pass false.
 */
using System;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class SquareView : BaseRectangleView
    {
        public override ViewType ViewType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ViewType.Square;
            }
        }

        /// <summary>
        /// The parameterless constructor leaves size and position to the base class defaults.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SquareView()
        {
        }

        /// <summary>
        /// The square with its top-left corner at location and sides of sideLength.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SquareView(System.Drawing.Point location, int sideLength)
            : base(new System.Drawing.Rectangle(location, new System.Drawing.Size(sideLength, sideLength)), true)
        {
        }
    }
}
