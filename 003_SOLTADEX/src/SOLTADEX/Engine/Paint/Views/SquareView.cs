using System;
using System.Drawing;
using SOLTADEX.Engine.Paint.Common;
namespace SOLTADEX.Engine.Paint.Views
{
    /// <summary>
    /// 正方形类
    /// </summary>
    [Serializable]
    public class SquareView : BaseRectangleView
    {
        #region constructors
        /// <summary>
        /// 头角为起始点确保正方形
        /// </summary>
        /// <param name="leftTop"></param>
        /// <param name="edgeLen"></param>
        public SquareView(Point leftTop, int edgeLen)
            : base(new Rectangle(leftTop.X, leftTop.Y, edgeLen, edgeLen), true)
        {            
        
        }
        #endregion
    }
}
