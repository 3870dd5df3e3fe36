/*
 * Holds the ordered views of one drawing page and the operations on them: adding, removing,
 * moving, resizing, rotating, restacking, selecting and hit-testing. List order is stacking order:
 * HitTest searches from the end, TopMost appends and BottomMost inserts at index zero. Selection
 * lives in each view's Selected flag, and SelectedViewList, ReferenceView and the
 * Set…4SelectedViews methods all read it from there. User-driven operations raise the base class's
 * page events carrying pageID, most followed by viewChanged. OnRemoveView and OnMoveViews apply a
 * change without raising anything, and SubscribeViewEvent routes per-view property changes back
 * out as page events.
 */
using ESBasic;
using ESBasic.Geometry;
using ESBasic.ObjectManagement;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MarkerAttributes;

namespace SOLTADEX.Engine.Paint.Views
{
    [Serializable]
    public class Page : PageEventBase, IPage, IDisposable
    {
        /// <summary>
        /// This list is both storage and stacking order: index 0 is the bottom view and the last
        /// entry is the top one. The add and remove methods replace it with an edited copy rather
        /// than changing it in place, so a list obtained earlier from ViewList is not altered by
        /// them. The restacking methods and SetPictureViewAsBackImage edit it in place.
        /// </summary>
        private List<IView> viewList;
        /// <summary>
        /// Holds the ID given to the latest view added through NewView. It is empty until then and
        /// is not updated by OnNewView.
        /// </summary>
        private string lastViewID;

        /// <summary>
        /// This field is not serialized, so it is null after the page is deserialized. The
        /// ViewIDCreator getter recreates a default creator on first use.
        /// </summary>
        [NonSerialized]
        private ICreator<string> viewIDCreator;

        private int pageID;
        /// <summary>
        /// The setter stores the list as given. Its views are not subscribed through
        /// SubscribeViewEvent and get no CanvasBoundary, so call SubscribeAllViewsEvents and
        /// reassign Boundary afterwards if they must report changes or respect the boundary.
        /// </summary>
        public List<IView> ViewList
        {
            get { return viewList; }
            set { viewList = value; }
        }

        public string LastViewID => lastViewID;

        [Capability]
        public ICreator<string> ViewIDCreator
        {
            get
            {
                // NewView reads this property rather than the field, so it still gets an ID
                // generator when the field was skipped by serialization.
                if (viewIDCreator == null)
                {
                    viewIDCreator = new ViewIDCreator();
                }
                return viewIDCreator;
            }
            set { viewIDCreator = value; }
        }

        public int PageID
        {
            get { return pageID; }
            set { pageID = value; }
        }

        public int ViewCount
        {
            get { return viewList.Count; }
        }

        /// <summary>
        /// A null _viewIDCreator falls back to a new default ViewIDCreator. The page starts with no
        /// views, no boundary and border display on. Newly added views are left unselected, and
        /// there is no background picture.
        /// </summary>
        public Page(int _pageID, ICreator<string> _viewIDCreator)
        {
            viewList = new List<IView>();
            lastViewID = "";
            viewIDCreator = new ViewIDCreator();
            pageID = 0;
            backImageLocation = new Point(0, 0);
            referenceView = null;
            boundary = null;
            displayBorder = true;
            newViewSelected = false;
            backImagePictureView = null;

            pageID = _pageID;
            viewIDCreator = _viewIDCreator ?? new ViewIDCreator();
        }

        #region IPage成员

        public event CbView ViewClicked
        {
            add { viewClickedAction += value; }
            remove { viewClickedAction -= value; }
        }

        public event CbView ViewAddedByOther
        {
            add { viewAddedByOtherAction += value; }
            remove { viewAddedByOtherAction -= value; }
        }

        /// <summary>
        /// The handlers for ViewClicked and ViewAddedByOther live here, not in the base class. They
        /// are not serialized, and CopyAndClearEventHandler must clear them separately.
        /// </summary>
        [NonSerialized]
        private CbView viewClickedAction;
        [NonSerialized]
        private CbView viewAddedByOtherAction;

        private Point backImageLocation;

        public Point BackImageLocation
        {
            get { return backImageLocation; }
            set { backImageLocation = value; }
        }

        /// <summary>
        /// This field is not serialized. After deserialization, ReferenceView rebuilds it from the
        /// current selection.
        /// </summary>
        [NonSerialized]
        private IView referenceView;

