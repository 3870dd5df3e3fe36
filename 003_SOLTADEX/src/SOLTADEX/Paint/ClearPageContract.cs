/*
 * Names the page to clear by its page number alone. It carries no view identifier, so the request
 * covers the whole page rather than one view.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 清空页面。
    /// </summary>
    public class ClearPageContract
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
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造函数。
        /// </summary>
        public ClearPageContract()
        {
        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        public ClearPageContract(Int32 _pageID)
        {
            // Any Int32 is accepted, and the parameterless constructor leaves PageID at 0.
            _PageID = _pageID;
        }
        #endregion
    }
}
