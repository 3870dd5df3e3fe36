/*
 * A square view whose code only forwards its parameterless constructor to the rectangle base.
 */
using System;

using ESBasic;
using ESBasic.Geometry;
using SOLTADEX.Engine.Paint.Views;



namespace SOLTADEX.Engine.Paint.Views
{
    /// <summary>
    /// 正方形View
    /// </summary>
    [Serializable]
    public class SquareView : BaseRectangleView
    {
        public SquareView()
            : base()
        {
        }
    }
}
