/*
 * Keeps a paint document as an ordered list of pages plus a map from page ID to page, tracks which
 * page ID is current, and stores string tags by integer type. Incoming operations arrive through
 * the IWorkInputs On* methods, which look up the target page by ID and apply the change to it.
 * Page-level events are re-raised as events of this object once SubscribeViewEventInPage and
 * SubscribePageEvent have run. The whole object is saved and loaded with BinaryFormatter. Fields
 * marked NonSerialized, including the ID creators and every event subscriber list, come back unset
 * after Load and must be supplied again before NewPage() or event forwarding is relied on.
 */
namespace SOLTADEX.Engine.Paint.Application
{
    using ESBasic;
    using ESBasic.ObjectManagement;
    using ESBasic.ObjectManagement.Managers;
    using SOLTADEX.Engine.Paint.Views;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    [Serializable]
    public class Work : PageEventBase, IWork, IWorkInputs
    {
        public object NonSerializedTag { get; set; }
        /// <summary>
        /// Insertion order of this list is what Next, Prev and Print walk; NewPage, RemovePage and
        /// Clear keep it holding the same pages as the map below.
        /// </summary>
        private IList<Page> pages = new List<Page>();
        /// <summary>
        /// Keyed by page ID; every ID-based lookup (CurrentPage, GetPage, SetCurrentPage and the
        /// On* methods) goes through this map.
        /// </summary>
        private IDictionary<int, Page> workID2PagesMap = new Dictionary<int, Page>();
        /// <summary>
        /// Tag text keyed by tag type, written by SetTag and read by GetTag.
        /// </summary>
        private SafeDictionary<int, string> pageID2PagesTagsMap = new SafeDictionary<int, string>();
        [NonSerialized]
        private object syncObj;
        /// <summary>
        /// Highest page ID ever added; removing pages or clearing the work never lowers it.
        /// </summary>
        private int maxPageID;
        private string name;
        [NonSerialized]
        private CbGeneric<int> viewChanged_Passive;
        [NonSerialized]
        private CbGeneric<IWork, int, string, bool> tagChanged;
        [NonSerialized]
        private CbGeneric<int, bool> currentPageIndexChanged;
        [NonSerialized]
        private CbPage pageAdded;
        [NonSerialized]
        private CbGeneric<int, bool> pageRemoved;
        [NonSerialized]
        private CbGeneric workCleared;
        [NonSerialized]
        private CbView viewClicked;
        /// <summary>
        /// Holds a page ID, not a list position: CurrentPage looks it up in the map, and Next and
        /// Prev compare page IDs against it.
        /// </summary>
        private int currentPageIndex;
        private bool landScape;
        [NonSerialized]
        private ICreator<string> viewIDCreator;
        [NonSerialized]
        private ICreator<int> pageIDCreator;
        /// <summary>
        /// The ID that was current before the last SetCurrentPage call that found its ID.
        /// </summary>
        private int preCurrentPageIndex;
        private Rectangle? boundary;
        private IWorkInputs workInputsCallback;

        public event CbGeneric<int> ViewChangedPassive
        {
            add { this.viewChanged_Passive += value; }
            remove { this.viewChanged_Passive -= value; }
        }

        public event CbGeneric<IWork, int, string, bool> TagChanged
        {
            add { this.tagChanged += value; }
            remove { this.tagChanged -= value; }
        }

        public event CbGeneric<int, bool> CurrentPageIndexChanged
        {
            add { this.currentPageIndexChanged += value; }
            remove { this.currentPageIndexChanged -= value; }
        }

        public event CbPage PageAdded
        {
            add { this.pageAdded += value; }
            remove { this.pageAdded -= value; }
        }

        public event CbGeneric<int, bool> PageRemoved
        {
            add { this.pageRemoved += value; }
            remove { this.pageRemoved -= value; }
        }

