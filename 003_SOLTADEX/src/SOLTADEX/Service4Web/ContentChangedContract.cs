namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 文本或Note内容改变
    /// </summary>
    public class ContentChangedContract : ViewBaseContract
    {
        /// <summary>
        /// Content
        /// </summary>
        public string Content { get; set; }
    }
}
