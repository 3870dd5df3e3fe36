/*
 * Carrier for a text change that holds a page id, a string view id and the new content. Unlike the
 * other contracts it has no [Serializable] attribute, and TextView.SetContent fills it with page
 * id -1 and an empty view id.
 */
namespace SOLTADEX.Paint
{
    public class ChangeContentContract
    {
        private int m_PageID;
        private string m_ViewID;
        private string m_Content;

        public ChangeContentContract()
        {

        }
        /// <summary>
        /// Values are stored unchecked, and null content is kept as is.
        /// </summary>
        public ChangeContentContract(int _pageID, string _viewID, string _content)
        {
            this.m_PageID = _pageID;
            this.m_ViewID = _viewID;
            this.m_Content = _content;
        }
        public int PageID
        {
            get { return m_PageID; }
            set { this.m_PageID = value; }
        }
        public string ViewID
        {
            get { return m_ViewID; }
            set { this.m_ViewID = value; }
        }
        public string Content
        {
            get { return m_Content; }
            set { this.m_Content = value; }
        }
    }
}
