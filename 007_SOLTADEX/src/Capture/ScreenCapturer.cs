/*
 * Grabs the pixels of a desktop region from the X11 root window through XLib, in two forms.
 * CaptureInto first checks that the multimedia manager has a desktop-capture window, then has
 * CopyImageTo copy the raw XImage bytes of the cached rectangle into a caller's buffer.
 * CaptureBitmap instead reads the capture window's screen bounds and builds an opaque Bitmap pixel
 * by pixel, using the transparent visual's colour masks and depth. Each capture that completes
 * frees its native XImage with XDestroyImage.
 */
using CPF.Drawing;
using CPF.Linux;
using SOLTADEX.Linux;
using SOLTADEX.Passive;
using System;
using System.Runtime.InteropServices;

namespace Capture
{
	class ScreenCapturer : IFrameSource, IDisposable
	{
	    private IMultimediaManager manager;
        private Rect rect;
        private int imageArraySize;

	    public void Dispose()
	    {
	    }

	    public void CaptureInto(byte[] image)
	    {
	        // With no desktop-capture window, this logs through LogWithTime and returns, leaving
	        // the buffer unchanged.
	        if (manager.Window4DesktopCapture == null)
	        {
	            manager.GetLogger().LogWithTime("尚未指定桌面捕获显示载体");
	            return;
	        }

	        CopyImageTo(image);
	    }

        public void CopyImageTo(byte[] image)
	    {
	        Rect rect = this.rect;
	        // A plane mask of -1 asks for all planes, and format 2 is ZPixmap, so the pixel data
	        // comes back packed per pixel.
	        var handle = XLib.XGetImage(CPF.Linux.LinuxPlatform.Platform.Display,
	            LinuxPlatform.Platform.Info.RootWindow, (int)rect.X, (int)rect.Y,
	            (int)rect.Width, (int)rect.Height, -1, 2);

	        if (handle == IntPtr.Zero)
	            throw new InvalidOperationException(
	                $"Failed to capture desktop resolution {rect.Width}x{rect.Height}");

	        var structure = Marshal.PtrToStructure<_XImage>(handle);

	        // Copies imageArraySize bytes from the native data pointer, so the buffer must be at
	        // least that long or Marshal.Copy throws.
	        Marshal.Copy(structure.data, image, 0, imageArraySize);

	        XLib.XDestroyImage(handle);
	    }

        public Bitmap CaptureBitmap()
	    {
            Rect rect;
	        // Reads the bounds at call time rather than using the cached rect that CopyImageTo
	        // uses.
	        rect = manager.Window4DesktopCapture.Screen.Bounds;

	        var handle = XLib.XGetImage(CPF.Linux.LinuxPlatform.Platform.Display, LinuxPlatform.Platform.Info.RootWindow,
	            (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height, -1, 2);
	        if (handle == IntPtr.Zero)
	            throw new InvalidOperationException(
	                $"Failed to capture desktop resolution {rect.Width}x{rect.Height}");

            var bitmap = new Bitmap((int)rect.Width, (int)rect.Height);

            var info = CPF.Linux.LinuxPlatform.Platform.Info.TransparentVisualInfo;
	        var red = (int) (uint) info.red_mask;
	        var blue = (int) (uint) info.blue_mask;
	        var green = (int) (uint) info.green_mask;

            using (var _lock = bitmap.Lock())
            {
                for (int i = 0; i < rect.Width; i++)
                for (int j = 0; j < rect.Height; j++)
                {
                    var pixel = XLib.XGetPixel(handle, i, j);

                    byte r, g, b;
                    switch (info.depth)
                    {
                        case 16:
                            // With masks 0xF800, 0x07E0 and 0x001F, pixel 0xFFFF gives r 0xF8, g
                            // 0xFC and b 0xF8, because each 5 or 6 bit field is moved to the top
                            // of a byte.
                            r = (byte)((pixel & red) >> 8);
                            g = (byte)((pixel & green) >> 3);
                            b = (byte)((pixel & blue) << 3);
                            break;
                        case 24:
                        case 32:
                            // With masks 0xFF0000, 0xFF00 and 0xFF, pixel 0x336699 gives r 0x33, g
                            // 0x66 and b 0x99.
                            r = (byte)((pixel & red) >> 16);
                            g = (byte)((pixel & green) >> 8);
                            b = (byte)( pixel & blue);
                            break;
                        default:
                            throw new NotImplementedException($"Bit depth {info.depth} does not implemented");
                    }
                    _lock.SetPixel(i, j, 255, r, g, b);
                }
            }
            
            XLib.XDestroyImage(handle);

	        return bitmap;
	    }
	}
}
