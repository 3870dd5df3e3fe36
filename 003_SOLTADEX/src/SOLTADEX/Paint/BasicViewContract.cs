/*
 * Holds a page number and a view identifier with no validation or behavior. Callers fill it either
 * with the parameterless constructor and the property setters, or with the two-argument
 * constructor.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 基础ViewContract。
    /// </summary>
    public class BasicViewContract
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
        public BasicViewContract()
        {
        }

        /// <summary>
        /// 构造。
        /// </summary>
        public BasicViewContract(Int32 _pageID, String _viewID)
        {
            // Both values are stored exactly as passed, so a null view identifier or a zero or
            // negative page number is accepted. The parameterless constructor leaves PageID at 0
            // and ViewID null.
            _PageID = _pageID;
            _ViewID = _viewID;
        }
        #endregion
    }
}
