/*
 * Keeps a multi-page drawing work as an ordered page list mirrored by a dictionary keyed by page
 * ID, plus a current page index, tags, and settings that are pushed down to every page. Local
 * actions (NewPage, RemovePage, SetCurrentPage, Next, Prev, SetTag) change this state and raise
 * the Work's events, mostly with a true flag. The On* handlers apply a change that arrives through
 * IWorkInputs, raise the same events mostly with false, and then forward the call to
 * WorkInputsCallback. Each page's own events are wired by SubscribeOnePage into Inner handlers
 * that re-raise them on the Work. Pages must be subscribed again after Load or cloning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using SOLTADEX.Engine.Paint.Views;
using ESBasic;
using ESBasic.ObjectManagement;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Helpers;
using MarkerAttributes;

namespace SOLTADEX.Engine.Paint.Application
{
    /// <summary>
    /// Every event uses [field: NonSerialized] and the tag object and both ID creators are
    /// NonSerialized, so subscribers and creators are not part of what Save writes.
    /// </summary>
    [Serializable]
    public class Work : PageEventBase, IWork, IWorkInputs
    {
        /// <summary>
        /// Page order and current-page position live in this list; currentPageIndex always indexes
        /// into it.
        /// </summary>
        private List<Page> viewPages = new List<Page>();
        /// <summary>
        /// Mirrors viewPages by PageID for lookups in the On* handlers; every add and remove
        /// updates both collections together, and Dictionary.Add throws on a duplicate page ID.
        /// </summary>
        private IDictionary<int, Page> viewPagesInDic = new Dictionary<int, Page>();

        #region  工作数据
        private SafeDictionary<int, string> tagDic = new SafeDictionary<int, string>();//设置任意tag
        [NonSerialized]
        private object nonSerializedTag;
        #endregion

        /// <summary>
        /// Holds the last ID drawn in NewPage(Page), is raised by OnPageAdded when an incoming page
        /// has a larger ID, and seeds DefaultCreator when no page ID creator is set.
        /// </summary>
        private int maxPageID = 0;//现在用来加载记录PageID

        public List<Page> Pages
        {
            get { return viewPages; }
            // Replaces the list reference and rebuilds the dictionary from it, throwing on
            // duplicate IDs; null leaves the dictionary empty. It neither subscribes the pages'
            // events nor changes currentPageIndex.
            set
            {
                viewPages = value;
                viewPagesInDic.Clear();
                if (viewPages != null)
                {
                    foreach (Page v in viewPages)
                    {
                        viewPagesInDic.Add(v.PageID, v);
                    }
                }
            }
        }

        /// <summary>
        /// The setter swaps the whole tag store; SetTag and OnTagChanged then write into the new
        /// one.
        /// </summary>
        public SafeDictionary<int, string> TagManager
        {
            get { return tagDic; }
            set { tagDic = value; }
        }

        #region IWorkInputs 成员
        [CapabilityAttribute]
        public object NonSerializedTag
        {
            get { return nonSerializedTag; }
            set { nonSerializedTag = value; }
        }
        #endregion

        public int MaxPageID
        {
            get { return maxPageID; }
        }

        private string name = "";
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        #region IWorkInputs 成员
        /// <summary>
        /// Raised only by the On* handlers that change a page's content, carrying that page's ID;
        /// the local edit paths and the page add, remove and clear handlers do not raise it.
        /// </summary>
        [field: NonSerialized]
        public event CbGeneric<int> ViewChangedPassive;
        /// <summary>
        /// 设置任意tag(同TagType一起表示任意含义)
        /// </summary>
        [field: NonSerialized]
        public event CbGeneric<IWork, int, string, bool> TagChanged;
        /// <summary>
        /// 当前Page已经改变时发生
        /// </summary>
        [field: NonSerialized]
        public event CbGeneric<int, bool> CurrentPageIndexChanged;

        /// <summary>
        /// 当添加一个页面后 发生
        /// </summary>
        [field: NonSerialized]
        public event CbPage PageAdded;

        /// <summary>
        /// 当一个页面被移除后发生(参数为页面的pageID)
        /// </summary>
        [field: NonSerialized]
        public event CbGeneric<int, bool> PageRemoved;

        /// <summary>
        /// 当一个Work被清空后发生
        /// </summary>
        [field: NonSerialized]
        public event CbGeneric WorkCleared;

        /// <summary>
        /// 当Work中的某个View被单击时发生
        /// </summary>
        [field: NonSerialized]
        public event CbView ViewClicked;

        #endregion

        #region IWorkInputs 成员

        public int Count
        {
            get { return viewPages.Count; }
        }

        /// <summary>
        /// -1 means no page is selected; it is the starting value and what Clear and OnWorkCleared
        /// reset to.
        /// </summary>
        int currentPageIndex = -1;
        public Page CurrentPage
        {
            get
            {
                Page p = null;
                // With no selection this returns null instead of indexing the list.
                if (currentPageIndex < 0)
                {
                    return p;
                }

                // There is no upper bound check, so this depends on currentPageIndex staying below
                // Count, which the removal paths keep by stepping it back.
                p = viewPages[currentPageIndex];
                return p;
            }
        }
        public int CurrentPageIndex
        {
            get { return this.currentPageIndex; }
            // Stores the value without range checks, events or updating currentPageIndex_Pre;
            // SetCurrentPage adds those.
            set
            {
                currentPageIndex = value;
            }
        }

        private bool landscape = true;//横向
        /// <summary>
        /// 纸张方向
        /// </summary>
        public bool Landscape
        {
            get { return landscape; }
            // Only stores the orientation; pages are not told about the change.
            set
            {
                if (landscape == value)
                {
                    return;
                }
                landscape = value;
            }
        }

        [NonSerialized]
        ICreator<string> viewIDCreator = new ViewIDCreator();
        [CapabilityAttribute]
        public ICreator<string> ViewIDCreator
        {
            get { return viewIDCreator; }
            set
            {
                // A null value is replaced by a fresh ViewIDCreator, and the one instance is
                // handed to every existing page so all pages draw view IDs from the same source.
                viewIDCreator = value == null ? new ViewIDCreator() : value;
                foreach (Page p in viewPages)
                {
                    p.ViewIDCreator = viewIDCreator;
                }
            }
        }

        [NonSerialized]
        ICreator<int> pageIDCreator;
        [CapabilityAttribute]
        public ICreator<int> PageIDCreator
        {
            get
            {
                // Created lazily from maxPageID, so a work whose creator was not kept still
                // continues from its highest known page ID; once created it is not re-seeded when
                // maxPageID later grows.
                if (this.pageIDCreator == null)
                {
                    this.pageIDCreator = new DefaultCreator(this.maxPageID);
                }
                return pageIDCreator;
            }
            set { pageIDCreator = value; }
        }


        /// <summary>
        /// Written by SetCurrentPage and OnCurrentPageIndexChanged just before they move the index,
        /// reset to -1 by both clear paths; Next, Prev and the removal paths leave it alone.
        /// </summary>
        private int currentPageIndex_Pre = -1;//记录上一条命令的currentPageIndex，以便恢复.
        public int PreCurrentPageIndex
        {
            get
            {
                return currentPageIndex_Pre;
            }
        }

        /// <summary>
        /// Default page area at the origin, 1160 by 820; NewPage(Page) copies it onto each new
        /// page.
        /// </summary>
        private Rectangle? viewBoundary = new Rectangle?(new Rectangle(0, 0, 1160, 820));
        public Rectangle? Boundary
        {
            get { return viewBoundary; }
            set
            {
                // Pushes the new boundary, including null, to every existing page.
                viewBoundary = value;
                foreach (Page p in viewPages)
                {
                    p.Boundary = value;
                }
            }
        }

        /// <summary>
        /// Each On* handler passes the same call on to this object after applying it, so
        /// IWorkInputs implementers can be chained; null ends the chain.
        /// </summary>
        private IWorkInputs workInputsCallback;
        /// <summary>
        /// InnerOriginator (Or Any IWorkInputs Implementer)
        /// </summary>
        [CapabilityAttribute]
        public IWorkInputs WorkInputsCallback
        {
            get { return workInputsCallback; }
            set { workInputsCallback = value; }
        }
        private Point backImageLocationInPage = new Point(0, 0);
        /// <summary>
        /// 背景图片在Page中的局部位置(为方便背景编辑)
        /// </summary>
        public Point BackImageLocationInPage
        {
            get { return backImageLocationInPage; }
            set
            {
                // Updates every existing page; NewPage() also copies it onto pages it creates, but
                // NewPage(Page) and OnPageAdded do not.
                backImageLocationInPage = value;
                foreach (Page page in viewPages)
                {
                    page.BackImageLocation = backImageLocationInPage;
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Work(ICreator<string> _viewIDCreator, ICreator<int> _pageIDCreator)
        {
            // Both creators are stored as given. A null page ID creator is filled in later by the
            // PageIDCreator getter, but a null view ID creator stays null until the ViewIDCreator
            // setter runs.
            this.viewIDCreator = _viewIDCreator;
            this.pageIDCreator = _pageIDCreator;
        }

        /// <summary>
        /// 为了被Clone后，再订阅View事件
        /// </summary>
        public void SubscribeViewEventInPage()
        {
            // Re-subscribes the views inside each page; page-level events to this Work are wired
            // separately by SubscribePageEvent.
            foreach (Page p in viewPages)
            {
                p.SubscribeAllViewsEvents();
            }
        }

        /// <summary>
        /// 订阅Work文件加载后的页面事件
        /// </summary>
        public void SubscribePageEvent()
        {
            // Uses += through SubscribeOnePage, so each call adds another set of handlers and
            // calling it twice relays every page event twice.
            foreach (Page p in viewPages)
            {
                this.SubscribeOnePage(p);
            }
        }

        /// <summary>
        /// 设置任意tag
        /// </summary>
        public void SetTag(int tagType, string tag)
        {
            // The true flag marks a local change; unlike OnTagChanged, nothing is forwarded to
            // WorkInputsCallback.
            this.tagDic.Add(tagType, tag);
            if (this.TagChanged != null)
            {
                this.TagChanged(this, tagType, tag, true);
            }
        }

        /// <summary>
        /// 获取任意tag
        /// </summary>
        public string GetTag(int tagType)
        {
            return this.tagDic.Get(tagType);
        }

        /// <summary>
        /// 新增一页
        /// </summary>
        public Page NewPage()
        {
            // The 0 given here is overwritten by NewPage(Page), which assigns the real ID.
            Page page = new Page(0, this.ViewIDCreator);
            page.BackImageLocation = backImageLocationInPage;
            this.NewPage(page);
            return page;
        }
        public void NewPage(Page page)
        {
            // Each new page takes the creator's next ID, which is also recorded as maxPageID; if
            // the creator returns 5, the page gets ID 5 and maxPageID becomes 5.
            this.maxPageID = this.PageIDCreator.Create();
            page.PageID = maxPageID;
            page.ViewIDCreator = this.viewIDCreator;
            page.Boundary = this.viewBoundary;
            // Subscribes first, then adds to the list and dictionary and selects the page, so by
            // the time PageAdded and then CurrentPageIndexChanged fire, the new page is already
            // current.
            this.SubscribeOnePage(page);
            this.viewPages.Add(page);
            this.viewPagesInDic.Add(page.PageID, page);
            // The new page, always last in the list, becomes current; currentPageIndex_Pre keeps
            // its old value.
            this.currentPageIndex = viewPages.Count - 1;
            if (this.PageAdded != null)
            {
                this.PageAdded(page, true);
            }
            if (this.CurrentPageIndexChanged != null)
            {
                this.CurrentPageIndexChanged(this.currentPageIndex, true);
            }
        }

        /// <summary>
        /// Wires each page event to an Inner handler on this Work with +=; this is the only place
        /// page events are connected, used by NewPage, SubscribePageEvent and OnPageAdded.
        /// </summary>
        private void SubscribeOnePage(Page page)
        {
            page.ViewAdded += new CbView(InnerPageViewAdded);
            page.PageCleared += new CbGeneric<int>(InnerPageCleared);
            page.ViewRemoved += new CbViewID(InnerPageViewRemoved);
            page.ViewTopStep += new CbViewID(InnerViewTopStep);
            page.ViewResized += new CbViewResized(InnerPageViewResized);
            page.PictureViewSetAsBackImage += new CbViewID(InnerPagePictureViewSetAsBackImage);
            page.ViewTopMost += new CbViewID(InnerPageViewTopMost);
            page.LineColorChanged += new CbGeneric<int, string, Color>(InnerLineColorChanged);
            page.ContentChanged += new CbGeneric<int, string, string>(InnerContentChanged);
            page.ViewsMoved += new CbViewsMoved(InnerViewsMoved);
            page.ViewBotMost += new CbViewID(InnerViewBotMost);
            page.LineWidthChanged += new CbGeneric<int, string, float>(InnerLineWidthChanged);
            page.TextFontChanged += new CbGeneric<int, string, TextFont>(InnerTextFontChanged);
            page.ViewBotStep += new CbViewID(InnerViewBotStep);
            page.ViewChanged += new CbGeneric<int>(InnerViewChanged);
            page.ViewRotated += new CbViewRotated(InnerViewRotated);
            page.LineDashChanged += new CbGeneric<int, string, bool>(InnerLineDashChanged);
            page.ViewClicked += new CbView(InnerViewClicked);
            page.FilledColorChanged += new CbGeneric<int, string, Color>(InnerFilledColorChanged);
        }
        /// <summary>
        /// Each Inner handler below passes its arguments unchanged to the matching delegate field
        /// inherited from PageEventBase, only when it has subscribers, so one listener on the Work
        /// hears every subscribed page.
        /// </summary>
        private void InnerPageCleared(int pageID)
        {
            if (this.pageCleared != null)
            {
                this.pageCleared(pageID);
            }
        }
        private void InnerViewChanged(int pageID)
        {
            if (this.viewChanged != null)
            {
                this.viewChanged(pageID);
            }
        }
        private void InnerLineWidthChanged(int pageID, string viewID, float lineWidth)
        {
            if (this.lineWidthChanged != null)
            {
                this.lineWidthChanged(pageID, viewID, lineWidth);
            }
        }
        private void InnerLineDashChanged(int pageID, string viewID, bool isDash)
        {
            if (this.lineDashChanged != null)
            {
                this.lineDashChanged(pageID, viewID, isDash);
            }
        }
        private void InnerLineColorChanged(int pageID, string viewID, Color color)
        {
            if (this.lineColorChanged != null)
            {
                this.lineColorChanged(pageID, viewID, color);
            }
        }
        private void InnerFilledColorChanged(int pageID, string viewID, Color color)
        {
            if (this.filledColorChanged != null)
            {
                this.filledColorChanged(pageID, viewID, color);
            }
        }
        private void InnerTextFontChanged(int pageID, string viewID, TextFont font)
        {
            if (this.textFontChanged != null)
            {
                this.textFontChanged(pageID, viewID, font);
            }
        }
        private void InnerContentChanged(int pageID, string viewID, string content)
        {
            if (this.contentChanged != null)
            {
                this.contentChanged(pageID, viewID, content);
            }
        }
        private void InnerViewTopStep(int pageID, string viewID)
        {
            if (this.viewTopStep != null)
            {
                this.viewTopStep(pageID, viewID);
            }
        }
        private void InnerViewRotated(int pageID, string viewID, RotateAngle angle)
        {
            if (this.viewRotated != null)
            {
                this.viewRotated(pageID, viewID, angle);
            }
        }
        private void InnerPagePictureViewSetAsBackImage(int pageID, string viewID)
        {
            if (this.pictureViewSetAsBackImage != null)
            {
                this.pictureViewSetAsBackImage(pageID, viewID);
            }
        }
        private void InnerPageViewTopMost(int pageID, string viewID)
        {
            if (this.viewTopMost != null)
            {
                this.viewTopMost(pageID, viewID);
            }
        }
        private void InnerPageViewRemoved(int pageID, string viewID)
        {
            if (this.viewRemoved != null)
            {
                this.viewRemoved(pageID, viewID);
            }
        }
        private void InnerViewsMoved(int pageID, List<String> viewIDs, int deltX, int deltY)
        {
            if (this.viewsMoved != null)
            {
                this.viewsMoved(pageID, viewIDs, deltX, deltY);
            }
        }
        private void InnerPageViewAdded(int pageID, IView view)
        {
            if (this.viewAdded != null)
            {
                this.viewAdded(pageID, view);
            }
        }
        private void InnerPageViewResized(int pageID, IResizeAction action, Point endPt)
        {
            if (this.viewResized != null)
            {
                this.viewResized(pageID, action, endPt);
            }
        }
        private void InnerViewBotStep(int pageID, string viewID)
        {
            if (this.viewBotStep != null)
            {
                this.viewBotStep(pageID, viewID);
            }
        }
        private void InnerViewBotMost(int pageID, string viewID)
        {
            if (this.viewBotMost != null)
            {
                this.viewBotMost(pageID, viewID);
            }
        }
        private void InnerViewClicked(int pageID, IView view)
        {
            // ViewClicked is the Work's own public event, unlike the inherited fields used by the
            // other Inner handlers.
            if (this.ViewClicked != null)
            {
                this.ViewClicked(pageID, view);
            }
        }
        /// <summary>
        /// 移除页面
        /// </summary>
        public void RemovePage(int pageID)
        {
            // An unknown page ID is ignored with no events.
            if (!this.viewPagesInDic.ContainsKey(pageID))
            {
                return;
            }
            // Refuses to remove the only page; OnPageRemoved has no such limit.
            if (this.viewPages.Count == 1)
            {
                return;
            }
            Page p = this.viewPagesInDic[pageID];
            int index = this.viewPages.IndexOf(p);

            this.viewPages.RemoveAt(index);
            this.viewPagesInDic.Remove(pageID);
            bool isCurrentPageIndexChanged = false;
            // Keeps the index on a valid page. With pages A,B,C and current 2: removing A (index
            // 0) gives current 1, still C; removing C leaves Count 2, so 2 >= 2 and current
            // becomes 1 (B); removing B gives 1 < 2, current 1, still C. Removing the current page
            // at a lower position keeps the number, so the next page becomes current and is
            // flagged as changed; removing a later page changes nothing.
            if (index < this.currentPageIndex || this.currentPageIndex >= this.viewPages.Count)
            {
                this.currentPageIndex--;
                isCurrentPageIndexChanged = true;
            }
            else if (index == this.currentPageIndex)
            {
                isCurrentPageIndexChanged = true;
            }
            // PageRemoved fires before CurrentPageIndexChanged, so removal listeners already see
            // the adjusted index.
            if (this.PageRemoved != null)
            {
                PageRemoved(pageID, true);
            }
            if (isCurrentPageIndexChanged)
            {
                if (this.CurrentPageIndexChanged != null)
                {
                    this.CurrentPageIndexChanged(this.currentPageIndex, true);
                }
            }
        }


        /// <summary>
        /// 设置当前活跃页码
        /// </summary>
        public void SetCurrentPage(int index)
        {
            // Out-of-range indexes throw; selecting the page that is already current returns
            // quietly with no event.
            if (index < 0 || index > viewPages.Count - 1)
            {
                throw new Exception("无效index");
            }
            if (index == this.currentPageIndex)
            {
                return;
            }
            // Saved so PreCurrentPageIndex reports the page selected before this change.
            this.currentPageIndex_Pre = currentPageIndex;
            this.CurrentPageIndex = index;
            if (this.CurrentPageIndexChanged != null)
            {
                this.CurrentPageIndexChanged(currentPageIndex, true);
            }
        }

        public Page GetPage(int index)
        {
            Page p = null;
            // Out of range returns null rather than throwing, unlike SetCurrentPage.
            if (index < 0 || index > viewPages.Count - 1)
            {
                return p;
            }
            p = viewPages[index];
            return p;
        }
        public void Next()
        {
            // At the last page, or with no pages (-1 >= -1), nothing changes and no event fires;
            // currentPageIndex_Pre is not updated.
            if (this.currentPageIndex >= (this.viewPages.Count - 1))
            {
                return;
            }
            this.currentPageIndex++;
            if (this.CurrentPageIndexChanged != null)
            {
                this.CurrentPageIndexChanged(this.currentPageIndex, true);
            }
        }
        public void Prev()
        {
            // At the first page or with no selection, nothing changes and no event fires.
            if (this.currentPageIndex <= 0)
            {
                return;
            }
            this.currentPageIndex--;
            if (this.CurrentPageIndexChanged != null)
            {
                this.CurrentPageIndexChanged(this.currentPageIndex, true);
            }
        }

        #endregion

        #region Clear

        public void Clear()
        {
            // Each page is disposed before the list and dictionary are emptied; tags, maxPageID
            // and the ID creators are kept, so later pages keep counting from the old IDs.
            foreach (Page p in viewPages)
            {
                p.Dispose();
            }
            viewPages.Clear();

            viewPagesInDic.Clear();

            // Both indexes go back to -1 so CurrentPage returns null until a page is added.
            this.currentPageIndex = -1;
            this.currentPageIndex_Pre = -1;

            if (this.WorkCleared != null)
            {
                this.WorkCleared();
            }
        }
        #endregion

        #region 序列化


        /// <summary>
        /// 保存到文件
        /// </summary>
        public void Save(string path)
        {
            // Writes this Work through ESBasic's SerializeHelper; the page event wiring has to be
            // rebuilt after reading it back.
            SerializeHelper.SaveToFile(this, path);
        }

        /// <summary>
        /// 从文件加载
        /// </summary>
        public static Work Load(string path)
        {
            // The result is cast to Work, so a file holding another type throws here; only page
            // events are re-subscribed, and view events inside pages need
            // SubscribeViewEventInPage.
            Work w = (Work)SerializeHelper.ReadFromFile(path);
            w.SubscribePageEvent();
            return w;
        }

        #endregion

        #region IWorkDispatcher

        /// <summary>
        /// Each content handler below follows three steps in order: apply the change to the page if
        /// its ID is known, raise ViewChangedPassive, then forward to workInputsCallback. An
        /// unknown ID skips only the first step.
        /// </summary>
        public void OnPageCleared(int pageID)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                // Page methods here and below are called with false, while the Work's own events
                // in these handlers also report false.
                this.viewPagesInDic[pageID].Clear(false);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnPageCleared(pageID);
            }
        }
        public void OnTagChanged(int tagType, string tag)
        {
            // Stores the tag and reports it with false but, unlike the content handlers, raises no
            // ViewChangedPassive.
            this.tagDic.Add(tagType, tag);
            if (this.TagChanged != null)
            {
                this.TagChanged(this, tagType, tag, false);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnTagChanged(tagType, tag);
            }
        }

        public void OnViewAdded(int pageID, IView view)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].OnNewView(view);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewAdded(pageID, view);
            }
        }
        public void OnViewRemoved(int pageID, string viewID)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].OnRemoveView(viewID);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewRemoved(pageID, viewID);
            }
        }
        public void OnViewsMoved(int pageID, List<string> viewIDs, int deltX, int deltY)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].OnMoveViews(viewIDs, deltX, deltY);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewsMoved(pageID, viewIDs, deltX, deltY);
            }
        }
        public void OnViewRotated(int pageID, string viewID, RotateAngle angle)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].RotateView(viewID, angle, false);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewRotated(pageID, viewID, angle);
            }
        }
        public void OnPictureViewSetAsBackImage(int pageID, string viewID)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].SetPictureViewAsBackImage(viewID, false);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnPictureViewSetAsBackImage(pageID, viewID);
            }
        }

        public void OnViewResized(int pageID, IResizeAction action, Point endPt)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].ResizeView(action, endPt, false);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewResized(pageID, action, endPt);
            }
        }
        public void OnViewTopMost(int pageID, string viewID)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].TopMost(viewID, false);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewTopMost(pageID, viewID);
            }
        }
        public void OnViewBotMost(int pageID, string viewID)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].BottomMost(viewID, false);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewBotMost(pageID, viewID);
            }
        }
        public void OnViewTopStep(int pageID, string viewID)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].TopStep(viewID, false);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewTopStep(pageID, viewID);
            }
        }
        public void OnViewBotStep(int pageID, string viewID)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                this.viewPagesInDic[pageID].BottomStep(viewID, false);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewBotStep(pageID, viewID);
            }
        }
        public void OnLineWidthChanged(int pageID, string viewID, float lineWith)
        {
            if (this.viewPagesInDic.ContainsKey(pageID))
            {
                // This handler checks the page ID first and skips a missing view, but still raises
                // ViewChangedPassive and forwards.
                IView v = this.viewPagesInDic[pageID].GetView(viewID);
                if (v != null)
                {
                    v.SetLineWidth(lineWith);
                }
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnLineWidthChanged(pageID, viewID, lineWith);
            }
        }
        public void OnLineDashChanged(int pageID, string viewID, bool isDash)
        {
            // From here on the handlers index the dictionary directly, so an unknown page ID
            // throws KeyNotFoundException before any event or forwarding; a missing view is
            // skipped the same way as above.
            IView v = this.viewPagesInDic[pageID].GetView(viewID);
            if (v != null)
            {
                v.SetLineDash(isDash);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnLineDashChanged(pageID, viewID, isDash);
            }
        }
        public void OnLineColorChanged(int pageID, string viewID, Color color)
        {
            IView v = this.viewPagesInDic[pageID].GetView(viewID);
            if (v != null)
            {
                v.SetLineColor(color);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnLineColorChanged(pageID, viewID, color);
            }
        }
        public void OnFilledColorChanged(int pageID, string viewID, Color color)
        {
            IView v = this.viewPagesInDic[pageID].GetView(viewID);
            if (v != null)
            {
                v.SetFilledColor(color);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnFilledColorChanged(pageID, viewID, color);
            }
        }
        public void OnTextFontChanged(int pageID, string viewID, TextFont t2)
        {
            IView v = this.viewPagesInDic[pageID].GetView(viewID);
            if (v != null)
            {
                v.SetTextFont(t2);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnTextFontChanged(pageID, viewID, t2);
            }
        }
        public void OnContentChanged(int pageID, string viewID, string t2)
        {
            IView v = this.viewPagesInDic[pageID].GetView(viewID);
            if (v != null)
            {
                v.SetContent(t2);
            }
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(pageID);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnContentChanged(pageID, viewID, t2);
            }
        }
        /// <summary>
        /// Same index adjustment as RemovePage, but it can remove the only page: with one page and
        /// current 0, Count becomes 0, 0 &gt;= 0 holds, and current drops to -1.
        /// </summary>
        public void OnPageRemoved(int pageID)
        {
            if (!this.viewPagesInDic.ContainsKey(pageID))
            {
                return;
            }
            Page p = this.viewPagesInDic[pageID];
            int index = this.viewPages.IndexOf(p);

            this.viewPages.RemoveAt(index);
            this.viewPagesInDic.Remove(pageID);
            bool isCurrentPageIndexChanged = false;
            if (index < this.currentPageIndex || this.currentPageIndex >= viewPages.Count)
            {
                this.currentPageIndex--;
                isCurrentPageIndexChanged = true;
            }
            else if (index == this.currentPageIndex)
            {
                isCurrentPageIndexChanged = true;
            }

            // PageRemoved reports false, while the following CurrentPageIndexChanged reports true;
            // workInputsCallback is told last.
            if (this.PageRemoved != null)
            {
                this.PageRemoved(pageID, false);
            }

            if (isCurrentPageIndexChanged)
            {
                if (this.CurrentPageIndexChanged != null)
                {
                    this.CurrentPageIndexChanged(this.currentPageIndex, true);
                }
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnPageRemoved(pageID);
            }
        }

        /// <summary>
        /// Keeps the incoming page's own ID instead of drawing from PageIDCreator, and does not set
        /// its boundary, background image location or ViewIDCreator. A duplicate ID throws at
        /// Dictionary.Add after the page is already subscribed and in the list.
        /// </summary>
        public void OnPageAdded(Page page)
        {
            this.SubscribeOnePage(page);
            this.viewPages.Add(page);
            this.viewPagesInDic.Add(page.PageID, page);
            this.currentPageIndex = viewPages.Count - 1;
            // Keeps maxPageID at the highest ID seen: at 3, an incoming 7 raises it to 7, while an
            // incoming 2 leaves it at 3.
            if (this.maxPageID < page.PageID)
            {
                this.maxPageID = page.PageID;
            }
            if (this.PageAdded != null)
            {
                this.PageAdded(page, false);
            }

            if (this.CurrentPageIndexChanged != null)
            {
                this.CurrentPageIndexChanged(this.currentPageIndex, false);
            }


            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnPageAdded(page);
            }
        }
        public void OnWorkCleared()
        {
            // Does the same as Clear and then forwards the clear to workInputsCallback.
            foreach (Page p in viewPages)
            {
                p.Dispose();
            }
            viewPages.Clear();
            viewPagesInDic.Clear();

            this.currentPageIndex = -1;
            this.currentPageIndex_Pre = -1;

            if (this.WorkCleared != null)
            {
                this.WorkCleared();
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnWorkCleared();
            }
        }
        public void OnCurrentPageIndexChanged(int index)
        {
            // Invalid or unchanged indexes are dropped silently and not forwarded, where
            // SetCurrentPage throws for an invalid one.
            if (index < 0 || index > viewPages.Count - 1 || index == this.currentPageIndex)
            {
                return;
            }
            this.currentPageIndex_Pre = this.currentPageIndex;
            this.currentPageIndex = index;
            if (this.CurrentPageIndexChanged != null)
            {
                this.CurrentPageIndexChanged(this.currentPageIndex, false);
            }
            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnCurrentPageIndexChanged(index);
            }
        }
        #endregion

    }
}
