/*
 * Carries a request to switch one view's line between dashed and solid, identified by page number
 * and view identifier. It is a plain holder that fills its fields from the constructor or the
 * setters, with no checks.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 改变线条虚线化。
    /// </summary>
    public class ChangeLineDashContract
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
        /// <summary>
        /// This defaults to false, so an instance built with the parameterless constructor says
        /// "not dashed" unless IsDash is set afterwards.
        /// </summary>
        private Boolean _IsDash;
        /// <summary>
        /// 是否为虚线。
        /// </summary>
        public Boolean IsDash
        {
            get { return _IsDash; }
            set { _IsDash = value; }
        }
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造。
        /// </summary>
        public ChangeLineDashContract()
        {
        }
        /// <summary>
        /// 构造。
        /// </summary>
        public ChangeLineDashContract(Int32 _pageID, String _viewID, Boolean _isDash)
        {
            // All three values are copied straight into the fields. A null ViewID is not rejected,
            // and nothing here checks that the page or view exists.
            _PageID = _pageID;
            _ViewID = _viewID;
            _IsDash = _isDash;
        }
        #endregion
    }
}