        /// <summary>
        /// Returns the cached reference view, filling it on first need from the first selected view
        /// in list order. Once set, it stays until SelectThisView or ClickRightMouseButton replaces
        /// it, even if that view is later deselected or removed. With no cached view and nothing
        /// selected, it returns null.
        /// </summary>
        public IView ReferenceView
        {
            get
            {
                if (null == referenceView)
                {
                    if (SelectedViewList.Count > 0)
                    {
                        referenceView = SelectedViewList[0];
                    }                    
                }

                return referenceView;
            }
        }

        /// <summary>
        /// Builds a new list on every read by scanning viewList in stacking order, so callers may
        /// change the result freely, but each read costs a full pass. Methods that loop over it
        /// work on a snapshot of the selection taken when the loop starts.
        /// </summary>
        public IList<IView> SelectedViewList
        {
            get
            {
                IList<IView> retVal = new List<IView>();

                foreach (IView View in viewList)
                {
                    if (View.Selected)
                    {
                        retVal.Add(View);
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Uses the same scan as SelectedViewList but stops at the first hit. It returns the lowest
        /// selected view in stacking order, or null.
        /// </summary>
        public IView FirstSelectedView
        {
            get
            {
                foreach (IView View in viewList)
                {
                    if (View.Selected)
                    {
                        return View;
                    }
                }

                return null;
            }
        }


        private Rectangle? boundary;

        /// <summary>
        /// Setting the boundary pushes it to every current view as CanvasBoundary, and views added
        /// later get it in NewView and OnNewView. Null means no boundary: NewView then accepts any
        /// bounds, and GetBoundary derives the extent from the views.
        /// </summary>
        public Rectangle? Boundary
        {
            get { return boundary; }
            set
            {
                boundary = value;
                foreach (IView p in viewList)
                {
                    p.CanvasBoundary = boundary;
                }
            }
        }

        private bool displayBorder;

        public bool DisplayBorder
        {
            get { return displayBorder; }
            set { displayBorder = value; }
        }

        /// <summary>
        /// Decides what NewView does with the selection. True routes the new view through
        /// SelectThisView, which selects it, clears the others unless it arrived already selected,
        /// and fires ViewClicked. False clears every selection, including the new view's.
        /// </summary>
        private bool newViewSelected;

        public bool NewViewSelected
        {
            get { return newViewSelected; }
            set { newViewSelected = value; }
        }

        /// <summary>
        /// Attaches this page's change handlers to every view in the list. Each call adds another
        /// subscription, so calling it for views that are already subscribed makes each of their
        /// change events be relayed twice.
        /// </summary>
        public void SubscribeAllViewsEvents()
        {
            foreach (IView View in viewList)
            {
                SubscribeViewEvent(View);
            }
        }

        /// <summary>
        /// Adds a view supplied from outside, keeping whatever ID it already has and leaving
        /// lastViewID alone. Unlike NewView, it skips the boundary check and always leaves the new
        /// view as the only selected one. It raises only ViewAddedByOther, not viewAdded or
        /// viewChanged.
        /// </summary>
        public void OnNewView(IView view)
        {
            SelectNone();

            view.Selected = true;
            view.CanvasBoundary = boundary;
            // Copies the list before adding, so lists handed out earlier are unaffected.
            List<IView> views = new List<IView>(viewList);

            views.Add(view);
            viewList = views;
            SubscribeViewEvent(view);

            if (viewAddedByOtherAction != null)
            {
                viewAddedByOtherAction(pageID, view);
            }
        }

        //return viewID if view is complete
        public string NewView(IView view)
        {
            // Rejection happens before any ID is drawn. With a boundary set and the view's
            // CheckBoundary true, bounds not wholly inside the boundary make the method return
            // null and leave the page unchanged. Example: a boundary of (0,0,800,600) and view
            // bounds at x 780 with width 40 give a Right of 820, which is outside, so the view is
            // refused.
            if (boundary != null)
            {
                Rectangle pageBoundary = boundary.Value;
                bool isContinue = view.CheckBoundary;
                if (isContinue)
                {
                    if (!pageBoundary.Contains(view.Bounds))
                    {
                        return null;
                    }
                }
            }

            // Each accepted view gets a fresh ID from the creator, overwriting any ID it already
            // had. The same value is kept as lastViewID and returned.
            lastViewID = ViewIDCreator.Create();

            view.ID = lastViewID;
            view.CanvasBoundary = boundary;

            List<IView> views = new List<IView>(viewList);

            views.Add(view);
            viewList = views;
            SubscribeViewEvent(view);

            // The selection is settled before viewAdded fires, so listeners see the final
            // selection state.
            if (newViewSelected)
            {
                SelectThisView(view, false);
            }
            else
            {
                SelectNone();
            }

            // viewAdded and then viewChanged are raised last, when the view is already in the list
            // and subscribed.
            if (viewAdded != null)
            {
                viewAdded.Invoke(pageID, view);
            }

            if (viewChanged != null)
            {
                viewChanged.Invoke(pageID);
            }

            return view.ID;
        }

        /// <summary>
        /// Each handler below relays one kind of per-view change. It passes the view's ID and the
        /// new value, together with this page's pageID, through the matching page event, then
        /// raises viewChanged. Views added by NewView and OnNewView are subscribed here.
        /// </summary>
        private void SubscribeViewEvent(IView view)
        {
            view.LineDashChanged += OnLineDashChanged;
            view.FilledColorChanged += OnFilledColorChanged;
            view.ContentChanged += OnContentChanged;
            view.LineColorChanged += OnLineColorChanged;
            view.LineWidthChanged += OnLineWidthChanged;
            view.TextFontChanged += OnTextFontChanged;
        }

        /// <summary>
        /// A view change becomes two page events in this fixed order: the specific one first, then
        /// the general viewChanged. Either may have no listeners.
        /// </summary>
        private void OnContentChanged(string id, string cont)
        {
            if (contentChanged != null)
            {
                contentChanged(pageID, id, cont);
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        private void OnTextFontChanged(string id, TextFont font)
        {
            if (textFontChanged != null)
            {
                textFontChanged(pageID, id, font);
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        private void OnLineWidthChanged(string id, float width)
        {
            if (lineWidthChanged != null)
            {
                lineWidthChanged(pageID, id, width);
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        private void OnLineDashChanged(string id, bool lineDash)
        {
            if (lineDashChanged != null)
            {
                lineDashChanged(pageID, id, lineDash);
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        private void OnLineColorChanged(string id, Color lineColor)
        {
            if (lineColorChanged != null)
            {
                lineColorChanged(pageID, id, lineColor);
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        private void OnFilledColorChanged(string id, Color filledColor)
        {
            if (filledColorChanged != null)
            {
                filledColorChanged(pageID, id, filledColor);
            }
        
            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        /// <summary>
        /// Finds the first view with a matching ID. If it finds one, it swaps in a copy of the list
        /// without that view and raises viewRemoved. viewChanged is raised in every case, including
        /// when no view has that ID.
        /// </summary>
        public void RemoveView(string viewID)
        {
            IView view = null;
            foreach (IView item in viewList)
            {
                if (item.ID == viewID)
                {
                    view = item;
                    break;
                }
            }

            if (view != null)
            {
                List<IView> views = new List<IView>(viewList);
                views.Remove(view);
                viewList = views;
                if (viewRemoved != null)
                {
                    viewRemoved(pageID, viewID);
                }
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        /// <summary>
        /// Performs the same removal as RemoveView but raises neither viewRemoved nor viewChanged.
        /// An unknown ID does nothing.
        /// </summary>
        public void OnRemoveView(string viewID)
        {
            IView view = null;
            foreach (IView item in viewList)
            {
                if (item.ID == viewID)
                {
                    view = item;
                    break;
                }
            }

            if (view != null)
            {
                List<IView> views = new List<IView>(viewList);
                views.Remove(view);
                viewList = views;
            }
        }

        /// <summary>
        /// Looks up the view named by action.ViewID and lets that view apply the resize to endPt;
        /// an unknown ID does nothing. With springEvent false, the view still changes but neither
        /// viewResized nor viewChanged is raised.
        /// </summary>
        public void ResizeView(IResizeAction action, Point endPt, bool springEvent)
        {
            IView view = null;
            foreach (IView item in viewList)
            {
                if (item.ID == action.ViewID)
                {
                    view = item;
                    break;
                }
            }

            if (view == null)
            {
                return;
            }

            view.Resize(action, endPt);

            if (springEvent)
            {
                if (viewResized != null)
                {
                    viewResized(pageID, action, endPt);
                }

                if (viewChanged != null)
                {
                    viewChanged(pageID);
                }
            }
        }

        /// <summary>
        /// Searches linearly in stacking order and returns the first match or null. IDs are not
        /// checked for uniqueness here, so with duplicates the lowest view wins.
        /// </summary>
        public IView GetView(string viewID)
        {
            foreach (IView item in viewList)
            {
                if (item.ID == viewID)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Moves every view whose ID is in viewIDs by the same delta and raises no events. IDs with
        /// no matching view are ignored.
        /// </summary>
        public void OnMoveViews(ICollection<string> viewIDs, int deltX, int deltY)
        {
            foreach (IView view in viewList)
            {
                if (viewIDs.Contains(view.ID))
                {
                    view.Move(deltX, deltY);
                }
            }
        }

        /// <summary>
        /// Moves every selected view by the delta, then raises one viewsMoved listing their IDs,
        /// followed by viewChanged. Both events fire even when nothing is selected, with an empty
        /// ID list.
        /// </summary>
        public void MoveSlectedViews(int deltX, int deltY)
        {
            List<string> viewIDs = new List<string>();
            foreach (IView view in viewList)
            {
                if (view.Selected)
                {
                    view.Move(deltX, deltY);
                    viewIDs.Add(view.ID);
                }
            }

            if (viewsMoved != null)
            {
                viewsMoved(pageID, viewIDs, deltX, deltY);
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        /// <summary>
        /// Does nothing and raises nothing when the ID is unknown or the view's AllowRotate is
        /// false. Otherwise the view rotates, and with springEvent the page raises viewRotated and
        /// viewChanged.
        /// </summary>
        public void RotateView(string viewID, RotateAngle angle, bool springEvent)
        {
            IView targetView = null;
            foreach (IView item in viewList)
            {
                if (item.ID == viewID)
                {
                    targetView = item;
                    break;
                }
            }

            if (targetView == null)
            {
                return;
            }

            if (!targetView.AllowRotate)
            {
                return;
            }

            targetView.Rotate(angle);

            if (springEvent)
            {
                if (viewRotated != null)
                {
                    viewRotated(pageID, targetView.ID, angle);
                }

                if (viewChanged != null)
                {
                    viewChanged(pageID);
                }
            }
        }

        /// <summary>
        /// Drops all views by swapping in an empty list; the views are not disposed, and
        /// backImagePictureView is kept. springEvent only controls pageCleared, because viewChanged
        /// is raised either way.
        /// </summary>
        public void Clear(bool springEvent)
        {
            viewList = new List<IView>();

            if (springEvent)
            {
                if (pageCleared != null)
                {
                    pageCleared(pageID);
                }
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        public void SelectAll()
        {
            SelectViews(true);
        }

        public void SelectNone()
        {
            SelectViews(false);
        }

        /// <summary>
        /// Searches from the last entry down because later entries are stacked above earlier ones.
        /// Where views overlap, the topmost one containing pt is returned, or null when none
        /// contains it.
        /// </summary>
        public IView HitTest(Point pt)
        {
            IView testResult = null;
            for (int i = viewList.Count - 1; i >= 0; i--)
            {
                if (viewList[i].Contains(pt))
                {
                    testResult = viewList[i];
                    break;
                }
            }

            return testResult;
        }

        /// <summary>
        /// Selects views whose whole Bounds lie inside rect, and a view only partly inside is left
        /// as it was. With ctrlKeyUsed the current selection is kept and added to; otherwise it is
        /// cleared first. ReferenceView and ViewClicked are not touched.
        /// </summary>
        public void GroupChoose(Rectangle rect, bool ctrlKeyUsed)
        {
            if (!ctrlKeyUsed)
            {
                SelectNone();
            }

            foreach (IView View in viewList)
            {
                if (rect.Contains(View.Bounds))
                {
                    View.Selected = true;
                }
            }
        }

        /// <summary>
        /// The hit view gets its own OnClick first and then becomes selected through
        /// SelectThisView. A click on empty space clears the whole selection, whatever ctrlKeyUsed
        /// is.
        /// </summary>
        public void ClickAt(IPanel panel, Point pt, bool ctrlKeyUsed, CoordinateTransformatter transformatter)
        {
            IView pdct = HitTest(pt);

            if (pdct != null)
            {
                pdct.OnClick(panel, transformatter);
                SelectThisView(pdct, ctrlKeyUsed);
            }
            else
            {
                SelectNone();
            }
        }

        /// <summary>
        /// Without ctrl, clicking a view that is not selected makes it the only selection. Clicking
        /// one that is already selected keeps the rest of the group selected. When the view's
        /// Selected flag then reads true, it becomes the reference view and ViewClicked fires.
        /// </summary>
        private void SelectThisView(IView view, bool ctrlKeyUsed)
        {
            if (!ctrlKeyUsed && !view.Selected)
            {
                SelectNone();
            }

            view.Selected = true;
            if (view.Selected)
            {
                referenceView = view;

                if (viewClickedAction != null)
                {
                    viewClickedAction(pageID, view);
                }
            }
        }

        /// <summary>
        /// Compares by reference against a freshly built SelectedViewList. It is true when view is
        /// one of this page's selected view objects.
        /// </summary>
        private bool IsInSelectedViews(IView view)
        {
            IEnumerator<IView> v = SelectedViewList.GetEnumerator();
            try
            {
                while (v.MoveNext())
                {
                    IView View=v.Current ;
                    if (View == view)
                    {
                        return true;
                    }                    
                }
            }
            finally
            {
                v?.Dispose();
            }

            return false;
        }

        private void SelectViews(bool select)
        {
            foreach (IView View in viewList)
            {
                View.Selected = select;
            }
        }

        /// <summary>
        /// Unlike ClickAt, a right click on a view that is already selected keeps the whole
        /// selection, and the view's own OnClick is not called. The hit view always replaces the
        /// reference view, which becomes null for empty space. On empty space the selection is
        /// cleared and ViewClicked is not raised.
        /// </summary>
        public void ClickRightMouseButton(Point pt)
        {
            IView thisView = HitTest(pt);
            referenceView = thisView;

            if (thisView == null)
            {
                SelectViews(false);
                return;
            }

            if (!IsInSelectedViews(thisView))
            {
                SelectNone();
                thisView.Selected = true;
            }

            if (viewClickedAction != null)
            {
                viewClickedAction(pageID, thisView);
            }
        }

        /// <summary>
        /// Takes the selection once and removes those views from a copy of the list, raising
        /// viewRemoved for each in stacking order. It then swaps the copy in and raises a single
        /// viewChanged. Because of this order, viewRemoved handlers still see the removed views in
        /// ViewList. With nothing selected, it returns before raising anything.
        /// </summary>
        public void RemoveSelectedViews()
        {
            IList<IView> removedViews = SelectedViewList;

            if (removedViews.Count == 0)
            {
                return;
            }

            List<IView> views = new List<IView>(viewList);

            foreach (IView View in removedViews)
            {
                views.Remove(View);

                if (null != viewRemoved)
                {
                    viewRemoved.Invoke(pageID,View.ID );
                }
            }

            viewList = views;

            if (null != viewChanged)
            {
                viewChanged.Invoke(pageID);
            }
        }

        /// <summary>
        /// Aligns the selected views on the line y = centerY by moving each one vertically until
        /// its Center.Y equals centerY. Example: centerY 100 and a centre at y 80 give a deltaY of
        /// 20 and Move(0, 20). Views already aligned are skipped, and each moved view raises its
        /// own viewsMoved. viewChanged fires once at the end, even if nothing moved.
        /// </summary>
        public void SortH(int centerY)
        {
            foreach (IView p in SelectedViewList)
            {
                int deltaY = centerY - p.Center.Y;
                if (deltaY == 0)
                {
                    continue;
                }

                p.Move(0, deltaY);

                if (viewsMoved != null)
                {
                    viewsMoved(pageID, new List<string>(new string[] { p.ID }), 0, deltaY);
                }
            }
            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        /// <summary>
        /// Mirrors SortH on the x axis: each selected view moves by centerX minus Center.X.
        /// Example: centerX 50 and a centre at x 70 give Move(-20, 0).
        /// </summary>
        public void SortV(int centerX)
        {
            foreach (IView p in SelectedViewList)
            {
                int deltaX = centerX - p.Center.X;
                if (deltaX == 0)
                {
                    continue;
                }
                p.Move(deltaX, 0);

                if (viewsMoved != null)
                {
                    viewsMoved(pageID, new List<string>(new string[] { p.ID }), deltaX, 0);
                }
            }
            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        /// <summary>
        /// Assigns the colour to each selected view and raises nothing itself. Any change events
        /// the views raise in response come back through the handlers attached by
        /// SubscribeViewEvent. The four setters below work the same way.
        /// </summary>
        public void SetLineColor4SelectedViews(Color color)
        {
            foreach (IView v in SelectedViewList)
            {
                v.LineColor = color;
            }
        }

        public void SetFilledColor4SelectedViews(Color color)
        {
            foreach (IView v in SelectedViewList)
            {
                v.FilledColor = color;
            }
        }

        public void SetLineWidth4SelectedViews(float lineWidth)
        {
            foreach (IView v in SelectedViewList)
            {
                v.LineWidth=lineWidth;
            }
        }

        public void SetLineDash4SelectedViews(bool lineDash)
        {
            foreach (IView v in SelectedViewList)
            {
                v.LineDash=lineDash;
            }
        }

        public void SetTextFont4SelectedViews(TextFont font)
        {
            foreach (IView v in SelectedViewList)
            {
                v.TextFont=font;
            }
        }

        /// <summary>
        /// Brings the view to the top by moving it to the end of the list, which is edited in
        /// place. viewTopMost depends on springEvent, but viewChanged is raised whenever the view
        /// exists.
        /// </summary>
        public void TopMost(string viewID, bool springEvent)
        {
            IView view = null;
            foreach (IView item in viewList)
            {
                if (item.ID == viewID)
                {
                    view = item;
                    break;
                }
            }

            if (view == null)
            {
                return;
            }

            viewList.Remove(view);
            viewList.Add(view);
            if (springEvent)
            {
                if (viewTopMost != null)
                {
                    viewTopMost(pageID, view.ID);
                }
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        /// <summary>
        /// Moves the view to index 0, the bottom of the stack. Its events follow the same rule as
        /// TopMost.
        /// </summary>
        public void BottomMost(string viewID, bool springEvent)
        {
            IView view = null;
            foreach (IView item in viewList)
            {
                if (item.ID == viewID)
                {
                    view = item;
                    break;
                }
            }

            if (view == null)
            {
                return;
            }

            viewList.Remove(view);
            viewList.Insert(0, view);

            if (springEvent)
            {
                if (viewBotMost != null)
                {
                    viewBotMost(pageID, view.ID);
                }
            }

            if (viewChanged != null)
            {
                viewChanged(pageID);
            }
        }

        /// <summary>
        /// Moves the view one place up. Example: with [A, B, C], TopStep on B finds index 1;
        /// removing B gives [A, C], and inserting it at 2 gives [A, C, B]. A view that is already
        /// last returns with no change or event. Unlike TopMost, viewChanged is raised here only
        /// when springEvent is true.
        /// </summary>
        public void TopStep(string viewID, bool springEvent)
        {
            IView view = null;
            foreach (IView item in viewList)
            {
                if (item.ID == viewID)
                {
                    view = item;
                    break;
                }
            }

            if (view == null)
            {
                return;
            }

            int idx = viewList.IndexOf(view);

            if (idx < 0 || idx == viewList.Count - 1)
            {
                return;
            }

            viewList.Remove(view);
            viewList.Insert(idx + 1, view);

            if (springEvent)
            {
                if (viewTopStep != null)
                {
                    viewTopStep(pageID, view.ID);
                }

                if (viewChanged != null)
                {
                    viewChanged(pageID);
                }
            }
        }

        /// <summary>
        /// Moves the view one place down. Example: with [A, B, C], BottomStep on B removes it to
        /// give [A, C] and inserts it at index 0 to give [B, A, C]. A view already at index 0 is
        /// left alone. As in TopStep, both events need springEvent.
        /// </summary>
        public void BottomStep(string viewID, bool springEvent)
        {
            IView view = null;
            foreach (IView item in viewList)
            {
                if (item.ID == viewID)
                {
                    view = item;
                    break;
                }
            }

            if (view == null)
            {
                return;
            }

            int idx = viewList.IndexOf(view);

            if (idx <= 0)
            {
                return;
            }

            viewList.Remove(view);
            viewList.Insert(idx - 1, view);

            if (springEvent)
            {
                if (viewBotStep != null)
                {
                    viewBotStep(pageID, view.ID);
                }

                if (viewChanged != null)
                {
                    viewChanged(pageID);
                }
            }
        }

        /// <summary>
        /// Asks only the selected views, in stacking order, for a resize handle at pt and returns
        /// the first action found. Where handles of two selected views overlap, the lower view
        /// wins. Null means no handle was hit.
        /// </summary>
        public IResizeAction HotPointTest(Point pt)
        {
            foreach (IView selected in SelectedViewList)
            {
                IResizeAction action = selected.HotPointTest(pt);
                if (action != null)
                {
                    return action;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a shallow copy: the list can be changed without affecting the page, but the
        /// views in it are the page's own objects.
        /// </summary>
        public List<IView> GetAllViews()
        {
            return new List<IView>(viewList);
        }

        /// <summary>
        /// Prefers the fixed boundary. With no boundary and no views, it returns a 1 by 1 rectangle
        /// at the origin rather than an empty size. Otherwise it collects the top-left and
        /// bottom-right corner of each view and passes them to GeometryHelper.ComputeBounds.
        /// Example: bounds (10,10,20,20) and (50,5,10,10) give the points (10,10), (30,30), (50,5)
        /// and (60,15).
        /// </summary>
        public Rectangle GetBoundary()
        {
            Rectangle bound;
            if (boundary.HasValue)
            {
                bound = boundary.Value;
            }
            else if (viewList.Count == 0)
            {
                bound = new Rectangle(0, 0, 1, 1);
            }
            else
            {
                List<Point> ptList = new List<Point>();
                foreach (IView item in viewList)
                {
                    ptList.Add(item.Bounds.Location);
                    ptList.Add(new Point(item.Bounds.Right, item.Bounds.Bottom));
                }

                bound = GeometryHelper.ComputeBounds(ptList.ToArray());
            }

            return bound;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the original's viewList
        /// instance, view objects, background picture and ID creator. Only its event handler fields
        /// are emptied. A method that swaps in a new list separates the two pages' lists. Until
        /// then, the in-place restacking methods affect both pages.
        /// </summary>
        public Page CopyAndClearEventHandler()
        {
            Page page = (Page)MemberwiseClone();

            page.ClearEventHandler();
            // Cleared separately because these handlers live in this class, not in the base
            // event fields.
            page.viewClickedAction = null;
            page.viewAddedByOtherAction = null;

            return page;
        }

        #endregion

        //image -------
        private PictureView backImagePictureView;

        /// <summary>
        /// Holds the background picture apart from viewList. Dispose disposes it together with the
        /// views.
        /// </summary>
        public PictureView BackImagePictureView4GC
        {
            get { return backImagePictureView; }
            set { backImagePictureView = value; }
        }

        /// <summary>
        /// A null viewID clears the background picture. Otherwise the ID must name a PictureView in
        /// the list; any other view or an unknown ID returns with no change or event. The chosen
        /// picture is taken out of viewList and unselected. pictureViewSetAsBackImage fires only
        /// with springEvent and carries the ID, which is null when the background was cleared.
        /// </summary>
        public void SetPictureViewAsBackImage(string viewID, bool springEvent)
        {
            if (viewID == null)
            {
                backImagePictureView = null;
            }
            else
            {
                PictureView p = GetView(viewID) as PictureView;
                if (p == null)
                {
                    return;
                }

                viewList.Remove(p);
                backImagePictureView = p;
                backImagePictureView.Selected = false;
                BottomMost(backImagePictureView.ID, false);
            }

            if (springEvent)
            {
                if (pictureViewSetAsBackImage != null)
                {
                    pictureViewSetAsBackImage(pageID, viewID);
                }
            }
        }

        /// <summary>
        /// Disposes the background picture and every view still in the list. The list itself is
        /// kept, and views removed earlier are not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (backImagePictureView != null)
            {
                backImagePictureView.Dispose();
            }

            IEnumerator<IView> v=ViewList.GetEnumerator();
            try
            {
                while (v.MoveNext())
                {
                    IView View=v.Current;
                    View.Dispose();
                }
            }
            finally
            {
                v?.Dispose();
            }
        }
    }
}
