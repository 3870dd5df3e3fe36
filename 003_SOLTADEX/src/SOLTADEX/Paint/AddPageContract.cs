/*
 * Serializable carrier holding one Page, with an empty constructor and a settable Page property so
 * a serializer can create and fill it.
 */
using System;

using SOLTADEX.Passive;
using SOLTADEX.Pen;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class AddPageContract
    {
        private Page m_Page;
        public AddPageContract()
        {

        }
        public AddPageContract(Page _page)
        {
            this.m_Page = _page;
        }

        public Page Page
        {
            get { return m_Page; }
            set { this.m_Page = value; }
        }
    }
}
