/*
 * Serializable carrier that pairs an IView with the integer id of the page it targets. Both values
 * come in through the constructor or the properties, and none are checked.
 */
using System;

using SOLTADEX.Paint;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class AddViewContract
    {
        private int m_PageID;
        private IView m_View;

        public AddViewContract()
        {

        }
        public AddViewContract(int _pageID, IView _view)
        {
            this.m_PageID = _pageID;
            this.m_View = _view;
        }
        public int PageID
        {
            get { return m_PageID; }
            set { this.m_PageID = value; }
        }
        public IView View
        {
            get { return m_View; }
            set { this.m_View = value; }
        }
    }
}
