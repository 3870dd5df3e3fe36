/*
 * Draws a local and a remote laser-pointer dot on an IPaintPanel and reports pointer and scroll
 * changes to subscribers. The constructor hooks TrackCurLaserPointer into the panel's Paint event
 * and starts a background thread running LoopTrigger. That loop requests a repaint on the UI
 * thread every 100 ms while either dot is active. Each repaint draws the dots and, for the local
 * one, checks whether the cursor moved far enough to raise LaserPointerPositionChanged. The
 * isCtrlDowning flag and the nullable remote position are shared between that thread and the UI,
 * and Dispose clears isrefreshing to end the loop.
 */
namespace SOLTADEX.Paint
{
    using App.Localization;
    using ESBasic;
    using ESBasic.Helpers;
    using SOLTADEX.Passive;
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Threading;

    public class WorkSpaceDevice : IDisposable
    {
        /// <summary>
        /// Fill colors of the local and remote dots; the constructor sets red and blue.
        /// </summary>
        private Color laserPointerColor;
        private Color remotelaserPointerColor;
        private IPaintPanel paintPanel;
        private CoordinateTransformatter coordinateTransformatter;
        /// <summary>
        /// Translated cursor position at which LaserPointerPositionChanged was last raised; it
        /// starts at (0,0).
        /// </summary>
        private Point LastLaserPointerPosition;
        private EventSafeTrigger eventTrigger;
        /// <summary>
        /// Keeps LoopTrigger running; volatile so the background thread sees the false written by
        /// Dispose.
        /// </summary>
        private volatile bool isrefreshing;
        /// <summary>
        /// Handler lists of the three events; the add/remove accessors replace them atomically.
        /// </summary>
        private CbGeneric<Point> laserPointerPositionChanged;
        private CbGeneric<bool> laserPointerVisibleChanged;
        private CbGeneric<Point> workSpaceScrollPositionChanged;
        private bool bSpringEventWhenScrollWorkSpace;
        /// <summary>
        /// Null means no remote dot is drawn, and the loop does not repaint for it.
        /// </summary>
        private Point? remoteLaserPointerPosition;
        /// <summary>
        /// Backing state for LaserPointerVisible; while true, each repaint draws the local dot at
        /// the cursor.
        /// </summary>
        private bool isCtrlDowning = false;


        /// <summary>
        /// Draws the laser pointers on the panel and keeps redrawing while one is shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WorkSpaceDevice(IPaintPanel panel, CoordinateTransformatter transformatter)
        {
            this.paintPanel = panel;
            this.coordinateTransformatter = transformatter;
            this.laserPointerColor = Color.Red;
            this.remotelaserPointerColor = Color.Blue;
            this.eventTrigger = new EventSafeTrigger(null, typeof(WorkSpaceDevice).ToString());
            // Every repaint of the panel, whoever requests it, runs TrackCurLaserPointer to draw
            // the dots.
            this.paintPanel.Paint += new CbGeneric<ISysRender>(this.TrackCurLaserPointer);
            // Set before the thread starts, so LoopTrigger's first check does not exit at once.
            this.isrefreshing = true;
            Thread loop = new Thread(new ThreadStart(this.LoopTrigger));
            // A background thread does not keep the process alive after the foreground threads
            // end.
            loop.IsBackground = true;
            loop.Start();
        }

