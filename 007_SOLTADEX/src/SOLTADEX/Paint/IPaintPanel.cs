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
