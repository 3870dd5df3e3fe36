namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// View相关命令的基类。
    /// </summary>
    public class ViewBaseContract : IBaseContract
    {
        /// <summary>
        /// ViewID
        /// </summary>
        public string ViewID { get; set; }

        /// <summary>
        /// 画这个View的人的ID。
        /// </summary>
        public string OwnerID { get; set; }
        /// <summary>
        /// 白板的页码
        /// </summary>
        public int PageID { get; set; }
    }
}
