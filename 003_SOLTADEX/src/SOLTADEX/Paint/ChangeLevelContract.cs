/*
 * Names one view on one page for a level change, carrying no data beyond page number and view
 * identifier. It has the same fields as BasicViewContract but does not derive from it, so it
 * cannot be passed where a BasicViewContract is expected.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 改变层次。
    /// </summary>
    public class ChangeLevelContract
    {
        #region 属性
        private Int32 _PageID;
        /// <summary>
        /// PageID。
        /// </summary>
        public Int32 PageID
        {
            get { return _PageID; }
            set { _PageID = value; }
        }
        private String _ViewID;
        /// <summary>
        /// ViewID。
        /// </summary>
        public String ViewID
        {
            get { return _ViewID; }
            set { _ViewID = value; }
        }
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造。
        /// </summary>
        public ChangeLevelContract()
        {
        }
        /// <summary>
        /// 构造。
        /// </summary>
        public ChangeLevelContract(Int32 _pageID, String _viewID)
        {
            // Both values are stored as given. The parameterless constructor instead leaves PageID
            // at 0 and ViewID null.
            _PageID = _pageID;
            _ViewID = _viewID;
        }
        #endregion
    }
}
