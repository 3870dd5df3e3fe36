namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 线条是否为虚线了。
    /// </summary>
    public class LineDashChangedContract : ViewBaseContract
    {
        /// <summary>
        /// 线条是否为虚线。
        /// </summary>
        public bool IsDash { get; set; }
    }
}
