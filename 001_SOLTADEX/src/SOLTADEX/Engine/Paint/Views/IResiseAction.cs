namespace SOLTADEX.Paint
{
    /// <summary>
    /// Result of a hot-point test, naming the view being resized so the resize can be replayed by
    /// ID.
    /// </summary>
    public interface IResizeAction
    {
        IView Target { get; }

        string ViewID { get; }       

        /// <summary>
        /// The cursor shown while the handle is dragged.
        /// </summary>
        SOLTADEX.Passive.SoltadexCursor Cursor { get; }
    }

    /// <summary>
    /// The eight grab handles of a rectangle: four corners, then the four edge midpoints.
    /// </summary>
    public enum RectHotPointPosition
    {
        LeftTop = 0,
        RightTop = 1,
        LeftBot = 2,
        RightBot = 3,
        LeftMid = 4,
        RightMid = 5,
        TopMid = 6,
        BotMid = 7
    }
}
