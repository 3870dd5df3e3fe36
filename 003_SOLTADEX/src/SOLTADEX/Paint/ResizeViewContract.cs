/*
 * Bundles a page number, an IResizeAction and an end point that describe a resize of a view. The
 * Serializable attribute marks the class for runtime serialization, and its values are only
 * stored, never acted on here.
 */
using Newtonsoft.Json;
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 改变图形尺寸。
    /// </summary>
    [Serializable]
    public class ResizeViewContract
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
        /// Only the interface reference is kept. Under runtime serialization, the concrete object
        /// assigned here must itself be serializable, and a null Action is accepted.
        /// </summary>
        private IResizeAction _Action;
        /// <summary>
        /// Action。
        /// </summary>
        public IResizeAction Action
        {
            get { return _Action; }
            set { _Action = value; }
        }
        /// <summary>
        /// Point is a struct, so EndPt holds its own copy of the X and Y values. The parameterless
        /// constructor leaves it at (0, 0).
        /// </summary>
        private System.Drawing.Point _EndPt;
        /// <summary>
        /// 终止点。
        /// </summary>
        public System.Drawing.Point EndPt
        {
            get { return _EndPt; }
            set { _EndPt = value; }
        }
        #endregion

        #region 构造/析构
        /// <summary>
        /// 构造。
        /// </summary>
        public ResizeViewContract()
        {
        }
        /// <summary>
        /// 构造。
        /// </summary>
        public ResizeViewContract(Int32 _pageID, IResizeAction _action, System.Drawing.Point _endPt)
        {
            // All three arguments go into their fields unchanged and unchecked.
            _PageID = _pageID;
            _Action = _action;
            _EndPt = _endPt;
        }
        #endregion
    }
}
