/*
 * Looks up a DirectShow filter's pin by direction and zero-based index by walking its pin
 * enumerator one pin at a time. The input and output helpers only fix the direction. Each skipped
 * pin is released before the next is fetched.
 */
using SOLTADEX.Engine.Video.DShow.Core;


namespace DShowPinLookup
{
	internal static class PinFinder
	{
        static PinFinder()
        {
        }
		
        static public IPin FindPin(IBaseFilter filter, PinDirection dir, int num)
        {
            IPin [] pins = new IPin[1];
            IEnumPins enumPins = null;
            if (filter.EnumPins(out enumPins) == 0)
            {
                PinDirection pinDir;
                int corrected;			
                while (enumPins.Next(1, pins, out corrected) == 0)
                {
                    pins[0].QueryDirection(out pinDir);
                    if (pinDir == dir)
                    {
                        // num counts down over matching pins only. For num 1, the first matching
                        // pin lowers it to 0 and the second is returned. Null comes back when
                        // enumeration fails or runs out.
                        if (num == 0)
                            return pins[0];
                        --num;
                    }
               
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pins[0]);		
                    pins[0] = null;		
                }
            }
            return null;
        }
        static public IPin FindInputPin(IBaseFilter filter, int num)
        {
            return FindPin(filter, PinDirection.Input, num);
        }
        static public IPin FindOutputPin(IBaseFilter filter, int num)
        {
            return FindPin(filter, PinDirection.Output, num);
        }
	}
}
