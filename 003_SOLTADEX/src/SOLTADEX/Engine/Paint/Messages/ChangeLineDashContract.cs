/*
 * Carries a dash on/off choice for one view's line, keyed by page and view; it has no base class
 * or Serializable mark.
 */
namespace SOLTADEX.Engine.Paint.Messages
{
    public class ChangeLineDashContract
    {
        /// <summary>
        /// Leaves IsDash false and ViewID null until set.
        /// </summary>
        public ChangeLineDashContract() { }
        public ChangeLineDashContract(int _pageID, string _viewID, bool _isDash)
        {
            this.PageID = _pageID;
            this.ViewID = _viewID;
            this.IsDash = _isDash;
        }
        public int PageID { get; set; }
        public string ViewID { get; set; }
        public bool IsDash { get; set; }
    }
}
