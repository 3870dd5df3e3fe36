namespace SOLTADEX.Passive.WhiteBoard
{
    /// <summary>
    /// The zoom a whiteboard connector shows its page at; the values are SOLTADEX.Paint.PageZoomFactor's.
    /// </summary>
    public enum WhiteBoardZoomFactor
    {
        Zoom50 = 50,
        Zoom75 = 75,
        Zoom100 = 100,
        Zoom150 = 150,
        Zoom200 = 200
    }
}
