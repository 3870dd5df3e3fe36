/*
 * Describes a resize of a child view on a page. PageID picks the page, Action holds the resize
 * operation as an IResizeAction, and EndPt is the point where the resize ends.
 */
using System;
using ESBasic;
using SOLTADEX.Engine.Paint.Views;
using SOLTADEX.Communication.Basic;
using System.Drawing;
using SOLTADEX.Communication.Basic.Engine;
using SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream;

namespace SOLTADEX.Engine.Paint.Messages
{
    /// <summary>
    /// 缩放Page中的子View
    /// </summary>
    [Serializable]
    public class ResizeViewContract : BaseSerializeContract
    {
        public ResizeViewContract()
        { }

        public ResizeViewContract(int _pageID, IResizeAction _action, Point _endPt)
        {
            this.PageID = _pageID;
            this.Action = _action;
            // EndPt is a System.Drawing.Point struct and is copied by value; a default-constructed
            // message has EndPt at (0,0) and a null Action.
            this.EndPt = _endPt;
        }

        public int PageID { get; set; }

        /// <summary>
        /// 缩放操作
        /// </summary>
        public IResizeAction Action { get; set; }
        /// <summary>
        /// 终点
        /// </summary>
        public Point EndPt { get; set; }
    }
}
