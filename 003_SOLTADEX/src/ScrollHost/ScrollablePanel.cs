/*
 * Keeps a scrolling flag, written by SetScrolling and read by CanScroll, and stores the
 * DrawingState given at construction in an object-typed field.
 */
using ESBasic;

namespace ScrollHost
{
    /// <summary>
    /// 滚动位置的辅助类。
    /// </summary>
    internal class ScrollablePanel
    {
        private object drawingState;
        private bool scrolling;

        /// <summary>
        /// 滚动位置发生变化时触发。
        /// </summary>
        public event CbGeneric<int, int> ScrollPositionChanged;

        public ScrollablePanel(DrawingState state)
        {
            this.drawingState = state;
        }

        public bool CanScroll()
        {
            // Returns false until SetScrolling(true) is called, since the field starts at its
            // default.
            return this.scrolling;
        }

        public void SetScrolling(bool value)
        {
            this.scrolling = value;
        }
    }
}
