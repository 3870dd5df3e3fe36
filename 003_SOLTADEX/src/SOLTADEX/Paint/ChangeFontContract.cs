/*
 * Carries a font change for one view on one page: a page number, a view identifier and a TextFont
 * object. It holds these values with no validation, and the Serializable attribute marks the class
 * for runtime serialization.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 改变字体。
    /// </summary>
    [Serializable]
    public class ChangeFontContract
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
        /// Only the reference is kept, so later changes to the passed TextFont object show through
        /// Font. Under runtime serialization, the referenced object must itself be serializable.
        /// </summary>
        private TextFont _Font;
        /// <summary>
        /// 字体。
        /// </summary>
        public TextFont Font
        {
            get { return _Font; }
            set { _Font = value; }
        }
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造。
        /// </summary>
        public ChangeFontContract()
        {
        }
        /// <summary>
        /// 构造。
        /// </summary>
        public ChangeFontContract(Int32 _pageID, String _viewID, TextFont _font)
        {
            // A null font or view identifier is stored unchanged. The parameterless constructor
            // leaves PageID at 0 and both references null until they are set.
            _PageID = _pageID;
            _ViewID = _viewID;
            _Font = _font;
        }
        #endregion
    }
}
