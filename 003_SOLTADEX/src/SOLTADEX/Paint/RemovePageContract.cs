/*
 * Names the page to remove by its PageIndex, not by a PageID, so the number refers to a position
 * in the page sequence.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 删除页面。
    /// </summary>
    public class RemovePageContract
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
        public RemovePageContract()
        {
        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        public RemovePageContract(Int32 _pageIndex)
        {
            // No range check happens here: a negative or out-of-range index is stored unchanged,
            // and the parameterless constructor leaves it at 0.
            _PageIndex = _pageIndex;
        }
        #endregion
    }
}
