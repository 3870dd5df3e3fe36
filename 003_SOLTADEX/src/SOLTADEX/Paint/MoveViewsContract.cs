/*
 * Describes a move of several views on one page by the same offset. It holds the page number, a
 * list of view identifiers and signed X and Y deltas, and keeps all of them as given.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 图形移动。
    /// </summary>
    public class MoveViewsContract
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
        /// <summary>
        /// The list is held by reference, so changes the caller makes to it after construction show
        /// through Views. The list may be null, empty or hold duplicates, since nothing here checks
        /// it.
        /// </summary>
        private List<String> _Views;
        /// <summary>
        /// Views。
        /// </summary>
        public List<String> Views
        {
            get { return _Views; }
            set { _Views = value; }
        }
        /// <summary>
        /// The deltas are signed Int32 values, so negative offsets such as DeltX = -5 can be
        /// stored. The parameterless constructor leaves both deltas at 0.
        /// </summary>
        private Int32 _DeltX;
        /// <summary>
        /// Delt X。
        /// </summary>
        public Int32 DeltX
        {
            get { return _DeltX; }
            set { _DeltX = value; }
        }
        private Int32 _DeltY;
        /// <summary>
        /// Delt Y。
        /// </summary>
        public Int32 DeltY
        {
            get { return _DeltY; }
            set { _DeltY = value; }
        }
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造。
        /// </summary>
        public MoveViewsContract()
        {
        }
        /// <summary>
        /// 构造。
        /// </summary>
        public MoveViewsContract(Int32 _pageID, List<String> _views, Int32 _deltX, Int32 _deltY)
        {
            _PageID = _pageID;
            // The same list object is stored, not a copy.
            _Views = _views;
            _DeltX = _deltX;
            _DeltY = _deltY;
        }
        #endregion
    }
}
