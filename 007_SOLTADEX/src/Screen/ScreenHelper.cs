/*
 * Reports the screen count, the bounds of a screen, and a fixed scale of 1 on both axes.
 */
using CPF.Drawing;
using SOLTADEX.Passive;
using System.Runtime.InteropServices;

namespace Screen
{
    internal class ScreenHelper
    {
        public static int GetScreenCount()
        {
            return CPF.Platform.Screen.AllScreens.Count;
        }

        public static System.Drawing.Rectangle GetScreenBounds(int index)
        {
            System.Drawing.Rectangle bound = new System.Drawing.Rectangle(0, 0, 0, 0);
            // On Windows the index picks a screen from CPF's list. Elsewhere the index is ignored
            // and the bounds of the screen holding the desktop-capture window are used.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                Rect screenBound = CPF.Platform.Screen.AllScreens[index].Bounds;
                return new System.Drawing.Rectangle((int)screenBound.X, (int)screenBound.Y, (int)screenBound.Width, (int)screenBound.Height);
            }
            else if (MultimediaManagerFactory.GetSingleton().Window4DesktopCapture != null)
            {
                Rect rect = MultimediaManagerFactory.GetSingleton().Window4DesktopCapture.Screen.Bounds;
                bound = new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
            }
            // Off Windows with no capture window, this is still the empty rectangle at 0,0.
            return bound;
        }

        public static void GetDefaultScale(out float scaleX, out float scaleY)
        {
            scaleX = 1.0f;
            scaleY = 1.0f;
        }
    }
}
