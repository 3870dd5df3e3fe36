using System.Drawing;
using ESBasic;
using SOLTADEX.Passive;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// The control a page is drawn on and edited in.
    /// </summary>
    public interface IPaintPanel
    {
        /// <summary>
        /// Raised when the panel is drawn; handlers draw in the order they subscribed.
        /// </summary>
        event CbGeneric<ISysRender> Paint;

        /// <summary>
        /// The bool tells whether it is the left button; the point is on the panel.
        /// </summary>
        event CbGeneric<bool, Point> MouseDown;

        event CbGeneric<bool, Point> MouseUp;

        /// <summary>
        /// The bool tells whether the left button is held.
        /// </summary>
        event CbGeneric<Point, bool> MouseMove2;

        /// <summary>
        /// The key code, and whether Ctrl is down.
        /// </summary>
        event CbGeneric<int, bool> PreviewKeyDown;

        event CbGeneric<int> MouseWheel;

        event CbGeneric SizeChanged;

        int Width { get; }

        int Height { get; }

        /// <summary>
        /// The panel's area on the screen.
        /// </summary>
        Rectangle Bounds { get; }

        bool IsDisposed { get; }

        Color BackColor { get; set; }

        Point AutoScrollPosition { get; set; }

        Size AutoScrollMinSize { get; set; }

        /// <summary>
        /// The zoom of the drawing.
        /// </summary>
        SoltadexMatrix Matrix { get; set; }

        object ParentWindow { get; set; }

        /// <summary>
        /// Runs foo on the panel's UI thread.
        /// </summary>
        void ActionOnUI(CbGeneric foo);

        Point GetCursorPosition();

        void SetCursor(SoltadexCursor cursor);

        bool IsCtrlDown();

        ITextEditForm CreateTextEditForm(string text, TextFont font);

        Point PointToScreen(Point p);

        Point PointToClient(Point p);

        void Refresh();

        void ShowMessageBox(string text);

        bool Focus();
    }
}
