/*
 * Carries a page ID and a view ID together so both can be passed as one object; both properties
 * are freely readable and writable.
 */
namespace SOLTADEX.Engine.Paint.Messages
{
    public class RemoveViewContract
    {
        private int pageID;
        private string viewID;
        /// <summary>
        /// Leaves pageID at 0 and viewID null until the properties are set.
        /// </summary>
        public RemoveViewContract()
        { }

        public RemoveViewContract(int _pageID, string _viewID)
        {
            this.pageID = _pageID; 
            this.viewID = _viewID; 
        }

        public int PageID
        {
            get { return pageID; }
            set { pageID = value; }
        }

        public string ViewID
        {
            get { return viewID; }
            set { viewID = value; }
        }
    }
}
