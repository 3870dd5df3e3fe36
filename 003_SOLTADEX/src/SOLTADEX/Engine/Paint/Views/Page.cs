/*
 * Holds the ordered list of drawable views for one whiteboard page and handles adding, removing,
 * selecting, moving, styling, drawing and exporting them. List order is drawing order: Draw paints
 * from first to last and HitTest searches from last to first, so the newest view is on top. Mouse
 * input enters through ClickAt, which may create a view through NewView and OnNewView, raise
 * ViewClicked and update Z-order bookkeeping. Methods with springEvent true, and MoveSlectedViews,
 * hand the change to the PageEventBase broadcast members, while the springEvent-false paths and
 * OnMoveViews apply a change without sending it again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;

using ESBasic;
using ESBasic.ObjectManagement;
using SOLTADEX.Passengers;

namespace SOLTADEX.Engine.Paint.Views
{
    /// <summary>
    /// Serializable so CopyAndClearEventHandler can deep-copy a page; every field marked
    /// NonSerialized comes back null or default in the copy.
    /// </summary>
    [Serializable]
    public class Page:PageEventBase, IPage,IDisposable
    {
        /// <summary>
        /// Views in insertion order, which is also paint order and the reverse of hit-test order.
        /// </summary>
        private List<IView> viewList;

        /// <summary>
        /// ID of the view that ClickAt last made the relative-Z-order view; on the next ClickAt
        /// that view is switched back to an absolute Z-order.
        /// </summary>
        private string lastViewID;

        /// <summary>
        /// Source of new view IDs for NewView, AddViewByOther and ClickAt; it is not serialized, so
        /// a copied page needs it set through ViewIDCreator before views are added.
        /// </summary>
        [NonSerialized]
        private ICreator<string> viewIDCreator;
        private int _pageID;
        /// <summary>
        /// Backing delegate for ViewClicked; ClickAt invokes it with the hit view, which may be
        /// null when nothing is under the point.
        /// </summary>
        [NonSerialized]
        private CbView viewClicked;

        /// <summary>当View被点击时此事件触发
        /// </summary>
        public event CbView ViewClicked
        {
            // When the subscriber is a method on an IView and there is no reference view yet, or
            // the reference view is a GroupView, EnableAll from the base class runs before the
            // handler is added.
            add
            {
                IView view = value.Target as IView;
                if (view != null)
                {
                    if (this.ReferenceView == null || this.ReferenceView is GroupView)
                    {
                        this.EnableAll();
                    }
                }

                this.viewClicked += value;
            }
            remove
            {

                this.viewClicked -= value;
            }
        }
        /// <summary>
        /// Backing delegate for ViewAddedByOther, raised by AddViewByOther only after the copied
        /// view is already in the list.
        /// </summary>
        [NonSerialized]
        private CbView viewAddedByOther;

        /// <summary>当有本地View被其他玩家添加后，此事件触发
        /// </summary>
        public event CbView ViewAddedByOther
        {
            add
            {
                this.viewAddedByOther += value;
            }
            remove
            {

                this.viewAddedByOther -= value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Page(int _pageID, ICreator<string> _viewIDCreator)
        {
            // The view list starts empty; views enter only through NewView, directly or through
            // AddViewByOther and ClickAt.
            this.viewList = new List<IView>();

            this.viewIDCreator = _viewIDCreator;
            this._pageID = _pageID;
        }

        /// <summary>最后一次被点击的View的ID
        /// </summary>
        public string LastViewID
        {
            get
            {
                return this.lastViewID;
            }
        }

        public ICreator<string> ViewIDCreator
        {
            get
            {
                return this.viewIDCreator;
            }
            set
            {
                this.viewIDCreator = value;
            }
        }

        /// <summary>
        /// 板的ID，要保证在一次Session中是唯一的
        /// </summary>
        public int PageID
        {
            get
            {
                return this._pageID;
            }
            set
            {
                this._pageID = value;
            }
        }

        /// <summary>
        /// 图形的个数
        /// </summary>
        public int ViewCount
        {
            get
            {
                return this.viewList.Count;
            }
        }

        /// <summary>
        /// Stored as object and serialized, while the PictureView built from it is not, so after a
        /// copy the background is not drawn until BackImage is set again.
        /// </summary>
        private object backImage;
        [NonSerialized]
        private PictureView backPictureView;

        /// <summary>
        /// 背景图片
        /// </summary>
        public Image BackImage
        {
            get
            {
                return this.backImage as Image;
            }
            // A non-null image is converted to a name through ViewHelper and wrapped in a new
            // PictureView that Draw paints first; null removes the background view.
            set
            {
                this.backImage = value;
                if (value != null)
                {
                    string name = ViewHelper.ConvertImage(value);
                    this.backPictureView = new PictureView(this);
                    this.backPictureView.View_Picture(ViewHelper.CreateImage(name), name);
                }
                else
                {
                    this.backPictureView = null;
                }
            }
        }


        [NonSerialized]
        private Pen pen4Border;

        public Pen Pen4Border
        {
            get
            {
                return this.pen4Border;
            }
        }
        /// <summary>
        /// Set only by OnNewView, so it is the most recently added view, not the last one clicked.
        /// </summary>
        [NonSerialized]
        private IView referenceView;

        /// <summary>最后一次Click或者新Add的View
        /// </summary>
        public IView ReferenceView
        {
            get
            {
                return this.referenceView;
            }
        }
        /// <summary>
        /// Builds a new list on each call, so callers such as RemoveSelectedViews can remove views
        /// from the page while iterating it.
        /// </summary>
        public IList<IView> SelectedViewList
        {
            get
            {
                List<IView> lstView = new List<IView>();
                foreach (IView item in this.viewList)
                {
                    if (item.Selected)
                    {
                        lstView.Add(item);
                    }
                }

                return lstView;
            }
        }

        /// <summary>选中的第一个view
        /// </summary>
        public IView FirstSelectedView
        {
            // Linear scan in list order; returns null when nothing is selected.
            get
            {
                foreach (IView item in this.viewList)
                {
                    if (item.Selected)
                    {
                        return item;
                    }
                }

                return null;
            }
        }
        /// <summary>
        /// Null means no fixed boundary: GetBoundary then computes one from the views and the
        /// background image, while Print needs it set because it reads Value.
        /// </summary>
        private Rectangle? boundary;

        /// <summary>板所在于设备上的边界
        /// </summary>
        public Rectangle? Boundary
        {
            get
            {
                return this.boundary;
            }
            set
            {
                this.boundary = value;
            }
        }
        private bool displayBorder;

        /// <summary>决定是否使用边框
        /// </summary>
        public bool DisplayBorder
        {
            get
            {
                return this.displayBorder;
            }
            set
            {
                this.displayBorder = value;
            }
        }
        /// <summary>
        /// Read by OnNewView, which sets every newly added view's Selected flag to this value, true
        /// or false.
        /// </summary>
        private bool newViewSelected;

        /// <summary>当有新的图像被添加后如果NewViewSelected为true，该图像变为选中状态
        /// </summary>
        public bool NewViewSelected
        {
            get
            {
                return this.newViewSelected;
            }
            set
            {
                this.newViewSelected = value;
            }
        }
        #region 图形的添加与删除

        /// <summary>订阅所有View的ViewClicked事件
        /// </summary>
        public void SubscribeAllViewsEvents()
        {
            // Moves each view's pending ClickedHandler into viewClicked and then clears it, so a
            // second call adds nothing more for that view.
            foreach (IView v in this.viewList)
            {
                if (v.ClickedHandler != null)
                {
                    this.viewClicked += v.ClickedHandler;
                    v.ClickedHandler = null;
                }
            }
        }

        /// <summary>处理新添加的View，订阅事件处理程序
        /// </summary>
        /// <param name="view"></param>
        public void OnNewView(IView view)
        {
            // A GroupView added while another view is selected stays in the list, since NewView
            // already added it, but gets no PageID, click subscription, selection change or
            // reference-view update.
            if (this.FirstSelectedView != null && view.ViewType == ViewTypes.Group)
            {
                return;
            }
            view.PageID = this._pageID;
            this.viewClicked += view.ClickedHandler;

            if (this.newViewSelected)
            {
                view.Selected = true;
            }
            else
            {
                view.Selected = false;
            }
            this.referenceView = view;
        }

        /// <summary>图像的添加
        /// </summary>
        /// <param name="view"></param>
        public string NewView(IView view)
        {
            // The view is added before it gets its ID and before OnNewView runs, so it is already
            // in the list when OnNewView checks FirstSelectedView.
            this.viewList.Add(view);
            string viewID = this.viewIDCreator.Create();
            view.ID = viewID;

            this.OnNewView(view);
            return viewID;
        }
        [NonSerialized]
        private Point startPoint;
        /// <summary>
        /// Adds its own copy from CopyForTrans rather than the source instance, then tells
        /// ViewAddedByOther subscribers; a null source does nothing.
        /// </summary>
        private void AddViewByOther(IView source)
        {
            if (source == null)
            {
                return;
            }
            IView view = source.CopyForTrans();
            view.ID = this.viewIDCreator.Create();
            NewView(view);
            if (this.viewAddedByOther != null)
            {
                this.viewAddedByOther(view);
            }
        }
        #endregion

        #region 样式操作
        /// <summary>
        /// Like the five setters after it, this looks the view up by ID and does nothing when the
        /// ID is unknown.
        /// </summary>
        private void SetViewName(string viewID, string viewName)
        {
            IView view = this.GetView(viewID);
            if (view == null)
            {
                return;
            }
            view.ViewName = viewName;
        }

        private void SetViewFont(string viewID, TextFont font)
        {
            IView view = this.GetView(viewID);
            if (view == null)
            {
                return;
            }
            view.Font = font;
        }

        private void SetViewLineWidth(string viewID, float lineWidth)
        {
            IView view = this.GetView(viewID);
            if (view == null)
            {
                return;
            }
            view.LineWidth = lineWidth;
        }

        private void SetViewDashLine(string viewID, bool useDashLine)
        {
            IView view = this.GetView(viewID);
            if (view == null)
            {
                return;
            }
            view.UseDashLine = useDashLine;
        }

        private void SetViewLineColor(string viewID, Color color)
        {
            IView view = this.GetView(viewID);
            if (view == null)
            {
                return;
            }
            view.LineColor = color;
        }

        private void SetViewFillColor(string viewID, Color color)
        {
            IView view = this.GetView(viewID);
            if (view == null)
            {
                return;
            }
            view.FillColor = color;
        }
        #endregion

        #region 移动，删除，位置变化，尺寸变化,旋转等
        /// <summary>删除标示为viewID的View
        /// </summary>
        /// <param name="viewID"></param>
        public void RemoveView(string viewID)
        {
            this.OnRemoveView(viewID);
        }

        /// <summary>删除标示为viewID的View
        /// </summary>
        /// <param name="viewID"></param>
        public void OnRemoveView(string viewID)
        {
            // Only a view that casts to View is removed; otherwise nothing happens and viewRemoved
            // is not raised. The event fires after removal with this page's ID and the view ID.
            View view = this.GetView(viewID) as View;
            if (view == null)
            {
                return;
            }
            this.viewList.Remove(view);

            if (this.viewRemoved != null)
            {
                this.viewRemoved(this._pageID, viewID);
            }
        }

        /// <summary>调整尺寸，调节view的宽高。如果springEvent标示是本端模拟扩散出去的行为，false表示是来自网络消息的改变
        /// </summary>
        /// <param name="action"></param>
        /// <param name="endPt"></param>
        /// <param name="springEvent"></param>
        public void ResizeView(IResizeAction action, Point endPt, bool springEvent)
        {
            // The resize is always applied here; it is broadcast only when springEvent is true, so
            // a change received from the network is not sent out again.
            action.Execute(endPt);

            if (springEvent)
            {
                this.BroadcastMessage("ResizeView", this._pageID, action.View.ID, endPt);
            }
        }

        /// <summary>返回ID为viewID的view
        /// </summary>
        /// <param name="viewID"></param>
        /// <returns></returns>
        public IView GetView(string viewID)
        {
            // Linear search by ID; with duplicate IDs the earliest view in the list wins, and null
            // means not found.
            foreach (IView item in this.viewList)
            {
                if (item.ID == viewID)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary> 集合中所有图像移动一段距离
        /// </summary>
        /// <param name="viewIDs"></param>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public void OnMoveViews(ICollection<string> viewIDs, int deltX, int deltY)
        {
            // Applies a move received for a set of IDs, skipping unknown ones, and broadcasts
            // nothing.
            foreach (string viewID in viewIDs)
            {
                IView view = this.GetView(viewID);
                if (view != null)
                {
                    view.Move(deltX, deltY);

                }
            }
        }

        /// <summary>所有被选中的图像都进行一个移动操作
        /// </summary>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public void MoveSlectedViews(int deltX, int deltY)
        {
            foreach (IView view in this.viewList)
            {
                if (view.Selected)
                {
                    view.Move(deltX, deltY);
                }
            }
            // Sends the selected IDs and the delta as "MoveViews", the same data OnMoveViews needs
            // to repeat the move, and only when BroadcastEvent has subscribers.
            if (this.BroadcastEvent != null)
            {
                this.BroadcastEvent("MoveViews", this.PageID, this.GetSelectedViewIDs(), deltX, deltY);
            }
        }

        /// <summary>
        /// 旋转图像到指定角度
        /// </summary>
        /// <param name="viewID"></param>
        public void RotateView(string viewID, RotateAngle angle, bool springEvent)
        {
            IView view = this.GetView(viewID);
            if (view == null)
            {
                return;
            }

            // The angle is set directly, not added to the current one; an unknown ID returns
            // before anything is broadcast.
            view.RotateAngle = angle;
            if (springEvent)
            {
                this.BroadcastMessage("RotateView", this.PageID, viewID, angle);
            }
        }

        #endregion
        #region 绘图

        public void Draw(Graphics g)
        {
            // The background goes first so that every view paints over it, then views in list
            // order so later views cover earlier ones.
            if (backPictureView != null)
            {
                backPictureView.Draw(g);
            }

            foreach (IView view in this.viewList)
            {
                view.Draw(g);
            }
        }

        public void Print(Graphics g)
        {
            // Fits Boundary into the visible clip: for a 800x600 clip and a 1600x900 boundary the
            // scale is min(0.5, 0.667) = 0.5.
            g.PageUnit = GraphicsUnit.Pixel;
            GraphicsState gs = g.Save();
            float scale = Math.Min(g.VisibleClipBounds.Width / this.Boundary.Value.Width, g.VisibleClipBounds.Height / this.Boundary.Value.Height);
            g.ScaleTransform(scale, scale);
            // Because the translation is prepended, a point is first shifted by the boundary
            // origin and then scaled, so the boundary's top-left corner prints at (0,0). The saved
            // state is restored afterwards, leaving the caller's Graphics as it was.
            g.TranslateTransform(-this.Boundary.Value.X, -this.Boundary.Value.Y);
            this.Draw(g);
            g.Restore(gs);
        }


        #endregion

        #region 选取操作

        public void Clear(bool springEvent)
        {
            // Empties the list without disposing the views or raising viewRemoved for each one;
            // peers get a single "ClearPage" message when springEvent is true.
            this.viewList.Clear();

            if (springEvent)
            {
                this.BroadcastMessage("ClearPage", this._pageID);
            }
        }

        public void SelectAll()
        {
            this.SelectStatusChange(true);
        }

        public void SelectNone()
        {
            this.SelectStatusChange(false);
        }

        /// <summary>
        /// Sets the flag on top-level views only; items inside a GroupView are not visited here.
        /// </summary>
        private void SelectStatusChange(bool selected)
        {
            foreach (IView view in this.viewList)
            {
                view.Selected = selected;
            }
        }


        /// <summary>找到鼠标点击的图形
        /// </summary>
        /// <param name="pt"></param>
        public IView HitTest(Point pt)
        {
            //反序，因为后添加到Page中的图像在上面
            for (int i = this.viewList.Count - 1; i >= 0; i--)
            {
                // Returns the topmost view whose own HitTest accepts the point, or null when none
                // does.
                IView view = this.viewList[i];
                if (view.HitTest(pt))
                {
                    return view;
                }
            }

            return null;
        }


        /// <summary>框选区域内的图像，并选中GroupView的所有item
        /// </summary>
        /// <param name="rect"></param>
        public void GroupChoose(Rectangle rect, bool ctrlKeyUsed)
        {
            IView view = null;
            int count = this.viewList.Count;
            // FirstSelectedView is read again on each pass, and views before index i are already
            // deselected, so each pass sees the first selected view from index i onward.
            for (int i = 0; i < count; i++)
            {
                view = this.viewList[i];
                if (!Rectangle.Intersect(rect, view.Rectangle).IsEmpty)
                {
                    view.AddRegion(this.FirstSelectedView, rect);
                }
                else
                {
                    view.ResetRegion(this.FirstSelectedView);
                }
                // All top-level views end up unselected and with HasOperation cleared, whether or
                // not they intersect the rectangle.
                view.Selected = false;
                view.HasOperation = false;
            }

            // Second pass selects every item inside each GroupView, whatever the rectangle
            // covered.
            for (int i = 0; i < count; i++)
            {
                view = this.viewList[i];
                GroupView gView = view as GroupView;
                if (gView != null)
                {
                    foreach (View subView in gView.viewList)
                    {
                        subView.Selected = true;
                    }
                }
            }
        }

        public void ClickAt(IPanel panel, Point pt, bool ctrlKeyUsed, CoordinateTransformatter transformatter)
        {
            //无论添加新View还是点击原来View都触发AddingNewView事件
            if (this.AddingNewView != null)
            {
                this.AddingNewView(null);
            }

            // Without Ctrl every view is deselected here, so the create branch below finds a
            // selected view only if Ctrl is held or an AddingNewView handler selected one.
            if (!ctrlKeyUsed)
            {
                this.SelectNone();
            }

            bool opFinified = false;
            // _start is cleared at once, so only one click per start creates a view. The selected
            // view serves as a style template: a copy spanning startPoint to the click point gets
            // a fresh ID and goes through NewView.
            if (this._start)
            {
                this._start = false;
                this._end = pt;
                if (this.FirstSelectedView != null)
                {
                    IView viewNew = this.FirstSelectedView;

                    //FirstSelectedView为参照View，将会复制一个和参照View一样样式的新View
                    IView view = viewNew.CreateNewView(panel, this.startPoint, _end, transformatter);
                    view.ID = this.viewIDCreator.Create();
                    //OnNewView在NewView中被调用了
                    NewView(view);
                    opFinified = true;
                }
                else
                {
                    if (this.viewClicked != null)
                    {
                        this.viewClicked(this.HitTest(pt));
                    }
                }

            }
            else
            {
                if (this.viewClicked != null)
                {
                    this.viewClicked(this.HitTest(pt));
                }
            }



            // With BaseZorder 3 and a reference Zorder of 5, BaseZorder becomes 5; the previously
            // tracked view with Zorder 2 becomes absolute 7, and the reference view becomes the
            // relative one.
            if (this.ReferenceView != null)
            {

                this.BaseZorder = Math.Max(this.BaseZorder, this.ReferenceView.Zorder);

                if (this.lastViewID != null)
                {
                    IView lastView = this.GetView(this.lastViewID);
                    if (lastView != null)
                    {
                        lastView.UseRelativeZorder = false;
                        lastView.Zorder += BaseZorder;
                    }
                }
                this.ReferenceView.UseRelativeZorder = true;
                this.lastViewID = this.ReferenceView.ID;
            }

            // After a view is created, each selected view is passed to ViewClicked, which may
            // include the new view when NewViewSelected is true.
            if (opFinified && this.viewClicked != null)
            {

                foreach (IView view in this.viewList)
                {
                    if (view.Selected)
                    {
                        this.viewClicked(view);
                    }
                }
            }
        }
        #endregion
        #region 层次调整
        public void ClickRightMouseButton(Point pt)
        {
            // Raises the event with 0, and only when a view lies under the point.
            if (this.RightMouseButtonClicked != null)
            {
                if (this.HitTest(pt) != null)
                {
                    this.RightMouseButtonClicked(0);
                }
            }
        }
        /// <summary>删除选中的图像
        /// </summary>
        public void RemoveSelectedViews()
        {
            // Works on the snapshot from SelectedViewList, so removing from viewList does not
            // break this loop.
            IList<IView> lsView = this.SelectedViewList;
            foreach (IView view in lsView)
            {
                this.RemoveView(view.ID);
            }
        }

        /// <summary>水平排序
        /// </summary>
        /// <param name="centerY"></param>
        public void SortH(int centerY)
        {
            int count = this.viewList.Count;
            for (int i = 0; i < count; i++)
            {
                this.viewList[i].SortH(centerY);
            }
        }

        /// <summary>垂直排序
        /// </summary>
        /// <param name="centerX"></param>
        public void SortV(int centerX)
        {
            int count = this.viewList.Count;
            for (int i = 0; i < count; i++)
            {
                this.viewList[i].SortV(centerX);
            }
        }

        /// <summary>设置所有被选中的状态的线颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetLineColor4SelectedViews(Color color)
        {
            // The foreach casts each element to View, so every item in the list must be a View;
            // this holds for the four similar setters below as well.
            foreach (View view in this.viewList)
            {
                if (view.Selected)
                {
                    view.LineColor = color;
                }
            }
        }

        /// <summary>设置所有被选中的状态的填充颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetFilledColor4SelectedViews(Color color)
        {
            foreach (View view in this.viewList)
            {
                if (view.Selected)
                {
                    view.FillColor = color;
                }
            }
        }

        /// <summary>设置所有被选中的状态的线宽
        /// </summary>
        /// <param name="lineWidth"></param>
        public void SetLineWidth4SelectedViews(float lineWidth)
        {
            foreach (View view in this.viewList)
            {
                if (view.Selected)
                {
                    view.LineWidth = lineWidth;
                }
            }
        }

        /// <summary>设置所有被选中的状态的线的虚线属性
        /// </summary>
        /// <param name="lineDash"></param>
        public void SetLineDash4SelectedViews(bool lineDash)
        {
            foreach (View view in this.viewList)
            {
                if (view.Selected)
                {
                    view.UseDashLine = lineDash;
                }
            }
        }
        /// <summary>设置所有被选中的状态的字体
        /// </summary>
        /// <param name="font"></param>
        public void SetTextFont4SelectedViews(TextFont font)
        {
            foreach (View view in this.viewList)
            {
                if (view.Selected)
                {
                    view.Font = font;
                }
            }
        }

        /// <summary>将Page的ID为viewID的view移动到最前面
        /// </summary>
        /// <param name="viewID"></param>
        public void TopMost(string viewID, bool springEvent)
        {
            // TopMost and the three step methods below all go through the base SetZorder with
            // their own ZorderChange value and the caller's springEvent.
            this.SetZorder(viewID, ZorderChange.TopMost, springEvent);
        }

        /// <summary>将Page的ID为viewID的view移动到最后面
        /// </summary>
        /// <param name="viewID"></param>
        public void BottomMost(string viewID, bool springEvent)
        {
            this.SetZorder(viewID, ZorderChange.BottomMost, springEvent);
        }

        /// <summary>将Page的ID为viewID的view向上移动一层次结构
        /// </summary>
        /// <param name="viewID"></param>
        public void TopStep(string viewID, bool springEvent)
        {
            this.SetZorder(viewID, ZorderChange.TopStep, springEvent);
        }

        /// <summary> 将Page的ID为viewID的view向下移动一层次结构
        /// </summary>
        /// <param name="viewID"></param>
        public void BottomStep(string viewID, bool springEvent)
        {
            this.SetZorder(viewID, ZorderChange.BottomStep, springEvent);
        }
        #endregion
        #region help
        /// <summary>测试尺寸改变的句柄
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public IResizeAction HotPointTest(Point pt)
        {
            // Only the first selected view is tested for a resize handle; with nothing selected
            // the result is null.
            if (this.FirstSelectedView != null)
            {
                return this.FirstSelectedView.CalculateAnchorPoint(false, pt);
            }
            else
            {
                return null;
            }
        }

        /// <summary>获得所有图像集合
        /// </summary>
        /// <returns></returns>
        public List<IView> GetAllViews()
        {
            // Returns the internal list itself, not a copy, so changes made by the caller change
            // the page.
            return this.viewList;
        }

        /// <summary>页的边界
        /// </summary>
        /// <returns></returns>
        public Rectangle GetBoundary()
        {
            // A set Boundary is returned as is; otherwise the result is the union of all view
            // rectangles, or Rectangle.Empty when there are no views.
            if (this.boundary.HasValue)
            {
                return this.boundary.Value;
            }
            else
            {
                Rectangle boundary = Rectangle.Empty;
                if (this.viewList.Count > 0)
                {
                    boundary = this.viewList[0].Rectangle;
                    for (int i = 1; i < this.viewList.Count; i++)
                    {
                        boundary = Rectangle.Union(boundary, this.viewList[i].Rectangle);
                    }
                }
                // The background image is taken as lying at (0,0) with its own size and is merged
                // into the computed boundary.
                if (this.BackImage != null)
                {
                    boundary = Rectangle.Union(boundary, new Rectangle(0, 0, this.BackImage.Width, this.BackImage.Height));
                }
                return boundary;
            }
        }
        #endregion
        #region 保存图片
        /// <summary> 保存图片
        /// </summary>
        /// <returns></returns>
        public Bitmap SaveBitmap()
        {
            return this.SaveBitmap(Rectangle.Empty);
        }

        /// <summary>保存一个局部图片
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public Bitmap SaveBitmap(Rectangle rect)
        {
            Rectangle boundary;
            // A zero width or height means the whole page: the rectangle then comes from
            // GetBoundary.
            if (rect.Width == 0 || rect.Height == 0)
            {
                boundary = this.GetBoundary();
            }
            else
            {
                boundary = rect;
            }

            int imageWidth = boundary.Width;
            int imageHeight = boundary.Height;
            // An empty area gives null instead of a bitmap.
            if (imageWidth * imageHeight == 0)
            {
                return null;
            }

            Bitmap bitmap = new Bitmap(imageWidth, imageHeight);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            graphics.Clear(Color.White);
            // With a boundary of (10,20,300,200) the bitmap is 300x200, and this shift moves the
            // point (10,20) to pixel (0,0).
            graphics.TranslateTransform(-boundary.X, -boundary.Y);

            // Only the views are drawn, on a white fill; unlike Draw, this does not paint the
            // background picture.
            for (int i = 0; i < this.viewList.Count; i++)
            {
                this.viewList[i].Draw(graphics);
            }
            return bitmap;
        }
        #endregion

        #region 复制
        public Page CopyAndClearEventHandler()
        {
            // The copy holds its own viewList, IDs, PageID, boundary and flags, and every view in
            // the list must itself serialize for this to succeed.
            BinaryFormatter formatter = new BinaryFormatter();
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                // This is a deep copy through BinaryFormatter. NonSerialized fields come back null
                // or default, including viewIDCreator, the pen, the reference view and the click and
                // added-by-other events, so ViewIDCreator must be set again before views are added.
                formatter.Serialize(stream, this);
                stream.Position = 0;

                Page obj = (Page)formatter.Deserialize(stream);
                return obj;
            }

        }

        #endregion

        #region IDisposable 成员

        #region 释放资源

        public void Dispose()
        {
            // Disposes the border pen, the reference view, every listed view and the background
            // view, then nulls them, so a second call finds nothing left to release.
            if (this.pen4Border != null)
            {
                this.pen4Border.Dispose();
                this.pen4Border = null;
            }

            if (this.referenceView != null)
            {
                this.referenceView.Dispose();
                this.referenceView = null;
            }

            if (this.viewList != null)
            {
                foreach (IView view in this.viewList)
                {
                    view.Dispose();
                }
                // With viewList null, members that read it, such as ViewCount or Draw, can no
                // longer be used on this page.
                this.viewList = null;
            }

            if (this.backPictureView != null)
            {
                this.backPictureView.Dispose();
                this.backPictureView = null;
            }
        }
        #endregion
        #endregion
    }
}
