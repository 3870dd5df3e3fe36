/*
 * A serializable message built on BaseSerializeContract that pairs a page ID with an IView. The
 * empty constructor leaves PageID at 0 and View null; the other sets both.
 */
using System;
using SOLTADEX.Engine.Paint.Views;
using SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream;

namespace SOLTADEX.Engine.Paint.Messages
{
    [Serializable]
    public class AddViewContract:BaseSerializeContract
    {
        private int pageID;
        public int PageID
        {
            get { return pageID; }
            set { pageID = value; }
        }


        private IView view;
        public IView View
        {
            get { return view; }
            set { view = value; }
        }

     
        public AddViewContract()
        {
        }

        public AddViewContract(int _pageID, IView _view)
        {
            pageID = _pageID;
            view = _view;
        }
    }
}
