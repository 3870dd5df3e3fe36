/*
 * Carries a text replacement for one view. PageID selects the page, ViewID selects the view inside
 * it, and Content is the new text; the class only holds these values and validates none of them.
 */
using ESBasic;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Engine;
using SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream;

namespace SOLTADEX.Engine.Paint.Messages
{
    /// <summary>
    /// 更改PageView中View的内容请求。
    /// </summary>
    public class ChangeContentContract
    {
        public ChangeContentContract()
        {}

        /// <summary>
        /// Stores the three values as given, so null or empty IDs are kept as they are.
        /// </summary>
        public ChangeContentContract(int _pageID, string _viewID, string _content)
        {
            this.PageID = _pageID;
            this.ViewID = _viewID;
            this.Content = _content;
        }

        /// <summary>
        /// Page的ID
        /// </summary>
        public int PageID { get; set; }

        /// <summary>
        /// Names the view within the page chosen by PageID.
        /// </summary>
        public string ViewID { get; set; }

        public string Content { get; set; }
    }
}
