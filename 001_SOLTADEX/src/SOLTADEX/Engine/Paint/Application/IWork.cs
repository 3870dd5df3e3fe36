/*
 * Declares a multi-page drawing work. IWorkInputs applies single changes by page ID and view ID,
 * and IWork adds pages, navigation, tags and saving, plus an event for each kind of change; the
 * names pair OnViewAdded with ViewAdded, and so on. NewPage, SetCurrentPage and Clear take
 * springEvent, which for NewPage decides whether PageAdded fires.
 */
using ESBasic;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SOLTADEX.Paint
{
    public interface IWork : IWorkInputs
    {
        event CbGeneric<int> ViewChanged;

        /// <summary>
        /// Raised alongside ViewChanged for changes that arrive passively rather than from local
        /// editing; it carries the page ID and the IDs of the changed views.
        /// </summary>
        event CbGeneric<int, List<string>> ViewChangedPassive;
        
        string Name { get; set; }

        object NonSerializedTag { get; set; }

        /// <summary>
        /// springEvent decides whether PageAdded is raised.
        /// </summary>
        Page NewPage(bool springEvent = true);

        void RemovePage(int pageID);

        /// <summary>
        /// Takes a page index, as GetPage does, whereas RemovePage and the page-scoped events use
        /// page IDs.
        /// </summary>
        void SetCurrentPage(int index, bool springEvent = true);

        /// <summary>
        /// Tags are strings stored per integer tag type; TagChanged reports the work, the type, the
        /// tag and a bool.
        /// </summary>
        void SetTag(int tagType,string tag);

        string GetTag(int tagType);

        void Next();

        void Prev();

        void Save(string path);

        Page GetPage(int index);

        /// <summary>
        /// Subscribes the work to events raised inside its pages; IPage.SubscribeAllViewsEvents is
        /// the per-page counterpart.
        /// </summary>
        void SubscribeViewEventInPage();

        void SubscribePageEvent();

        void Clear(bool springEvent = true);

        event CbView ViewAdded;

        event CbViewID ViewRemoved;

        event CbViewsMoved ViewsMoved;

        event CbViewID ViewTopMost;

        event CbViewID ViewBotMost;

        event CbViewID ViewTopStep;

        event CbViewID ViewBotStep;

        event CbViewRotated ViewRotated;

        event CbViewResized ViewResized;

        event CbViewID PictureViewSetAsBackImage;

        event CbGeneric<IWork,int, string, bool> TagChanged;

        event CbGeneric<int, bool> PageRemoved;

        event CbPage PageAdded;

        event CbGeneric<int> PageCleared;

        event CbGeneric WorkCleared;

        event CbGeneric<int, bool> CurrentPageIndexChanged;

        /// <summary>
        /// These per-view style events mirror IView's events, which carry only the view ID and the
        /// value, with the page ID put in front.
        /// </summary>
        event CbGeneric<int, string, Color> FilledColorChanged;

        event CbGeneric<int, string, Color> LineColorChanged;

        event CbGeneric<int, string, Boolean> LineDashChanged;

        event CbGeneric<int, string, float> LineWidthChanged;
        
        event CbGeneric<int, string, TextFont> TextFontChanged;
        
        event CbGeneric<int, string, string> ContentChanged;
    }
    
    public interface IWorkInputs
    {
        void OnViewAdded(int pageID, IView view);

        void OnViewRemoved(int pageID, string viewID);

        void OnViewsMoved(int pageID, List<string> views, int deltX, int deltY);

        /// <summary>
        /// A resize is described by the handle being dragged and its end point, as IView.Resize
        /// takes it, and not by a new size.
        /// </summary>
        void OnViewResized(int pageID, IResizeAction action, Point endPt);

        void OnTagChanged(int tagType, string tag);

        void OnViewRotated(int pageID, string viewID, RotateAngle angle);

        void OnPictureViewSetAsBackImage(int pageID, string viewID);

        void OnViewTopMost(int pageID, string viewID);

        void OnViewBotMost(int pageID, string viewID);

        void OnViewTopStep(int pageID, string viewID);

        void OnViewBotStep(int pageID, string viewID);

        /// <summary>
        /// In the style inputs, t2 is the new value of the property.
        /// </summary>
        void OnLineWidthChanged(int pageID, string viewID, float t2);

        void OnLineDashChanged(int pageID, string viewID, Boolean t2);

        void OnLineColorChanged(int pageID, string viewID, Color t2);

        void OnFilledColorChanged(int pageID, string viewID, Color t2);

        void OnTextFontChanged(int pageID, string viewID, TextFont t2);

        void OnContentChanged(int pageID, string viewID, string content);        

        void OnPageRemoved(int pageID);

        /// <summary>
        /// Takes the Page itself, unlike OnPageRemoved and OnPageCleared, which take only its ID.
        /// </summary>
        void OnPageAdded(Page page);

        void OnPageCleared(int pageID);

        void OnWorkCleared();

        void OnCurrentPageIndexChanged(int pageIndex);

    }
}
