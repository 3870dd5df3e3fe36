namespace SOLTADEX.Paint
{
    /// <summary>
    /// The zoom of a page; the value is the percentage, so 150 shows the page at 1.5 times.
    /// </summary>
    public enum PageZoomFactor
    {
        Zoom50 = 50,
        Zoom75 = 75,
        Zoom100 = 100,
        Zoom150 = 150,
        Zoom200 = 200
    }
}
