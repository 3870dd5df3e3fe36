namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 线条宽度
    /// </summary>
    public class LineWidthChangedContract : ViewBaseContract
    {
        /// <summary>
        /// 线条宽度
        /// </summary>
        public float LineWidth { get; set; }
    }
}
