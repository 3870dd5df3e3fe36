namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 白板中：View被删除了。 -- 一对多
    /// </summary>
    public class WhiteBoardViewRemovedPassiveContract : IBaseContract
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
