/*
 * Reports the new current page as a PageIndex. This is an index rather than the PageID the
 * view-level contracts carry, so the two numbering schemes should not be mixed up.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 当前页码改变。
    /// </summary>
    public class CurrentPageIndexChangedContract
    {
        #region 属性
        private Int32 _PageIndex;
        /// <summary>
        /// 页码。
        /// </summary>
        public Int32 PageIndex
        {
            get { return _PageIndex; }
            set { _PageIndex = value; }
        }
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造函数。
        /// </summary>
        public CurrentPageIndexChangedContract()
        {
        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        public CurrentPageIndexChangedContract(Int32 index)
        {
            // The index is stored without a range check, so negative or too-large values pass
            // through unchanged.
            _PageIndex = index;
        }
        #endregion
    }
}