        public event CbGeneric WorkCleared
        {
            add { this.workCleared += value; }
            remove { this.workCleared -= value; }
        }

        public event CbView ViewClicked
        {
            add { this.viewClicked += value; }
            remove { this.viewClicked -= value; }
        }

        public int MaxPageID
        {
            get { return this.maxPageID; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public int Count
        {
            get { return this.pages.Count; }
        }

        public Page CurrentPage
        {
            get
            {
                // Returns null when the current ID is not in the map, for example after that page
                // was removed, since RemovePage does not move the current ID.
                if (this.workID2PagesMap.ContainsKey(this.currentPageIndex))
                {
                    return this.workID2PagesMap[this.currentPageIndex];
                }
                return null;
            }
        }

        public int CurrentPageIndex
        {
            get { return this.currentPageIndex; }
        }

        public bool Landscape
        {
            get { return this.landScape; }
            // Pushes the value to every page held now; pages made later by NewPage() copy it from
            // here.
            set
            {
                this.landScape = value;
                foreach (Page page in this.pages)
                {
                    page.Landscape = value;
                }
            }
        }

        public ICreator<string> ViewIDCreator
        {
            get { return this.viewIDCreator; }
            set { this.viewIDCreator = value; }
        }

        public ICreator<int> PageIDCreator
        {
            get { return this.pageIDCreator; }
            set { this.pageIDCreator = value; }
        }

        public int PreCurrentPageIndex
        {
            get { return this.preCurrentPageIndex; }
        }

        public Rectangle? Boundary
        {
            get { return this.boundary; }
            set { this.boundary = value; }
        }

        public IWorkInputs WorkInputsCallback
        {
            get { return this.workInputsCallback; }
            set { this.workInputsCallback = value; }
        }

        public Work()
        {
        }

        public Work(ICreator<string> _viewIDCreator, ICreator<int> _pageIDCreator)
        {
            this.viewIDCreator = _viewIDCreator;
            this.pageIDCreator = _pageIDCreator;
        }

        /// <summary>
        /// Forwards each page's view events to the matching events inherited from the base class.
        /// Only pages in the list at the time of the call are hooked, so pages added afterwards
        /// need another call, and each call adds another set of handlers to the pages it covers.
        /// </summary>
        public void SubscribeViewEventInPage()
        {
            int count = this.Count;
            for (int num = 0; num < count; num++)
            {
                Page page = this.pages[num];
                page.ViewAdded += delegate (int pageID, IView view) {
                    this.TryInvokeEvent<int, IView>(this.ViewAdded, pageID, view);
                };
                page.ViewRemoved += delegate (int pageID, string viewID) {
                    this.TryInvokeEvent<int, string>(this.ViewRemoved, pageID, viewID);
                };
                page.ViewsMoved += delegate (int _pageID, List<string> views, int _x, int _y) {
                    this.TryInvokeEvent<int, List<string>, int, int>(this.ViewsMoved, _pageID, views, _x, _y);
                };
                page.ViewRotated += delegate (int _pageID, string _viewID, RotateAngle angle) {
                    this.TryInvokeEvent<int, string, RotateAngle>(this.ViewRotated, _pageID, _viewID, angle);
                };
                page.ViewResized += delegate (int _pageID, IResizeAction action, Point endPt) {
                    this.TryInvokeEvent<int, IResizeAction, Point>(this.ViewResized, _pageID, action, endPt);
                };
                page.ViewTopMostByContext += delegate (int _pageID, string view) {
                    this.TryInvokeEvent<int, string>(this.ViewTopMostByContext, _pageID, view);
                };
                page.ViewBotMostByContext += delegate (int _pageID, string _id) {
                    this.TryInvokeEvent<int, string>(this.ViewBotMostByContext, _pageID, _id);
                };
                page.ViewTopStepByContext += delegate (int _pageID, string _id) {
                    this.TryInvokeEvent<int, string>(this.ViewTopStepByContext, _pageID, _id);
                };
                page.ViewBotStepByContext += delegate (int _pageID, string _id) {
                    this.TryInvokeEvent<int, string>(this.ViewBotStepByContext, _pageID, _id);
                };
                page.LineWidthChanged += delegate (int _pageID, string viewID, float lineWidth) {
                    this.TryInvokeEvent<int, string, float>(this.LineWidthChanged, _pageID, viewID, lineWidth);
                };
                page.LineDashChanged += delegate (int _pageID, string viewID, bool isDash) {
                    this.TryInvokeEvent<int, string, bool>(this.LineDashChanged, _pageID, viewID, isDash);
                };
                page.LineColorChanged += delegate (int _pageID, string viewID, Color color) {
                    this.TryInvokeEvent<int, string, Color>(this.LineColorChanged, _pageID, viewID, color);
                };
                page.FilledColorChanged += delegate (int _pageID, string viewID, Color color) {
                    this.TryInvokeEvent<int, string, Color>(this.FilledColorChanged, _pageID, viewID, color);
                };
                page.TextFontChanged += delegate (int _pageID, string viewID, TextFont t2) {
                    this.TryInvokeEvent<int, string, TextFont>(this.TextFontChanged, _pageID, viewID, t2);
                };
                page.ContentChanged += delegate (int _pageID, string viewID, string t2) {
                    this.TryInvokeEvent<int, string, string>(this.ContentChanged, _pageID, viewID, t2);
                };
            }
            // The inherited ViewClicked is reached through base because this class declares its
            // own ViewClicked event; clicks are passed on to subscribers of that one.
            base.ViewClicked += delegate (int _pageID, IView view) {
                this.TryInvokeEvent<int, IView>(this.viewClicked, _pageID, view);
            };
        }

        /// <summary>
        /// Forwards page add/remove events and the inherited CurrentPageIndexChanged to this
        /// object's events with false as the bool argument, whereas RemovePage and SetCurrentPage
        /// pass true.
        /// </summary>
        public void SubscribePageEvent()
        {
            int count = this.Count;
            for (int num = 0; num < count; num++)
            {
                Page page = this.pages[num];
                page.PageRemoved += delegate (int _pageID) {
                    this.TryInvokeEvent<int, bool>(this.pageRemoved, _pageID, false);
                };
                page.PageAdded += delegate (Page _page) {
                    this.TryInvokeEvent<Page>(this.pageAdded, _page);
                };
            }
            base.CurrentPageIndexChanged += delegate (int index) {
                this.TryInvokeEvent<int, bool>(this.currentPageIndexChanged, index, false);
            };
        }

        /// <summary>
        /// Inserts or overwrites the tag for the type, then always raises TagChanged with true,
        /// even when the text is unchanged.
        /// </summary>
        public void SetTag(int tagType, string tag)
        {
            if (this.pageID2PagesTagsMap.ContainsKey(tagType))
            {
                this.pageID2PagesTagsMap[tagType] = tag;
            }
            else
            {
                this.pageID2PagesTagsMap.Add(tagType, tag);
            }
            this.OnTagChanged(tagType, tag);
        }

        /// <summary>
        /// Returns null for a tag type that was never set.
        /// </summary>
        public string GetTag(int tagType)
        {
            if (this.pageID2PagesTagsMap.ContainsKey(tagType))
            {
                return this.pageID2PagesTagsMap[tagType];
            }
            return null;
        }

        /// <summary>
        /// Builds a page from the work name and the two ID creators, so both creators must be set
        /// first; after Load they are null until reassigned.
        /// </summary>
        public void NewPage()
        {
            Page page = new Page(this.name, this.viewIDCreator, this.pageIDCreator) {
                Landscape = this.Landscape
            };
            this.NewPage(page);
        }

        /// <summary>
        /// Appends to the list and adds to the map; a page whose ID is already mapped makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public void NewPage(Page page)
        {
            this.pages.Add(page);
            this.workID2PagesMap.Add(page.ID, page);
            // Keeps the running maximum, e.g. max 4 and a new page with ID 7 gives 7, while a page
            // with ID 2 leaves 4.
            this.maxPageID = (page.ID > this.maxPageID) ? page.ID : this.maxPageID;
            this.TryInvokeEvent<Page>(this.pageAdded, page);
        }

        public void RemovePage(int pageID)
        {
            // The indexer throws KeyNotFoundException for an ID that is not in the map.
            Page page = this.workID2PagesMap[pageID];
            if (this.pages.Remove(page))
            {
                this.workID2PagesMap.Remove(pageID);
                this.TryInvokeEvent<int, bool>(this.pageRemoved, pageID, true);
                // Removing the last page creates a fresh one, so PageAdded follows PageRemoved and
                // this path never leaves the work empty.
                if (this.Count == 0)
                {
                    this.NewPage();
                }
            }
        }

        /// <summary>
        /// IDs not in the map are ignored with no event; otherwise the old ID is kept as
        /// PreCurrentPageIndex before switching.
        /// </summary>
        public void SetCurrentPage(int index)
        {
            if (this.workID2PagesMap.ContainsKey(index))
            {
                this.preCurrentPageIndex = this.currentPageIndex;
                this.currentPageIndex = index;
                this.TryInvokeEvent<int, bool>(this.currentPageIndexChanged, index, true);
            }
        }

        /// <summary>
        /// Takes a page ID, not a list position, and throws KeyNotFoundException if none matches.
        /// </summary>
        public Page GetPage(int index)
        {
            return this.workID2PagesMap[index];
        }

        /// <summary>
        /// Picks the first page in list order whose ID is greater than the current ID, e.g. IDs 1,
        /// 2, 3 with current 2 moves to 3.
        /// </summary>
        public void Next()
        {
            int num = -1;
            foreach (Page page in this.pages)
            {
                if (page.ID > this.CurrentPageIndex)
                {
                    num = page.ID;
                    break;
                }
            }
            // When no page qualifies num stays -1, so this check skips the call unless the current
            // ID is -1 or less, and SetCurrentPage would ignore -1 anyway.
            if (num >= this.CurrentPageIndex)
            {
                this.SetCurrentPage(num);
            }
        }

        /// <summary>
        /// Finds the first page in list order whose ID is at least the current ID and moves to the
        /// entry just before it, e.g. IDs 1, 2, 3 with current 3 stops at position 2 and selects
        /// pages[1], ID 2; with a single page or when the match is at position 0 nothing changes.
        /// </summary>
        public void Prev()
        {
            if (this.Count > 1)
            {
                int num = 0;
                foreach (Page page in this.pages)
                {
                    if (page.ID >= this.CurrentPageIndex)
                    {
                        if (num > 0)
                        {
                            this.SetCurrentPage(this.pages[num - 1].ID);
                        }
                        return;
                    }
                    num++;
                }
            }
        }

        /// <summary>
        /// Empties both collections and adds one new page, raising PageAdded but not WorkCleared;
        /// tags, the current ID and MaxPageID are left as they are.
        /// </summary>
        public void Clear()
        {
            this.workID2PagesMap.Clear();
            this.pages.Clear();
            this.NewPage();
        }

        /// <summary>
        /// Serializes this whole object graph, so pages, tags and the inputs callback must be
        /// serializable; event subscribers and the ID creators are not written.
        /// </summary>
        public void Save(string path)
        {
            using (FileStream stream = File.OpenWrite(path))
            {
                new BinaryFormatter().Serialize(stream, this);
            }
        }

        /// <summary>
        /// pageIndex here is a position in the list, not a page ID, and an out-of-range value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void Print(Graphics g, int pageIndex)
        {
            Page page = this.pages[pageIndex];
            page.Print(g);
        }

        /// <summary>
        /// The as cast yields null when the file holds some other type; a loaded work has no
        /// subscribers and no ID creators until they are set again.
        /// </summary>
        public static Work Load(string path)
        {
            Work work;
            using (FileStream stream = File.OpenRead(path))
            {
                work = new BinaryFormatter().Deserialize(stream) as Work;
            }
            return work;
        }

        public void OnPageCleared(int pageID)
        {
        }

        /// <summary>
        /// Raises TagChanged with this work as sender and true as the bool argument.
        /// </summary>
        public void OnTagChanged(int tagType, string tag)
        {
            this.TryInvokeEvent<IWork, int, string, bool>(this.tagChanged, this, tagType, tag, true);
        }

        /// <summary>
        /// The On* view methods apply an incoming change to the page with the given ID; a missing
        /// ID throws KeyNotFoundException, and none of them raise events of this class themselves.
        /// </summary>
        public void OnViewAdded(int pageID, IView view)
        {
            this.workID2PagesMap[pageID].AddView(view);
        }

        public void OnViewRemoved(int pageID, string viewID)
        {
            this.workID2PagesMap[pageID].RemoveView(viewID);
        }

        public void OnViewsMoved(int pageID, List<string> viewIDs, int deltX, int deltY)
        {
            this.workID2PagesMap[pageID].MoveViews(viewIDs, deltX, deltY);
        }

        public void OnViewRotated(int pageID, string viewID, RotateAngle angle)
        {
            this.workID2PagesMap[pageID].RotateView(viewID, angle);
        }

        public void OnViewResized(int pageID, IResizeAction action, Point endPt)
        {
            this.workID2PagesMap[pageID].ResizeView(action, endPt);
        }

        public void OnViewTopMost(int pageID, string viewID)
        {
            this.workID2PagesMap[pageID].ViewTopMost(viewID);
        }

        public void OnViewBotMost(int pageID, string viewID)
        {
            this.workID2PagesMap[pageID].ViewBotMost(viewID);
        }

        public void OnViewTopStep(int pageID, string viewID)
        {
            this.workID2PagesMap[pageID].ViewTopStep(viewID);
        }

        public void OnViewBotStep(int pageID, string viewID)
        {
            this.workID2PagesMap[pageID].ViewBotStep(viewID);
        }

        public void OnLineWidthChanged(int pageID, string viewID, float lineWith)
        {
            this.workID2PagesMap[pageID].ChangeLineWidth(viewID, lineWith);
        }

        public void OnLineDashChanged(int pageID, string viewID, bool isDash)
        {
            this.workID2PagesMap[pageID].ChangeLineDash(viewID, isDash);
        }

        public void OnLineColorChanged(int pageID, string viewID, Color color)
        {
            this.workID2PagesMap[pageID].ChangeLineColor(viewID, color);
        }

        public void OnFilledColorChanged(int pageID, string viewID, Color color)
        {
            this.workID2PagesMap[pageID].ChangeFilledColor(viewID, color);
        }

        public void OnTextFontChanged(int pageID, string viewID, TextFont t2)
        {
            this.workID2PagesMap[pageID].ChangeTextFont(viewID, t2);
        }

        public void OnContentChanged(int pageID, string viewID, string t2)
        {
            this.workID2PagesMap[pageID].ChangeViewContent(viewID, t2);
        }

        /// <summary>
        /// The page and work inputs reuse the local operations, so they raise the same events with
        /// the same true flag as a direct call.
        /// </summary>
        public void OnPageRemoved(int pageID)
        {
            this.RemovePage(pageID);
        }

        public void OnPageAdded(Page page)
        {
            this.NewPage(page);
        }

        public void OnWorkCleared()
        {
            this.Clear();
        }

        public void OnCurrentPageIndexChanged(int index)
        {
            this.SetCurrentPage(index);
        }
    }
}
