/*
 * Carries a new line width for one view on one page, identified by page number and view
 * identifier. The values are stored as given, with no range checks or other behavior.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 改变线条宽度。
    /// </summary>
    public class ChangeLineWidthContract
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
        /// Single allows fractional widths such as 1.5. Zero, negative, NaN or infinite widths are
        /// not rejected here, and the parameterless constructor leaves the width at 0.
        /// </summary>
        private Single _LineWidth;
        /// <summary>
        /// 线条宽度。
        /// </summary>
        public Single LineWidth
        {
            get { return _LineWidth; }
            set { _LineWidth = value; }
        }
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造。
        /// </summary>
        public ChangeLineWidthContract()
        {
        }
        /// <summary>
        /// 构造。
        /// </summary>
        public ChangeLineWidthContract(Int32 _pageID, String _viewID, Single _lineWidth)
        {
            // Each argument goes straight into its field, so whoever reads LineWidth must handle
            // any out-of-range value.
            _PageID = _pageID;
            _ViewID = _viewID;
            _LineWidth = _lineWidth;
        }
        #endregion
    }
}
