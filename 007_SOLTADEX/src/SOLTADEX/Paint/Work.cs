/*
 * Holds an ordered list of pages, tracks which one is current, and relays changes both ways
 * between those pages and outside listeners. Active methods such as NewPage, RemovePage,
 * SetCurrentPage and SetTag change local state and raise events with true. The On* methods apply a
 * change that arrived from elsewhere, raise events with false or the passive view events, and
 * then, unless they returned early, pass the same call on to WorkInputsCallback. Each page's own
 * events are subscribed through SubscribeAnyPageEvent and re-raised with the same arguments
 * through the base class's delegates, or through ViewClicked's own field. The pages list and the
 * pageIndice dictionary must stay in step, because lookups by page ID use the dictionary while
 * current-page logic uses list positions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Annotations;
using ESBasic;
using ESBasic.Loggers;
using ESBasic.ObjectManagement;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Helpers;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 一副作品，由若干页组成
    /// </summary>
    [Serializable]
    public class Work : PageEventBase, IWork,IWorkInputs
    {
       
        /// <summary>
        /// Ordered by display position; CurrentPageIndex, SetCurrentPage, Next and Prev all work on
        /// positions in this list, not on PageID values.
        /// </summary>
        List<Page> pages= new List<Page>();//当前所有的页
        /// <summary>
        /// 当前所有的页
        /// </summary>
        public List<Page> Pages
        {
            // Replacing the list rebuilds pageIndice from it so both stay in step. PageIDs in the
            // new list must be distinct, because Dictionary.Add throws on a repeated key.
            // Assigning null clears the index and leaves pages null.
            set 
            {
                this.pages = value;
                this.pageIndice.Clear();
                if (this.pages != null)
                {
                    foreach (Page page in this.pages)
                    {
                        this.pageIndice.Add(page.PageID, page);
                    }
                }
            }
            get { return this.pages; }
        }
        /// <summary>
        /// Maps PageID to Page for RemovePage and the On* methods; every add or remove on pages is
        /// mirrored here.
        /// </summary>
        IDictionary<int, Page> pageIndice = new Dictionary<int, Page>();//索引

        /// <summary>
        /// Tag values keyed by tag type, written by SetTag and OnTagChanged and read by GetTag;
        /// unlike the NonSerialized fields, it is saved with the Work.
        /// </summary>
        SafeDictionary<int, string> tagManager = new SafeDictionary<int, string>();
        public SafeDictionary<int, string> TagManager
        {
            set { this.tagManager = value; }
            get { return this.tagManager; }
        }

        /// <summary>
        /// NonSerialized, so whatever is stored here is not written by Save.
        /// </summary>
        [NonSerialized]
        private Object nonSerlizedTag = null;//非序列化对象。可以保存一些游离性的数据，比如页面切换动画效果之类的
        [GuardedMember]
        public Object NonSerializedTag 
        {
            set { this.nonSerlizedTag = value; }
            get { return this.nonSerlizedTag; }
        }

        /// <summary>
        /// 返回最大的页码
        /// </summary>
        public int MaxPageID
        {
            // Scans every page and keeps the largest PageID, starting from 0. IDs 3, 7 and 5 give
            // 7, an empty list gives 0, and negative IDs never raise the result above 0. OnNewPage
            // adds 1 to this to number a new page.
            get 
            {
                int max = 0;

                foreach (Page page in this.pages)
                {
                    int temp = page.PageID;
                    if (page.PageID > max)
                    {
                        max = temp;
                    }
                }

                return max;
            }
        }

        string name = "";
        public string Name
        {
            set { this.name = value; }
            get { return this.name; }
        }

        #region 事件


        /// <summary>
        /// Each event below keeps its handlers in a NonSerialized field through explicit add and
        /// remove accessors, so subscriptions are not saved with the Work and have to be made again
        /// on a loaded one.
        /// </summary>
        [NonSerialized]
        private CbGeneric<int, List<String>> viewChangedPassive; //view改变了。传递的参数分别是pageID和viewIDs
        public event CbGeneric<int, List<String>> ViewChangedPassive
        {
            add
            {
                this.viewChangedPassive = (CbGeneric<int, List<String>>)Delegate.Combine(this.viewChangedPassive, value);
            }
            remove
            {
                this.viewChangedPassive = (CbGeneric<int, List<String>>)Delegate.Remove(this.viewChangedPassive, value);
            }
        }

        [NonSerialized]
        private CbGeneric<int, string> viewRemovedPassive;//int pageID,string viewID
        public event CbGeneric<int, string> ViewRemovedPassive
        {
            add
            {
                this.viewRemovedPassive = (CbGeneric<int, string>)Delegate.Combine(this.viewRemovedPassive, value);
            }
            remove
            {
                this.viewRemovedPassive = (CbGeneric<int, string>)Delegate.Remove(this.viewRemovedPassive, value);
            }
        }

        /// <summary>
        /// The bool is true when SetTag raised the event and false when OnTagChanged did.
        /// </summary>
        [NonSerialized]
        private CbGeneric<IWork, int, String, bool> tagChanged;//标记tag改变了。参数分别为work,tagType和标记值.bool表示是否是主动修改tag的
        public event CbGeneric<IWork, int, String, bool> TagChanged
        {
            add
            {
                this.tagChanged = (CbGeneric<IWork, int, String, bool>)Delegate.Combine(this.tagChanged, value);
            }
            remove
            {
                this.tagChanged = (CbGeneric<IWork, int, String, bool>)Delegate.Remove(this.tagChanged, value);
            }
        }

 
        /// <summary>
        /// Raised with the new list position. SetCurrentPage, Next, Prev, RemovePage and
        /// OnPageRemoved pass true; OnCurrentPageIndexChanged passes false.
        /// </summary>
        [NonSerialized]
        private CbGeneric<int, bool> currentPageIndexChanged; //PageIndex改变了 int pageIndex,bool isSpring表示是否是主动触发的。最终向外传播
        public event CbGeneric<int, bool> CurrentPageIndexChanged
        {
            add
            {
                this.currentPageIndexChanged = (CbGeneric<int, bool>)Delegate.Combine(this.currentPageIndexChanged, value);
            }
            remove
            {
                this.currentPageIndexChanged = (CbGeneric<int, bool>)Delegate.Remove(this.currentPageIndexChanged, value);
            }
        }
        /// <summary>
        /// Raised with true by NewPage through OnNewPage, and with false by OnPageAdded.
        /// </summary>
        [NonSerialized]
        CbPage pageAdded; //Page添加了 Page,bool表示是否是主动触发的。最终向外传播
        public event CbPage PageAdded
        {
            add
            {
                this.pageAdded += value;
            }
            remove
            {
                this.pageAdded -= value;
            }
        }
        [NonSerialized]
        private CbGeneric<int, bool> pageRemoved;//页被移除 pageID,bool是否是主动移除的。最终向外传播
        public event CbGeneric<int,bool> PageRemoved
        {
            add
            {
                this.pageRemoved = (CbGeneric<int, bool>)Delegate.Combine(this.pageRemoved, value);
            }
            remove
            {
                this.pageRemoved = (CbGeneric<int, bool>)Delegate.Remove(this.pageRemoved, value);
            }
        }
        /// <summary>
        /// Raised by Clear when springEvent is true and always by OnWorkCleared, in both cases
        /// after every page has been disposed and removed.
        /// </summary>
        [NonSerialized]
        private CbGeneric workCleared;//本WorkID内所有的页都被清空了（并非删除了）。最终向外传播
        public event CbGeneric WorkCleared
        {
            add
            {
                this.workCleared = (CbGeneric)Delegate.Combine(this.workCleared, value);
            }
            remove
            {
                this.workCleared = (CbGeneric)Delegate.Remove(this.workCleared, value);
            }
        }
        [NonSerialized]
        CbView viewClicked;
        /// <summary>
        /// 当工作目录中的某页中的某个View被点击时激发
        /// </summary>
        public event CbView ViewClicked
        {
            add
            {
                this.viewClicked += value;
            }
            remove
            {
                this.viewClicked -= value;
            }
        }
      
       #endregion

        /// <summary>
        /// 页的数量
        /// </summary>
        public int PageCount
        {
            get { return this.pages.Count; }
        }

        /// <summary>
        /// 当前的页对象
        /// </summary>
        public Page CurrentPage
        {
            // A current index of -1 means no page is selected and gives null; any other value is
            // used as a list position as stored.
            get
            {
                if (this.currentPageIndex < 0)
                {
                    return null;
                }
                else
                {
                    return this.pages[this.currentPageIndex];
                }
            }
        }

        /// <summary>
        /// -1 until a page is selected, and reset to -1 by Clear and OnWorkCleared.
        /// </summary>
        int currentPageIndex=-1;
        /// <summary>
        /// 当前页的索引。这个属性经常要用到
        /// </summary>
        public int CurrentPageIndex
        {
            // Stores the value without a range check, without raising CurrentPageIndexChanged and
            // without updating PreCurrentPageIndex; SetCurrentPage performs those steps.
            set 
            {
                this.currentPageIndex = value;
            }
            get { return this.currentPageIndex; }
        }
       
        bool landscape = true;
        /// <summary>
        /// 是否是横向显示的
        /// </summary>
        public bool Landscape
        {
            set
            {
                // Setting the same value returns early; otherwise only the flag changes, and pages
                // are not updated.
                if (value == this.landscape)
                {
                    return ;
                }
                this.landscape = value;
            }
            get { return this.landscape; }
        }

        /// <summary>
        /// The same instance is handed to every page by the setter below and by OnNewPage.
        /// </summary>
        [NonSerialized]
        private ICreator<String> viewIDCreator = new ViewIDCreator();
        /// <summary>
        /// 创建ViewID的对象
        /// </summary>
        [GuardedMember]
        public ICreator<String> ViewIDCreator
        {
            // A null value is replaced with a new ViewIDCreator, and the result is pushed to each
            // existing page so the pages and the Work hold the same creator.
            set
            {
                this.viewIDCreator = value ?? (new ViewIDCreator());
                foreach (Page page in this.pages)
                {
                    page.ViewIDCreator = this.viewIDCreator;
                }
            }
            get { return this.viewIDCreator; }
        }

        /// <summary>
        /// Left null by the parameterless constructor; the getter then builds one on first use.
        /// </summary>
        [NonSerialized]
        private ICreator<int> pageIDCreator;//创建PageID的对象
        /// <summary>
        /// 创建PageID的对象
        /// </summary>
        [GuardedMember]
        public ICreator<int> PageIDCreator
        {
            set { this.pageIDCreator = value; }
            // Creates a DefaultCreator seeded with MaxPageID at the moment of first access.
            // OnNewPage numbers pages from MaxPageID itself and does not consult this creator.
            get 
            {
                if (this.pageIDCreator == null)
                {
                    this.pageIDCreator = new DefaultCreator(this.MaxPageID);
                }
                return this.pageIDCreator;
            }
        }

        /// <summary>
        /// Set from the old CurrentPageIndex only by SetCurrentPage and OnCurrentPageIndexChanged.
        /// Next, Prev, RemovePage and OnPageRemoved leave it unchanged; Clear and OnWorkCleared
        /// reset it to -1.
        /// </summary>
        int pre_currentPageIndex = -1;//前一个currentPageIndex
        /// <summary>
        /// 前一个currentPageIndex
        /// </summary>
        public int PreCurrentPageIndex
        {
            get { return this.pre_currentPageIndex; }
        }

        /// <summary>
        /// Default page bounds that OnNewPage gives to each new page; the setter also pushes a new
        /// value, including null, to every existing page.
        /// </summary>
        Rectangle? boundary = new Rectangle(0, 0, 1160, 820);//页面大小
        /// <summary>
        /// 页面大小
        /// </summary>
        public Rectangle? Boundary
        {
            set
            {
                this.boundary = value;

                foreach (Page page in this.pages)
                {
                    page.Boundary = value;
                }
             }
            get { return this.boundary; }
        }
        /// <summary>
        /// Next IWorkInputs in a chain. Each On* method that does not return early calls the same
        /// method on this object, when it is set, after applying the change locally.
        /// </summary>
        IWorkInputs workInputsCallback;
        /// <summary>
        /// IWork向外部暴露的接口
        /// </summary>
        [GuardedMember]
        public IWorkInputs WorkInputsCallback
        {
            set { this.workInputsCallback = value; }
            get { return this.workInputsCallback; }
        } 

        Point backImageLocationInPage = new Point(0,0);//后景图片在当前页的位置
        /// <summary>
        /// 后景图片在所有页的位置
        /// </summary>
        public Point BackImageLocationInPage
        {
            // Copies the new location to BackImageLocation on every existing page; NewPage gives
            // each new page the same value.
            set
            {
                this.backImageLocationInPage = value;
                foreach (Page page in this.pages)
                {
                    page.BackImageLocation = this.backImageLocationInPage;
                }
            }
            get { return this.backImageLocationInPage; }
        }

        /// <summary>
        /// Leaves pageIDCreator null so PageIDCreator creates one lazily; viewIDCreator keeps its
        /// field initializer.
        /// </summary>
        public Work()
        {
        }

        /// <summary>
        /// Stores both creators as given, replacing the default ViewIDCreator; unlike the
        /// ViewIDCreator setter, it does not replace a null argument.
        /// </summary>
        public Work(ICreator<String> _viewIDCreator, ICreator<int> _pageIDCreator)
        {
            this.viewIDCreator = _viewIDCreator;
            this.pageIDCreator = _pageIDCreator;
        }

        /// <summary>
        /// 订阅页面内部的消息！
        /// </summary>
        public void SubscribeViewEventInPage()
        {
            // Asks each page to subscribe to its own views' events; Load does not call this, only
            // SubscribePageEvent.
            foreach(Page page in this.pages)
            {
                page.SubscribeAllViewsEvents();
            }
        }

        /// <summary>
        /// Load calls this on the deserialized Work. Each call adds another set of handlers, so
        /// running it twice on the same pages makes every page event forward twice.
        /// </summary>
        public void SubscribePageEvent()
        {
            foreach (Page page in this.pages)
            {
                this.SubscribeAnyPageEvent(page);
            }
        }

        #region IWork

        /// <summary>
        /// 设置标记
        /// </summary>
        /// <param name="tagType">标记类型</param>
        /// <param name="tag">标记</param>
        public void SetTag(int tagType, string tag)
        {
            // The tag is stored before TagChanged is raised with true, so handlers that call
            // GetTag see the new value. Unlike OnTagChanged, this does not notify the outside
            // chain.
            this.tagManager.Add(tagType, tag);
            if (this.tagChanged != null)
            {
                this.tagChanged(this, tagType,tag,true);
            }
        }

        /// <summary>
        /// 返回某种类型的标记
        /// </summary>
        /// <param name="tagType">标记类型</param>
        public string GetTag(int tagType)
        {
            return this.tagManager.Get(tagType);
        }

        #endregion

       /// <summary>
        /// 新建一个页
        /// </summary>
        public Page NewPage(bool springEvent = true)
        {
            // The PageID given to the constructor is replaced in OnNewPage by MaxPageID + 1.
            Page result = new Page(0, this.ViewIDCreator);
            result.BackImageLocation = this.backImageLocationInPage;
            // Pass springEvent false to add a page without raising PageAdded.
            this.OnNewPage(result, springEvent);
        
            return result;
        }

        /// <summary>
        /// Shared setup for a page created here: it copies the Work's creator and boundary, numbers
        /// the page, wires its events, then adds it to both the list and the index.
        /// </summary>
        void OnNewPage(Page newPage, bool springEvent=true)
        {
            newPage.ViewIDCreator = this.viewIDCreator;
            newPage.Boundary = this.boundary;//将工作目录的属性赋值给page
            // Example: existing IDs 1, 2 and 5 give the new page ID 6; with no pages the first ID
            // is 1. This must run before the index Add below, which uses the ID as its key.
            newPage.PageID = this.MaxPageID + 1;

            // Subscribed before PageAdded is raised, so anything a PageAdded handler does to the
            // page is already forwarded.
            this.SubscribeAnyPageEvent(newPage);

            // Appended at the end, so the new page's list position is PageCount - 1;
            // CurrentPageIndex is not changed.
            this.pages.Add(newPage);
            this.pageIndice.Add(newPage.PageID, newPage);

            if (springEvent && this.pageAdded != null)
            {
                this.pageAdded(newPage, true);
            }
        }

        /// <summary>
        /// 监听任何Page的事件
        /// </summary>
        void SubscribeAnyPageEvent(Page page)
        {
            // Each line adds one handler that re-raises the page's event from this Work with the
            // same arguments; nothing in this class removes them.
            page.PageCleared += new CbGeneric<int>(this.page_PageCleared);
            page.ViewChanged += new CbGeneric<int>(this.page_ViewChanged);
            page.ViewResized += new CbViewResized(this.page_ViewResized);
            page.ViewsMoved += new CbViewsMoved(this.page_ViewsMoved);
            page.ViewBotStep += new CbViewID(this.page_ViewBotStep);
            page.ViewRemoved += new CbViewID(this.page_ViewRemoved);
            page.ViewBotMost += new CbViewID(this.page_ViewBotMost);
            page.ViewTopStep += new CbViewID(this.page_ViewTopStep);
            page.ViewTopMost += new CbViewID(this.page_ViewTopMost);
            page.ViewAdded+= new CbView(this.page_ViewAdded);
            page.ViewRotated += new CbViewRotated(this.page_ViewRotated);
            page.PictureViewSetAsBackImage += new CbViewID(this.page_PictureViewSetAsBackImage);
            page.ContentChanged += new CbGeneric<int, string, string>(this.page_ContentChanged);
            page.TextFontChanged += new CbGeneric<int, string, TextFont>(this.page_TextFontChanged);
            page.FilledColorChanged += new CbGeneric<int, string, Color>(this.page_FilledColorChanged);
            page.LineColorChanged += new CbGeneric<int, string, System.Drawing.Color>(this.page_LineColorChanged);
            page.LineWidthChanged += new CbGeneric<int, string, float>(this.page_LineWidthChanged);
            page.LineDashChanged += new CbGeneric<int, string, bool>(this.page_LineDashChanged);
            page.ViewClicked += new CbView(this.page_ViewClicked);
        }

        #region 页面事件转发

        /// <summary>
        /// The handlers in this region each check the matching delegate for null and pass the
        /// page's arguments straight on, adding no state of their own.
        /// </summary>
        void page_PageCleared(int pageID)
        {
            if (this.pageCleared != null)
            {
                this.pageCleared(pageID);
            }
        }

        void page_ViewChanged(int pageID)
        {
            if (this.viewChanged != null)
            {
                this.viewChanged(pageID);
            }
        }

        void page_LineWidthChanged(int pageID, String viewID, float lineWidth)
        {
            if (this.lineWidthChanged != null)
            {
                this.lineWidthChanged(pageID, viewID, lineWidth);
            }
        }

        void page_LineDashChanged(int pageID, String viewID, bool isDash)
        {
            if (this.lineDashChanged != null)
            {
                this.lineDashChanged(pageID, viewID, isDash);
            }
        }

        void page_LineColorChanged(int pageID, String viewID, Color color)
        {
            if (this.lineColorChanged != null)
            {
                this.lineColorChanged(pageID, viewID, color);
            }
        }

        void page_FilledColorChanged(int pageID, String viewID, Color color)
        {
            if (this.filledColorChanged != null)
            {
                this.filledColorChanged(pageID, viewID, color);
            }
        }

        void page_TextFontChanged(int pageID, String viewID, TextFont font)
        {
            if (this.textFontChanged != null)
            {
                this.textFontChanged(pageID, viewID, font);
            }
        }

        void page_ContentChanged(int pageID, String viewID, String content)
        {
            if (this.contentChanged != null)
            {
                this.contentChanged(pageID, viewID, content);
            }
        }

        void page_ViewTopStep(int pageID, string viewID)
        {
            if (this.viewTopStep != null)
            {
                this.viewTopStep(pageID, viewID);
            }
        }

        void page_ViewRotated(int pageID, string viewID, RotateAngle angle)
        {
            if (this.viewRotated != null)
            {
                this.viewRotated(pageID, viewID, angle);
            }
        }

        void page_PictureViewSetAsBackImage(int pageID, string viewID)
        {
            if (this.pictureViewSetAsBackImage != null)
            {
                this.pictureViewSetAsBackImage(pageID, viewID);
            }
        }

        void page_ViewTopMost(int pageID, string viewID)
        {
            if (this.viewTopMost != null)
            {
                this.viewTopMost(pageID, viewID);
            }
        }

        void page_ViewRemoved(int pageID, string viewID)
        {
            if (this.viewRemoved != null)
            {
                this.viewRemoved(pageID, viewID);
            }
        }

        void page_ViewsMoved(int pageID, List<string> viewIDs, int deltX, int deltY)
        {
            if (this.viewsMoved != null)
            {
                this.viewsMoved(pageID, viewIDs, deltX, deltY);
            }
        }

        void page_ViewAdded(int pageID, IView view)
        {
            if (this.viewAdded != null)
            {
                this.viewAdded(pageID, view);
            }
        }

        void page_ViewResized(int pageID, IResizeAction action, Point endPt)
        {
            if (this.viewResized != null)
            {
                this.viewResized(pageID, action, endPt);
            }
        }

        void page_ViewBotStep(int pageID, string viewID)
        {
            if (this.viewBotStep != null)
            {
                this.viewBotStep(pageID, viewID);
            }
        }

        void page_ViewBotMost(int pageID, string viewID)
        {
            if (this.viewBotMost != null)
            {
                this.viewBotMost(pageID, viewID);
            }
        }

        void page_ViewClicked(int pageID, IView view)
        {
            if (this.viewClicked != null)
            {
                this.viewClicked(pageID, view);
            }
        }

        #endregion

        /// <summary>
        /// 移除指定的pageID对应的页，如果此时不止一页，则当前页也将发生改变
        /// </summary>
        /// <param name="pageID">页ID</param>
        public void RemovePage(int pageID)
        {
            // Unknown IDs are ignored silently.
            if (!this.pageIndice.ContainsKey(pageID))
            {
                return;
            }

            // Refuses to remove the last page, so this method never leaves the Work empty;
            // OnPageRemoved has no such guard.
            if (this.pages.Count == 1)//只剩一页不让移除
            {
                return;
            }

            // The list position is looked up from the Page object because the current index is a
            // position, not an ID.
            Page page = this.pageIndice[pageID];
            int index = this.pages.IndexOf(page);
            this.pages.RemoveAt(index);
            this.pageIndice.Remove(pageID);
          
            // The flag records whether the current page's position or identity changed, and it
            // decides whether CurrentPageIndexChanged is raised below.
            bool delegateCurrentIndex = index == this.currentPageIndex;
            // Removing a page before the current one shifts the current page down one place. With
            // 4 pages and current index 2, removing index 1 makes the index 1, still the same
            // page.
            if (index < this.currentPageIndex)
            {
                this.currentPageIndex--;
                delegateCurrentIndex = true;
            }
            // Removing the current last page moves the selection back. With 4 pages and current
            // index 3, removing index 3 leaves 3 pages and the index becomes 2. Removing a current
            // page in the middle keeps the index, which then points at the following page.
            if (this.currentPageIndex >= this.pages.Count)
            {
                this.currentPageIndex--;
                delegateCurrentIndex = true;
            }
            // PageRemoved is raised after the index has been adjusted but before
            // CurrentPageIndexChanged.
            if (this.pageRemoved != null)
            {
                this.pageRemoved(pageID, true);
            }
            if (delegateCurrentIndex && this.currentPageIndexChanged != null)
            {
                this.currentPageIndexChanged(this.currentPageIndex, true);
            }
        }
      
        /// <summary>
        /// 设置当前页
        /// </summary>
        /// <param name="index">页面索引</param>
        /// <param name="springEvent">是否触发事件</param>
        public void SetCurrentPage(int index, bool springEvent=true)
        {
            // Out-of-range indexes throw here, whereas GetPage returns null and
            // OnCurrentPageIndexChanged returns quietly for the same input.
            if (index<0)
            {
                throw new Exception("页面索引不能小于0");
            }

            if (index > this.pages.Count - 1)
            {
                throw new Exception("页面索引不能大于页面个数");
            }

            // Selecting the current page again does nothing: no event is raised and
            // PreCurrentPageIndex keeps its value.
            if (index == this.currentPageIndex)
            {
                return;
            }

            // The old index is saved first so PreCurrentPageIndex names the page left behind, for
            // example 0 after moving from 0 to 2.
            this.pre_currentPageIndex = this.currentPageIndex;
            this.currentPageIndex = index;
            if (springEvent && this.currentPageIndexChanged != null)
            {
                this.currentPageIndexChanged(this.currentPageIndex, true);
            }
        }

        /// <summary>
        /// 获取某个索引的Page
        /// </summary>
        /// <param name="index">页面索引</param>
        public Page GetPage(int index)
        {
            // Returns null rather than throwing for any position outside 0 to PageCount - 1.
            if (index < 0 || index > this.pages.Count - 1)
            {
                return null;
            }

            return this.pages[index];
        }

        /// <summary>
        /// 跳转到下一页
        /// </summary>
        public void Next()
        {
            // Stays put on the last page. From -1 with pages present it moves to 0; with no pages
            // the check -1 >= -1 returns. PreCurrentPageIndex is not updated.
            if (this.currentPageIndex >= this.pages.Count - 1)
            {
                return; 
            }
            this.currentPageIndex++;
            if (this.currentPageIndexChanged != null)
            {
                this.currentPageIndexChanged(this.currentPageIndex,true);
            }
        }

        /// <summary>
        /// 跳转到上一页
        /// </summary>
        public void Prev()
        {
            // Stops at position 0; from -1 it also returns, so Prev never selects a page when none
            // is current.
            if(this.currentPageIndex<=0)
            {
                return;
            }

            this.currentPageIndex--;

            if (this.currentPageIndexChanged != null)
            {
                this.currentPageIndexChanged(this.currentPageIndex,true);
            }
        }

        /// <summary>
        /// 清空一个工作目录
        /// </summary>
        public void Clear(bool springEvent=true)
        {
            // Order: the selection is reset, each page is disposed, the list and index are emptied
            // together, and only then is WorkCleared raised.
            this.currentPageIndex = -1;
            foreach(Page page in this.pages)
            {
                page.Dispose();
            }
            this.pages.Clear();
            this.pageIndice.Clear();
            this.pre_currentPageIndex = -1;
            
            if (springEvent && this.workCleared!=null)
            {
                this.workCleared();
            }
         }
       
        /// <summary>
        /// 将当前工作目录保存到文件
        /// </summary>
        /// <param name="path">文件路径</param>
        public void Save(string path)
        {
            // Saves the whole object graph through SerializeHelper. Fields marked NonSerialized,
            // including the event handlers, both creators and NonSerializedTag, are not written.
            SerializeHelper.SaveToFile(this, path);
        }

        /// <summary>
        /// 加载一个Work对象
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Work Load(string path)
        {
            // The cast throws if the file holds an object of another type.
            Work data = (Work)SerializeHelper.ReadFromFile(path);
            // Reconnects each loaded page's events to the loaded Work; the pages' view events and
            // outside subscribers to this Work's events are not restored here.
            data.SubscribePageEvent();

            return data;
        }

        #region 外部事件监听

        /// <summary>
        /// The On* methods in this region handle changes that came from elsewhere. Each applies the
        /// change to the matching page, passing false where the page method takes a flag, then
        /// raises this Work's events and forwards to WorkInputsCallback. Here a page missing from
        /// the index is skipped, but the event and the forwarding still run.
        /// </summary>
        public void OnPageCleared(int pageID)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                this.pageIndice[pageID].Clear(false);
            }

            // ViewRemovedPassive receives null as the view ID when a whole page is cleared.
            if (this.viewRemovedPassive != null)
            {
                this.viewRemovedPassive(pageID, null);
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnPageCleared(pageID);
            }
        }


        /// <summary>
        /// 修改Tag
        /// </summary>
        /// <param name="tagType"></param>
        /// <param name="tag"></param>
        public void OnTagChanged(int tagType, string tag)
        {
            // Same store-then-notify order as SetTag, but TagChanged gets false and the change is
            // forwarded.
            this.tagManager.Add(tagType, tag);
            if (this.tagChanged != null)
            {
                this.tagChanged(this, tagType,tag,false);
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnTagChanged(tagType,tag);
            }
        }


        /// <summary>
        /// 添加了一个View
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="view"></param>
        public void OnViewAdded(int pageID, IView view)
        {
            // If the page is missing, the view is only passed on; ViewChangedPassive still reports
            // its ID.
            if (this.pageIndice.ContainsKey(pageID))
            {
                this.pageIndice[pageID].OnNewView(view);
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { view.ID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewAdded(pageID, view);
            }
        }

        /// <summary>
        /// 移除了一个View
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewRemoved(int pageID, string viewID)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                this.pageIndice[pageID].OnRemoveView(viewID);
            }
            if (this.viewRemovedPassive!=null)
            {
                this.viewRemovedPassive(pageID, viewID);
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewRemoved(pageID, viewID);
            }
        }

        /// <summary>
        /// 多个IView移动（被动触发）
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewIDs"></param>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public void OnViewsMoved(int pageID, List<string> viewIDs, int deltX, int deltY)
        {
            // viewIDs is passed as the same list object to the page, to ViewChangedPassive and to
            // the callback.
            if (this.pageIndice.ContainsKey(pageID))
            {
                this.pageIndice[pageID].OnMoveViews(viewIDs, deltX, deltY);
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, viewIDs);
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewsMoved(pageID, viewIDs, deltX, deltY);
            }
        }
       
        /// <summary>
        /// 页面中的某个View被旋转了（被动方法）
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        /// <param name="angle"></param>
        public void OnViewRotated(int pageID, string viewID, RotateAngle angle)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                // The last argument, false, is passed to the page's method, as in the other
                // passive view operations below.
                this.pageIndice[pageID].RotateView(viewID, angle,false);
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewRotated(pageID,viewID,angle);
            }
        }

        /// <summary>
        /// 某个PictureView被设置为后景（被动方法）
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnPictureViewSetAsBackImage(int pageID, string viewID)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                this.pageIndice[pageID].SetPictureViewAsBackImage(viewID, false);
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnPictureViewSetAsBackImage(pageID, viewID);
            }
        }

        /// <summary>
        /// 页面中的某个View被改变了大小（被动方法）
        /// </summary>
        /// <param name="pageID">页的ID</param>
        /// <param name="action">改变大小的动作</param>
        /// <param name="endPt">终点</param>
        public void OnViewResized(int pageID, IResizeAction action, Point endPt)
        {
            // Stays null when the page is unknown, in which case ViewChangedPassive receives a
            // list holding null.
            string dstViewID = null;
            if (this.pageIndice.ContainsKey(pageID))
            {
                dstViewID = this.pageIndice[pageID].ResizeView(action, endPt, false);
                // A null result from ResizeView ends the call early: no passive event is raised
                // and nothing is forwarded.
                if (dstViewID == null)
                {
                    return;
                }
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { dstViewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewResized(pageID, action, endPt);
            }
        }
      
        /// <summary>
        /// 某个Page中的某个View被放到前面
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewTopMost(int pageID, string viewID)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                this.pageIndice[pageID].TopMost(viewID, false);
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewTopMost(pageID, viewID);
            }
        }
      
        /// <summary>
        /// 页面中的某个View被放到后面
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewBotMost(int pageID, string viewID)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                this.pageIndice[pageID].BottomMost(viewID, false);
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewBotMost(pageID, viewID);
            }
        }
    
        /// <summary>
        /// 某个Page中的某个View上移一层
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewTopStep(int pageID, string viewID)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                this.pageIndice[pageID].TopStep(viewID, false);
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewTopStep(pageID, viewID);
            }
        }
  
        /// <summary>
        /// 某个Page中的某个View下移一层
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewBotStep(int pageID, string viewID)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                this.pageIndice[pageID].BottomStep(viewID, false);
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnViewBotStep(pageID, viewID);
            }
        }

        /// <summary>
        /// This and the five handlers after it look the view up by ID and set one property directly
        /// on it. A missing page or view skips that step, but the passive event and the forwarding
        /// still happen.
        /// </summary>
        public void OnLineWidthChanged(int pageID, String viewID, float lineWith)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                var drawView = this.pageIndice[pageID].GetView(viewID);

                if (drawView != null)
                {
                    drawView.SetLineWidth(lineWith);
                }
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnLineWidthChanged(pageID, viewID, lineWith);
            }
        }

        public void OnLineDashChanged(int pageID, String viewID, bool isDash)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                var drawView = this.pageIndice[pageID].GetView(viewID);

                if (drawView != null)
                {
                    drawView.SetLineDash(isDash);
                }
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnLineDashChanged(pageID, viewID, isDash);
            }
        }
        
        public void OnLineColorChanged(int pageID, String viewID, System.Drawing.Color color)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                var drawView = this.pageIndice[pageID].GetView(viewID);

                if (drawView != null)
                {
                    drawView.SetLineColor(color);
                }
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnLineColorChanged(pageID, viewID, color);
            }
        }

        public void OnFilledColorChanged(int pageID, String viewID, Color color)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                var drawView = this.pageIndice[pageID].GetView(viewID);

                if (drawView != null)
                {
                    drawView.SetFilledColor(color);
                }
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnFilledColorChanged(pageID, viewID, color);
            }
        }

        public void OnTextFontChanged(int pageID, String viewID, TextFont t2)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                var drawView = this.pageIndice[pageID].GetView(viewID);

                if (drawView != null)
                {
                    drawView.SetTextFont(t2);
                }
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnTextFontChanged(pageID, viewID, t2);
            }
        }

        public void OnContentChanged(int pageID, String viewID, String t2)
        {
            if (this.pageIndice.ContainsKey(pageID))
            {
                var drawView = this.pageIndice[pageID].GetView(viewID);

                if (drawView != null)
                {
                    drawView.SetContent(t2);
                }
            }

            if (this.viewChangedPassive != null)
            {
                this.viewChangedPassive(pageID, new List<string>() { viewID });
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnContentChanged(pageID, viewID, t2);
            }
        }

        public void OnPageRemoved(int pageID)
        {
            // Unknown IDs return before any event or forwarding, so the chain stops here for them.
            if (!this.pageIndice.ContainsKey(pageID))
            {
                return;
            }

            Page page = this.pageIndice[pageID];
            int index = this.pages.IndexOf(page);
            this.pages.RemoveAt(index);
            this.pageIndice.Remove(pageID);

            // Same position adjustment as RemovePage, but with no last-page guard. With one page
            // at current index 0, removing it leaves an empty list and the index becomes -1.
            bool delegateCurrentIndex = index == this.currentPageIndex;
            if (index < this.currentPageIndex)
            {
                this.currentPageIndex--;
                delegateCurrentIndex = true;
            }
            if (this.currentPageIndex >= this.pages.Count)
            {
                this.currentPageIndex--;
                delegateCurrentIndex = true;
            }

            if (this.pageRemoved != null)
            {
                // PageRemoved carries false here, while CurrentPageIndexChanged below is raised
                // with true, as in RemovePage.
                this.pageRemoved(pageID, false);
            }

            if (delegateCurrentIndex && this.currentPageIndexChanged != null)
            {
                this.currentPageIndexChanged(this.currentPageIndex, true);
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnPageRemoved(pageID);
            }
        }

        /// <summary>
        /// Unlike OnNewPage, the incoming page keeps its own PageID, creator, boundary and back
        /// image location; only its events are wired before it is appended.
        /// </summary>
        public void OnPageAdded(Page page)
        {
            this.SubscribeAnyPageEvent(page);
            this.pages.Add(page);
            // An existing index entry under the same PageID is dropped first so the Add below
            // cannot throw on a duplicate key.
            if (this.pageIndice.ContainsKey(page.PageID))
            {
                this.pageIndice.Remove(page.PageID);
            }
            this.pageIndice.Add(page.PageID, page);

            if (this.pageAdded != null)
            {
                this.pageAdded(page, false);
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnPageAdded(page);
            }
        }

        public void OnWorkCleared()
        {
            // Same reset as Clear, but WorkCleared is raised unconditionally and the clear is
            // forwarded.
            this.pre_currentPageIndex = -1;
            foreach (Page page in this.pages)
            {
                page.Dispose();
            }
            this.pages.Clear();
            this.pageIndice.Clear();
            this.currentPageIndex=-1;
           
            if (this.workCleared!=null)
            {
                this.workCleared();
            }

            if (this.workInputsCallback != null)
            {
                this.workInputsCallback.OnWorkCleared();
            }
        }

        public void OnCurrentPageIndexChanged(int index)
        {
            // Out-of-range indexes are ignored without throwing or forwarding, unlike in
            // SetCurrentPage.
            if (!(index >= 0 && index < this.pages.Count))
            {
                return; 
            }

            // A repeat of the current index also stops here, so the callback is not called.
            if (index == this.currentPageIndex)
            {
                return;
            }

            this.pre_currentPageIndex = this.currentPageIndex;
            this.currentPageIndex = index;

            if (this.currentPageIndexChanged != null)
            {
                this.currentPageIndexChanged(this.currentPageIndex,false);
            }

            if (this.workInputsCallback != null)
            {
                // Forwards the requested index, which equals the new CurrentPageIndex at this
                // point.
                this.workInputsCallback.OnCurrentPageIndexChanged(index);
            }
        }

        #endregion
    }
}
