/*
 * Carries a new color for one view, keyed by page number and view string, as a serializable
 * message derived from the shared stream contract base.
 */
using System;

namespace SOLTADEX.Engine.Paint.Messages
{
    [Serializable]
    public class ChangeColorContract : SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream.BaseSerializeContract
    {
        /// <summary>
        /// Leaves PageID at 0, ViewID null and Color empty until the properties are set.
        /// </summary>
        public ChangeColorContract() { }
        public ChangeColorContract(int _pageID, string _viewID, System.Drawing.Color _color)
        {
            this.PageID = _pageID;
            this.ViewID = _viewID;
            this.Color = _color;
        }
        public int PageID { get; set; }
        public string ViewID { get; set; }
        public System.Drawing.Color Color { get; set; }
    }
}
