/*
 * Names one view on one page as the target of a view command. It is plain settable storage with no
 * checks, and unlike the other contracts here it carries no Serializable attribute.
 */
namespace SOLTADEX.Paint
{
    /// <summary>
    /// 表示一个移除图形的命令（包括，移动，复制，删除）。可扩展用于自由操作
    /// </summary>
    public class BasicViewContract
    {
        public BasicViewContract()
        {
        }

        public BasicViewContract(int pageID, string viewID)
        {
            this.pageID = pageID;
            this.viewID = viewID;
        }

        private int pageID;

        /// <summary>
        /// 当前Views所属的PageID
        /// </summary>
        public int PageID
        {
            get { return this.pageID; }
            set { this.pageID = value; }
        }

        /// <summary>
        /// Holds one view ID as a single string.
        /// </summary>
        private string viewID;

        /// <summary>
        /// 对象的viewID列表
        /// </summary>
        public string ViewID
        {
            get { return this.viewID; }
            set { this.viewID = value; }
        }
    }
}
