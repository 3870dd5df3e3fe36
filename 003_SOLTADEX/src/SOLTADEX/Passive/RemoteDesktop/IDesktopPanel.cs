using System.Drawing;
using ESBasic;
using SOLTADEX.Passive.Video;

namespace SOLTADEX.Passive.RemoteDesktop
{
    /// <summary>
    /// The panel a DynamicDesktopConnector draws the owner's desktop on and takes the guest's
    /// mouse and keys from (points in panel coordinates, keys as key values).
    /// </summary>
    public interface IDesktopPanel
    {
        event CbGeneric<bool, Point> MouseDown;

        event CbGeneric<bool, Point> MouseUp;

        event CbGeneric<Point> MouseMove;

        event CbGeneric<int> KeyDown;

        event CbGeneric<int> KeyUp;

        event CbGeneric SizeChanged;

        Size Size { get; set; }

        void DrawImage(byte[] argb32, Size imgSize, Rectangle dest, VideoParameters para, Point? cursorLocation);

        void ClearImage();
    }
}
