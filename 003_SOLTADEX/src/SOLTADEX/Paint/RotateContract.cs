/*
 * Carries a page number, a view identifier and a rotation angle together as one serializable
 * object.
 */
using System;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class RotateContract
    {
        /// <summary>
        /// Leaves PageID at 0, ViewID null and RotateAngle at its default value.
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

        public string ViewID { get; set; }

        public RotateAngle RotateAngle { get; set; }
    }
}
