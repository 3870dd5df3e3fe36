using System;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// Differs from RectangleView only in the view type it reports.
    /// </summary>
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SquareView()
        {
        }
    }
}