        public event CbGeneric<Point> LaserPointerPositionChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Adds the handler without a lock by combining onto a snapshot and then calling
                // CompareExchange. If another thread replaced the delegate in between, the
                // returned value differs from the snapshot and the loop retries with it.
                CbGeneric<Point> laserPointerPositionChanged = this.laserPointerPositionChanged;
                CbGeneric<Point> comparand;
                do
                {
                    comparand = laserPointerPositionChanged;
                    CbGeneric<Point> generic3 = (CbGeneric<Point>)Delegate.Combine(comparand, value);
                    laserPointerPositionChanged = Interlocked.CompareExchange<CbGeneric<Point>>(ref this.laserPointerPositionChanged, generic3, comparand);
                }
                while (laserPointerPositionChanged != comparand);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Same retry loop using Delegate.Remove; removing a handler that was never added
                // leaves the list unchanged.
                CbGeneric<Point> laserPointerPositionChanged = this.laserPointerPositionChanged;
                CbGeneric<Point> comparand;
                do
                {
                    comparand = laserPointerPositionChanged;
                    CbGeneric<Point> generic3 = (CbGeneric<Point>)Delegate.Remove(comparand, value);
                    laserPointerPositionChanged = Interlocked.CompareExchange<CbGeneric<Point>>(ref this.laserPointerPositionChanged, generic3, comparand);
                }
                while (laserPointerPositionChanged != comparand);
            }
        }

        public event CbGeneric<bool> LaserPointerVisibleChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Same lock-free add as LaserPointerPositionChanged.
                CbGeneric<bool> laserPointerVisibleChanged = this.laserPointerVisibleChanged;
                CbGeneric<bool> comparand;
                do
                {
                    comparand = laserPointerVisibleChanged;
                    CbGeneric<bool> generic3 = (CbGeneric<bool>)Delegate.Combine(comparand, value);
                    laserPointerVisibleChanged = Interlocked.CompareExchange<CbGeneric<bool>>(ref this.laserPointerVisibleChanged, generic3, comparand);
                }
                while (laserPointerVisibleChanged != comparand);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                CbGeneric<bool> laserPointerVisibleChanged = this.laserPointerVisibleChanged;
                CbGeneric<bool> comparand;
                do
                {
                    comparand = laserPointerVisibleChanged;
                    CbGeneric<bool> generic3 = (CbGeneric<bool>)Delegate.Remove(comparand, value);
                    laserPointerVisibleChanged = Interlocked.CompareExchange<CbGeneric<bool>>(ref this.laserPointerVisibleChanged, generic3, comparand);
                }
                while (laserPointerVisibleChanged != comparand);
            }
        }

        public event CbGeneric<Point> WorkSpaceScrollPositionChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Same lock-free add as LaserPointerPositionChanged.
                CbGeneric<Point> workSpaceScrollPositionChanged = this.workSpaceScrollPositionChanged;
                CbGeneric<Point> comparand;
                do
                {
                    comparand = workSpaceScrollPositionChanged;
                    CbGeneric<Point> generic3 = (CbGeneric<Point>)Delegate.Combine(comparand, value);
                    workSpaceScrollPositionChanged = Interlocked.CompareExchange<CbGeneric<Point>>(ref this.workSpaceScrollPositionChanged, generic3, comparand);
                }
                while (workSpaceScrollPositionChanged != comparand);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                CbGeneric<Point> workSpaceScrollPositionChanged = this.workSpaceScrollPositionChanged;
                CbGeneric<Point> comparand;
                do
                {
                    comparand = workSpaceScrollPositionChanged;
                    CbGeneric<Point> generic3 = (CbGeneric<Point>)Delegate.Remove(comparand, value);
                    workSpaceScrollPositionChanged = Interlocked.CompareExchange<CbGeneric<Point>>(ref this.workSpaceScrollPositionChanged, generic3, comparand);
                }
                while (workSpaceScrollPositionChanged != comparand);
            }
        }

        /// <summary>
        /// While false, ChangeScrollPosition and changeScrollPosition raise nothing, even with
        /// handlers attached.
        /// </summary>
        public bool SpringEventWhenScrollWorkSpace
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.bSpringEventWhenScrollWorkSpace;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.bSpringEventWhenScrollWorkSpace = value;
            }
        }

        public bool LaserPointerVisible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.isCtrlDowning;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only a real change notifies subscribers, so setting the same value twice sends a
                // single notification.
                if (value != this.isCtrlDowning)
                {
                    this.isCtrlDowning = value;
                    // Hands the handlers and the new value to eventTrigger with a resource string.
                    // No repaint is requested here; once the flag is true, LoopTrigger starts
                    // repainting within one 100 ms cycle.
                    this.eventTrigger.ActionAsyn(ResourceStringLoader.LoadResourceString(28128), this.laserPointerVisibleChanged, value);
                }
            }
        }

        public Color LaserPointerColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.laserPointerColor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.laserPointerColor = value;
            }
        }

        public Color RemoteLaserPointerColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.remotelaserPointerColor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.remotelaserPointerColor = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void changeScrollPosition(int waitSeconds)
        {
            // Raises the same event under the same two conditions as ChangeScrollPosition.
            if (this.bSpringEventWhenScrollWorkSpace && (null != this.workSpaceScrollPositionChanged))
            {
                this.workSpaceScrollPositionChanged(this.paintPanel.AutoScrollPosition);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeScrollPosition()
        {
            // Reports the panel's current AutoScrollPosition only when the flag is on and at least
            // one handler is attached. The null check avoids invoking an empty delegate.
            if (this.bSpringEventWhenScrollWorkSpace && (null != this.workSpaceScrollPositionChanged))
            {
                this.workSpaceScrollPositionChanged(this.paintPanel.AutoScrollPosition);
            }
        }

        public Point? RemoteLaserPointerPosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.remoteLaserPointerPosition;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Repaints at once, so the remote dot moves, or disappears when set to null,
                // without waiting for the loop.
                this.remoteLaserPointerPosition = value;
                this.refreshPaintPanel();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void refreshPaintPanel()
        {
            // Once the panel is disposed, no repaint is requested. Otherwise post runs through
            // ActionOnUI, because callers include the background loop.
            if (!this.paintPanel.IsDisposed)
            {
                this.paintPanel.ActionOnUI(new CbGeneric(this.post));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetScrollPosition(Point position)
        {
            if (!paintPanel.IsDisposed)
            {
                // The scroll change, the transformatter update and the repaint all run together in
                // one UI action.
                paintPanel.ActionOnUI(new CbGeneric(delegate {
                    paintPanel.AutoScrollPosition = position;
                    // Reads AutoScrollPosition back rather than using position, so the value the
                    // panel actually applied is used. Dividing by Scale rescales it: X 300 at
                    // Scale 1.5 gives HScrollValue 200, and the int cast truncates toward zero.
                    coordinateTransformatter.HScrollValue = (int) (paintPanel.AutoScrollPosition.X / coordinateTransformatter.Scale);
                    coordinateTransformatter.VScrollValue = (int) (paintPanel.AutoScrollPosition.Y / coordinateTransformatter.Scale);
                    paintPanel.Refresh();
                }));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoopTrigger()
        {
            // Repaints only while the local pointer is shown or a remote position is set, so an
            // idle panel is not refreshed. After Dispose, the loop ends once its current sleep
            // finishes.
            while (this.isrefreshing)
            {
                if (this.isCtrlDowning || this.remoteLaserPointerPosition.HasValue)
                {
                    this.refreshPaintPanel();
                }
                Thread.Sleep(100);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void post()
        {
            // Runs on the UI thread, queued by refreshPaintPanel through ActionOnUI.
            this.paintPanel.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TrackCurLaserPointer(ISysRender gc)
        {
            // The remote position is drawn as given, without passing through
            // coordinateTransformatter.
            if (this.remoteLaserPointerPosition.HasValue)
            {
                Point point = this.remoteLaserPointerPosition.Value;
                // The 10x10 box starts 6 pixels up and left of the point; for example, point
                // (100,50) gives a box from (94,44) to (104,54).
                Rectangle rect = new Rectangle(new Point(point.X - 6, point.Y - 6), new Size(10, 10));
                gc.FillEllipse(this.remotelaserPointerColor, rect);
            }

            if (this.isCtrlDowning)
            {
                // The cursor is converted to client coordinates and tested against a rectangle of
                // the panel's size at the origin. A cursor outside the panel therefore draws and
                // raises nothing.
                var p = this.paintPanel.PointToClient(this.paintPanel.GetCursorPosition());
                if (new Rectangle(Point.Empty, this.paintPanel.Bounds.Size).Contains(p))
                {
                    // The dot is drawn, and its position reported, in the coordinates returned by
                    // Translate.
                    p = this.coordinateTransformatter.Translate(p);

                    Rectangle rect = new Rectangle(new Point(p.X - 6, p.Y - 6), new Size(10, 10));
                    gc.FillEllipse(this.laserPointerColor, rect);

                    // 两点之间的曼哈顿距离
                    if (Math.Abs(p.X - this.LastLaserPointerPosition.X) + Math.Abs(p.Y - this.LastLaserPointerPosition.Y) > 4)
                    {
                        // Fires only when the Manhattan distance from the last reported point
                        // exceeds 4. From (10,10), the point (12,13) gives 2+3=5 and fires, while
                        // (12,12) gives 4 and does not.
                        this.eventTrigger.ActionAsyn(ResourceStringLoader.LoadResourceString(28218), this.laserPointerPositionChanged, p);
                        // Updated only when the event fires, so small moves add up until their
                        // total passes 4 and is then reported.
                        this.LastLaserPointerPosition = p;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearEvent()
        {
            // Drops every handler of the position and visibility events;
            // WorkSpaceScrollPositionChanged subscribers are kept.
            this.laserPointerPositionChanged = null;
            this.laserPointerVisibleChanged = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Only stops LoopTrigger; the thread exits after its current 100 ms sleep.
            this.isrefreshing = false;
        }
    }
}
