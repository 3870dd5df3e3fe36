// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;
using System.Runtime.InteropServices;

namespace CPF.Linux
{
    /// <summary>The X11 platform. No display is opened here: Display and RootWindow are zero.</summary>
    public class LinuxPlatform
    {
        public static LinuxPlatform Platform { get; } = new LinuxPlatform();

        public IntPtr Display { get; set; }

        public X11Info Info { get; } = new X11Info();
    }

    public class X11Info
    {
        public IntPtr RootWindow { get; set; }

        public XVisualInfo TransparentVisualInfo { get; set; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct XVisualInfo
    {
        public IntPtr visual;
        public IntPtr visualid;
        public int screen;
        public int depth;
        public int c_class;
        public ulong red_mask;
        public ulong green_mask;
        public ulong blue_mask;
        public int colormap_size;
        public int bits_per_rgb;
    }

    /// <summary>The head of Xlib's XImage, up to the pixel data pointer.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _XImage
    {
        public int width;
        public int height;
        public int xoffset;
        public int format;
        public IntPtr data;
    }

    /// <summary>Xlib calls. With no display there is nothing to read: XGetImage gives no image (zero).</summary>
    public static class XLib
    {
        public static IntPtr XGetImage(IntPtr display, IntPtr drawable, int x, int y, int width, int height, long planeMask, int format)
        {
            return IntPtr.Zero;
        }

        public static long XGetPixel(IntPtr image, int x, int y)
        {
            return 0;
        }

        public static int XDestroyImage(IntPtr image)
        {
            return 0;
        }
    }
}
