/*
 * Holds a scale factor and whole-number X and Y offsets as plain settable values.
 */
using System.Windows.Media.Animation;

namespace SOLTADEX.Paint
{
    public class SoltadexMatrix
    {
			public float Scale
			{
			get;
			set;
			}
    
			public int OffsetX
			{
				get;
				set;
			}
			public int OffsetY
			{
				get;
				set;
			}
    }
    

}
