/*
 * Serializable carrier that describes a color change: a page id, a string view id and the new
 * System.Drawing.Color. It holds data only. The empty constructor and the setters let a serializer
 * rebuild it field by field.
 */
using System;
using System.Drawing;

using SOLTADEX.Paint;
using SOLTADEX.Passive;
using SOLTADEX.Pen;

namespace SOLTADEX.Paint
{
    [Serializable]
    public class ChangeColorContract
    {
        private int m_PageID;
        private string m_ViewID;
        private Color m_Color;

        public ChangeColorContract()
        {

        }
        /// <summary>
        /// Arguments are stored as given, so a null view id is kept.
        /// </summary>
        public ChangeColorContract(int _pageID, string _viewID, Color _color)
        {
            this.m_PageID = _pageID;
            this.m_ViewID = _viewID;
            this.m_Color = _color;
        }
        public int PageID
        {
            get { return m_PageID; }
            set { this.m_PageID = value; }
        }
        public string ViewID
        {
            get { return m_ViewID; }
            set { this.m_ViewID = value; }
        }
        public Color Color
        {
            get { return m_Color; }
            set { this.m_Color = value; }
        }
    }
}
