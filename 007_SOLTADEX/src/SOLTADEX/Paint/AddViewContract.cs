/*
 * Pairs a view with the ID of the page it is added to. Both members are plain get/set storage. A
 * parameterless instance has PageID zero and View null.
 */
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 表示AddView指令
    /// </summary>
    [Serializable]
    public class AddViewContract
    {
        public AddViewContract()
        {
        }

        public AddViewContract(int pageID, IView view)
        {
            this.pageID = pageID;
            this.view = view;
        }

        private int pageID;

        /// <summary>
        /// View属于的Page的ID
        /// </summary>
        public int PageID
        {
            get {return this.pageID;}
            set { this.pageID = value;}
        }

        private IView view;

        public IView View
        {
            get {return this.view;}
            set { this.view = value;} 
        }
    }
}
