// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System.Collections.Generic;
using CPF.Drawing;

namespace CPF.Platform
{
    /// <summary>A display. There is one, 1920 x 1080 at the origin; a host may change the list.</summary>
    public class Screen
    {
        public Screen(Rect bounds)
        {
            Bounds = bounds;
        }

        public Rect Bounds { get; set; }

        public static List<Screen> AllScreens { get; } = new List<Screen> { new Screen(new Rect(0, 0, 1920, 1080)) };
    }
}
