/*
 * Describes recoloring one view: PageID and ViewID locate the view, and Color is the color to
 * apply. The class is marked Serializable, and System.Drawing.Color is a serializable struct, so
 * all three members can be serialized together.
 */
using System;
using System.Drawing;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 表示改变颜色的命令，针对一个view
    /// </summary>
    [Serializable]
    public class ChangeColorContract
    {
        public ChangeColorContract()
        {
        }

        public ChangeColorContract(int pageID, string viewID, Color color)
        {
            this.pageID = pageID;
            this.viewID = viewID;
            this.color = color;
        }

        private int pageID;

        /// <summary>
        /// 当前Views所属的PageID
        /// </summary>
        public int PageID
        {
            get { return this.pageID; }
            set { this.pageID = value; }
        }


        private string viewID;


        /// <summary>
        /// 对象的viewID列表
        /// </summary>
        public string ViewID
        {
            get { return this.viewID; }
            set { this.viewID = value; }
        }

        /// <summary>
        /// Stays Color.Empty when the parameterless constructor is used.
        /// </summary>
        private Color color;

        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }
    }
}
