using System.Drawing;

namespace HandleGeometry
{
	internal class HandleRectangles
	{
        public static readonly int HandleRadius = 3;
        /// <summary>
		/// 获得指定点的外接矩形。该矩形的中心点为指定点
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
		public static Rectangle CreateHandleRectangle(Point pt)
		{
			// Square handle of side 2 × HandleRadius centred on pt, e.g. (10,10) gives a 6×6 box
			// from (7,7).
			return new Rectangle(pt.X-HandleRadius,pt.Y-HandleRadius,HandleRadius*2, HandleRadius*2);
		}
    }//end class
}//end namespace
