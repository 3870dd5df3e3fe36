using System;
using SOLTADEX.Engine.Paint.Views;
using System.Drawing;

namespace SOLTADEX.Engine.Paint.Messages
{
    /// <summary>
    /// The basic contract to manipulate a view, such as remove, lockState
    /// </summary>
    public class BasicViewContract
    {
        /// <summary>
        /// Page Id
        /// </summary>
        public int PageID { get; set; }

        /// <summary>
        /// View Id
        /// </summary>
        public string ViewID { get; set; }
    }

    /// <summary>
    /// Add page contract
    /// </summary>
    [Serializable]
    public class AddPageContract
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public AddPageContract()
        {

        }
        /// <summary>
        /// Page data
        /// </summary>
        public Page Page { get; set; }
    }

    /// <summary>
    /// Add view contract
    /// </summary>
    [Serializable]
    public class AddViewContract
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public AddViewContract()
        {

        }
        /// <summary>
        /// Target page id
        /// </summary>
        public int PageID { get; set; }

        /// <summary>
        /// Target view
        /// </summary>
        public IView View { get; set; }
    }

    /// <summary>
    /// Change color of view
    /// </summary>
    [Serializable]
    public class ChangeColorContract
    {
        /// <summary>
        /// Target page id
        /// </summary>
        public int PageID { get; set; }

        /// <summary>
        /// Target view id
        /// </summary>
        public string ViewID { get; set; }

        /// <summary>
        /// Color
        /// </summary>
        public Color Color { get; set; }
    }


    /// <summary>
    /// Change content Contract
    /// </summary>
    public class ChangeContentContract
    {
        /// <summary>
        /// Target page id
        /// </summary>
        public int PageID { get; set; }

        /// <summary>
        /// Target view id
        /// </summary>
        public string ViewID { get; set; }

        /// <summary>
        /// New content
        /// </summary>
        public string Content { get; set; }
    }

    /// <summary>
    /// Change the font of TextView
    /// </summary>
    [Serializable]
    public class ChangeFontContract
    {
        /// <summary>
        /// Target page id
        /// </summary>
        public int PageID { get; set; }

        /// <summary>
        /// Target view id
        /// </summary>
        public string ViewID { get; set; }

        /// <summary>
        /// Font
        /// </summary>
        public TextFont Font { get; set; }
    }

    /// <summary>
    /// Change the level of a view (top or back)
    /// </summary>
    public class ChangeLevelContract
    {
        /// <summary>
        /// Target page id
        /// </summary>
        public int PageID { get; set; }

        /// <summary>
        /// Target view id
        /// </summary>
        public string ViewID { get; set; }
    }

}
