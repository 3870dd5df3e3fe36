/*
 * Exposes page and view change notifications as events, each backed by a protected delegate field
 * that derived classes can invoke. A deserialized page starts with no handlers attached, because
 * none of the backing fields travel with it. ClearEventHandler detaches every subscriber at once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ESBasic;
namespace SOLTADEX.Paint
{    
    [Serializable]
    public class PageEventBase
    {
        //不序列化事件委托，防止影响二进制序列化。
        [NonSerialized]
        protected CbGeneric<int> viewChanged;
        public event CbGeneric<int> ViewChanged
        {
            // Custom accessors do a plain += and -= on the field, without the compare-and-swap
            // loop that field-like events use.
            add { viewChanged += value; }
            remove { viewChanged -= value; }
        }

        [NonSerialized]
        protected CbView viewAdded;
        public event CbView ViewAdded
        {
            add { viewAdded += value; }
            remove { viewAdded -= value; }
        }

        [NonSerialized]
        protected CbViewID viewRemoved;
        public event CbViewID ViewRemoved
        {
            add { viewRemoved += value; }
            remove { viewRemoved -= value; }
        }

        [NonSerialized]
        protected CbViewsMoved viewsMoved;
        public event CbViewsMoved ViewsMoved
        {
            add { viewsMoved += value; }
            remove { viewsMoved -= value; }
        }

        [NonSerialized]
        protected CbViewID viewTopMost;
        public event CbViewID ViewTopMost
        {
            add { viewTopMost += value; }
            remove { viewTopMost -= value; }
        }

        [NonSerialized]
        protected CbViewID viewBotMost;
        public event CbViewID ViewBotMost
        {
            add { viewBotMost += value; }
            remove { viewBotMost -= value; }
        }

        [NonSerialized]
        protected CbViewID viewTopStep;
        public event CbViewID ViewTopStep
        {
            add { viewTopStep += value; }
            remove { viewTopStep -= value; }
        }

        [NonSerialized]
        protected CbViewID viewBotStep;
        public event CbViewID ViewBotStep
        {
            add { viewBotStep += value; }
            remove { viewBotStep -= value; }
        }

        [NonSerialized]
        protected CbViewRotated viewRotated;
        public event CbViewRotated ViewRotated
        {
            add { viewRotated += value; }
            remove { viewRotated -= value; }
        }

        [NonSerialized]
        protected CbViewResized viewResized;
        public event CbViewResized ViewResized
        {
            add { viewResized += value; }
            remove { viewResized -= value; }
        }

        [NonSerialized]
        protected CbViewID pictureViewSetAsBackImage;
        public event CbViewID PictureViewSetAsBackImage
        {
            add { pictureViewSetAsBackImage += value; }
            remove { pictureViewSetAsBackImage -= value; }
        }

        [NonSerialized]
        protected CbGeneric<int> pageCleared;
        public event CbGeneric<int> PageCleared
        {
            add { pageCleared += value; }
            remove { pageCleared -= value; }
        }

        /// <summary>
        /// FilledColorChanged and LineColorChanged share the CbGeneric&lt;int, string, Color&gt;
        /// shape, so a handler attached to both cannot tell them apart from its arguments alone.
        /// </summary>
        [NonSerialized]
        protected CbGeneric<int, string, Color> filledColorChanged;
        public event CbGeneric<int, string, Color> FilledColorChanged
        {
            add { filledColorChanged += value; }
            remove { filledColorChanged -= value; }
        }

        [NonSerialized]
        protected CbGeneric<int, string, Color> lineColorChanged;
        public event CbGeneric<int, string, Color> LineColorChanged
        {
            add { lineColorChanged += value; }
            remove { lineColorChanged -= value; }
        }

        [NonSerialized]
        protected CbGeneric<int, string, bool> lineDashChanged;
        public event CbGeneric<int, string, bool> LineDashChanged
        {
            add { lineDashChanged += value; }
            remove { lineDashChanged -= value; }
        }

        [NonSerialized]
        protected CbGeneric<int, string, float> lineWidthChanged;
        public event CbGeneric<int, string, float> LineWidthChanged
        {
            add { lineWidthChanged += value; }
            remove { lineWidthChanged -= value; }
        }

        /// <summary>
        /// TextFontChanged passes a TextFont, and ContentChanged a string, as the third argument,
        /// after the same int and string as the other property events.
        /// </summary>
        [NonSerialized]
        protected CbGeneric<int, string, TextFont> textFontChanged;
        public event CbGeneric<int, string, TextFont> TextFontChanged
        {
            add { textFontChanged += value; }
            remove { textFontChanged -= value; }
        }

        [NonSerialized]
        protected CbGeneric<int, string, string> contentChanged;
        public event CbGeneric<int, string, string> ContentChanged
        {
            add { contentChanged += value; }
            remove { contentChanged -= value; }
        }


        /// <summary>
        /// Sets all 18 backing fields to null, detaching every subscriber of every event declared
        /// here; since a delegate holds references to its targets, this also stops the page from
        /// keeping those objects reachable.
        /// </summary>
        public void ClearEventHandler()
        {
            this.contentChanged = null;
            this.filledColorChanged = null;
            this.lineColorChanged = null;
            this.lineDashChanged = null;
            this.lineWidthChanged = null;
            this.pageCleared = null;
            this.pictureViewSetAsBackImage = null;
            this.textFontChanged = null;
            this.viewAdded = null;
            this.viewBotMost = null;
            this.viewBotStep = null;
            this.viewChanged = null;
            this.viewRemoved = null;
            this.viewResized = null;
            this.viewRotated = null;
            this.viewTopMost = null;
            this.viewTopStep = null;
            this.viewsMoved = null;            
        }

    }
}
