/*
 * Requests rotation of one view on a page. PageID and ViewID together locate the view, and
 * RotateAngle gives the rotation; the class stores these values and performs no rotation itself.
 */
using System;
using ESBasic;
using SOLTADEX.Engine.Paint.Views;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Engine;
using SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream;

namespace SOLTADEX.Engine.Paint.Messages
{
    /// <summary>
    /// 旋转Page视图
    /// </summary>
    [Serializable]
    public class RotateContract : BaseSerializeContract
    {
        /// <summary>
        /// Leaves PageID at 0 and ViewID null until they are assigned.
        /// </summary>
        public RotateContract()
        { }

        public RotateContract(int _pageID, string _viewID, RotateAngle angle)
        {
            this.PageID = _pageID;
            this.ViewID = _viewID;
            this.RotateAngle = angle;
        }


        public int PageID { get; set; }

        /// <summary>
        /// 混合视图的ID
        /// </summary>
        public string ViewID { get; set; }

        public RotateAngle RotateAngle { get; set; }
    }
}
