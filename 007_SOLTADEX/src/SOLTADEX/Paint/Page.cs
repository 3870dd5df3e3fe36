/*
 * Keeps one drawing page: an ordered list of views (shapes) in which the first entry is drawn
 * lowest, plus an optional background picture, a selection state and an optional boundary
 * rectangle. Editing methods (add, remove, move, resize, rotate, restack, restyle) change the list
 * or the views, then raise the matching notification and usually a general viewChanged
 * notification through the event fields of PageEventBase. Methods whose names start with "On", and
 * the ones called with springEvent false, apply a change without raising its specific
 * notification. Adding and removing builds a new list and swaps it in, while restacking reorders
 * the current list in place. Draw paints the backgrounds, then the views from bottom to top, then
 * the border, under a lock.
 */
using System;
using System.Collections.Generic;

using ESBasic;
using ESBasic.ObjectManagement;
using System.Drawing;

using SOLTADEX.Passive;
using ESBasic.Geometry;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 一个实例对象代表一个页面，页面上有很多图形。
    /// </summary>
    [Serializable]
    public class Page : PageEventBase, IPage, IDisposable
    {
        #region 属性
        /// <summary>
        /// Index order is stacking order: index 0 is painted first and so lies lowest, and HitTest
        /// searches from the last index down so the topmost view wins.
        /// </summary>
        List<IView> viewList = new List<IView>();  //所有图形；列表开始的为下层图形；
        /// <summary>
        /// 页面中的图形列表
        /// </summary>
        public List<IView> ViewList
        {
            get { return viewList; }
            set { viewList = value; }
        }

        /// <summary>
        /// Starts at "-1" and changes only when NewView generates a new ID, so it stays unchanged
        /// when views are added with an already valid ID or through OnNewView.
        /// </summary>
        string lastViewID = "-1"; //viewID=2位数标号+3位图形类型（prefix）+6位流水号
        /// <summary>
        /// 最近生成的ViewID
        /// </summary>
        public string LastViewID { get { return lastViewID; } }
        /// <summary>
        /// Marked NonSerialized, so after binary deserialization this field is null; the property
        /// getter below recreates it on first use, which is why code in this class goes through
        /// ViewIDCreator rather than reading the field.
        /// </summary>
        [NonSerialized]
        ICreator<string> viewIDCreator = new ViewIDCreator();//支持多页更新的viewID生成策略
        /// <summary>
        /// ViewID生成策略
        /// </summary>
        [Annotations.GuardedMember()]
        public ICreator<string> ViewIDCreator
        {
            // Lazily recreates the default creator whenever the field is null, which covers
            // deserialized pages and a null assigned through the setter.
            get
            {                
                if (this.viewIDCreator == null)
                {
                    this.viewIDCreator = new ViewIDCreator();
                }
                return this.viewIDCreator;
            }
            set { viewIDCreator = value; }
        }

        int pageID = 0;//页面ID
        /// <summary>
        /// 页面ID
        /// </summary>
        public int PageID { get { return this.pageID; } set { this.pageID = value; } }

        /// <summary>
        /// 页面上的图形数目
        /// </summary>
        public int ViewCount { get { return this.viewList.Count; } }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_pageID"></param>
        /// <param name="_viewIDCreator"></param>
        public Page(int _pageID, ICreator<string> _viewIDCreator)
        {
            this.pageID = _pageID;
            // A null creator argument falls back to the default ViewIDCreator, so NewView can
            // always generate IDs.
            this.viewIDCreator = _viewIDCreator ?? new ViewIDCreator(); ;
        }

        /// <summary>
        /// 浅拷贝，并清除事件处理器
        /// </summary>
        /// <returns></returns>
        public Page CopyAndClearEventHandler()
        {
            // MemberwiseClone is shallow: the copy shares the same viewList instance and the same
            // view objects. In-place reorders such as TopMost therefore show in both pages, while
            // add and remove swap in a new list and leave the two pages diverging.
            Page result = (Page)this.MemberwiseClone();
            // ClearEventHandler comes from the base class; the two delegates declared in this
            // class are cleared separately on the next lines, since that call does not reach them.
            result.ClearEventHandler();
            result.clickDelegate = null;
            result.viewAddedByOther = null;
            return result;
        }
        #endregion

        #region 事件

        /// <summary>
        /// Backing delegate for ViewClicked, raised by HandleClickedView and ClickRightMouseButton;
        /// it is not serialized, so a deserialized page has no subscribers.
        /// </summary>
        [field: NonSerialized()]
        event CbView clickDelegate; 
        /// <summary>
        /// 图形被点击事件
        /// </summary>
        public event CbView ViewClicked
        {
            add { this.clickDelegate += value; }
            remove { this.clickDelegate -= value; }
        }

        /// <summary>
        /// Raised only by OnNewView, with the page ID and the added view, for views that enter the
        /// page from outside rather than through NewView.
        /// </summary>
        [NonSerialized]
        CbView viewAddedByOther;
        /// <summary>
        /// 其它的图形被该页面添加（而不是从这个view被添加）。激发的原因：Undo之后，执行被Undo的操作，被Undo且添加的图形，将原来的返回。这时候viewPage收到事件；
        /// </summary>
        public event CbView ViewAddedByOther
        {
            add { viewAddedByOther += value; }
            remove { viewAddedByOther -= value; }
        }
        #endregion     

        #region 背景图片
        /// <summary>
        /// Not serialized, so after deserialization BackImage reads null while BackImageLocation
        /// keeps its value.
        /// </summary>
        [NonSerialized]
        PictureView backImagePictureView;

        /// <summary>
        /// 增加一个Backgown背景图片（一个页面有至多一个背景图片）；
        /// 背景图片设置为null则清除背景图片；
        /// </summary>
        [Annotations.GuardedMember()]
        public SoltadexImage BackImage
        {
            // Returns the image held by the internal picture view, or null when no background
            // image is set.
            get {return backImagePictureView != null ? backImagePictureView.Image : null;}
            set
            {
                if (value == null)
                {
                    this.backImagePictureView = null;
                }
                else if (this.backImagePictureView == null || value != this.backImagePictureView.Image) //没有旧图片或者图片改变；
                {
                    // A new PictureView is built only when there was none or the image differs,
                    // and it is placed at the stored BackImageLocation; assigning the same image
                    // again keeps the existing view and its position.
                    this.backImagePictureView = new PictureView(value);
                    this.backImagePictureView.ChangeLocation(this.backImageLocation);                    
                }
            }
        }

        /// <summary>
        /// Kept separately from the picture view so a location set before any image is assigned is
        /// applied when the image arrives in the BackImage setter.
        /// </summary>
        Point backImageLocation = new Point(0,0);
        /// <summary>
        /// BackImage的当前起始位置
        /// </summary>
        public Point BackImageLocation
        {
            get { return backImageLocation; }
            set 
            {
                // Stores the location first, then moves an existing background view to it, so the
                // stored location and the picture stay in step.
                this.backImageLocation = value;
                if(this.backImagePictureView !=null)
                {
                    this.backImagePictureView.ChangeLocation(this.backImageLocation);
                }
            }
        }
        #endregion 背景图片

        #region 选中状态
        /// <summary>
        /// Cached view for the property window; it is set by left and right clicks, may be null,
        /// and is not cleared by SelectNone, so it can still point at a view that is no longer
        /// selected.
        /// </summary>
        [field: NonSerialized()]
        IView curentRpView;
        /// <summary>
        /// 参考图形，仅仅用于属性窗口显示。
        /// </summary>                 
        public IView ReferenceView
        {
            get
            {
                // Fills an empty cache with the first selected view, which is the lowest selected
                // one in the stack; once set, the cached view is returned until a click replaces
                // it.
                while (this.curentRpView == null && this.SelectedViewList.Count > 0)
                {
                    curentRpView = this.SelectedViewList[0];
                }
                return this.curentRpView;
            }
        }

        /// <summary>
        /// 当前选中的图形
        /// </summary>
        public IList<IView> SelectedViewList 
        {
            get 
            {
                // Builds a fresh list on every read by scanning all views, so callers can change
                // selection while iterating the result; in a loop, read it once rather than on
                // each step.
                IList<IView> result = new List<IView>();
                foreach (IView a in this.viewList)
                {
                    if (a.Selected)
                    {
                        result.Add(a);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 返回第一个选中的图形（采用自底向上的策略）；
        /// 如果都没有选中，如果返回Null；
        /// </summary>
        public IView FirstSelectedView 
        {
            get 
            {
                IView result = null;
                // Scans from index 0, so with views [A, B, C] and B and C selected, B is returned.
                foreach (IView a in this.viewList)
                {
                    if (a.Selected)
                    {
                        result = a;
                        break;
                    }
                }
                return result;
            }
        }
        #endregion 选中状态

        #region 页面边界相关

        #region 边界属性

        /// <summary>
        /// Null means no constraint: NewView accepts any bounds and GetBoundary computes the extent
        /// from the views.
        /// </summary>
        Nullable<Rectangle> boundary;
        /// <summary>
        /// 图形操作区域约束。当向页面里面添加一个图形时，如果其bounds超越该边界，则会算法失败。
        /// </summary>
        public Nullable<Rectangle> Boundary
        {
            get { return boundary; }
            set 
            { 
                this.boundary = value;
                // Pushes the new value into every current view's CanvasBoundary; views added later
                // receive it in NewView and OnNewView.
                foreach(IView view in this.viewList)
                {
                    view.CanvasBoundary = this.boundary;
                }
            }
        }

        /// <summary>
        /// Read by Draw; when true a red border is painted around GetBoundary().
        /// </summary>
        bool displayBorder = true;
        /// <summary>
        /// 是否描绘边界
        /// </summary>
        public bool DisplayBorder { get { return displayBorder; } set { this.displayBorder = value; } }
                      
        /// <summary>
        /// 标志添加的新图形是否被选中；
        /// </summary>
        bool newViewSelected = false;

        /// <summary>
        /// 标志添加的新图形是否被选中；
        /// </summary>
        public bool NewViewSelected { get { return newViewSelected; } set { this.newViewSelected = value; } }
        #endregion 边界属性

        /// <summary>
        /// Draw takes this lock around a whole paint pass. No other member takes it, so list
        /// changes are not held off by it.
        /// </summary>
        object drawLocker = new object();
        /// <summary>
        /// Compared with the boundary's location in Draw to decide between painting two edges and a
        /// full rectangle.
        /// </summary>
        Point gcMinimumPt = new Point(0, 0);

        /// <summary>
        /// 订阅所有图形的事件
        /// </summary>
        public void SubscribeAllViewsEvents()
        { 
            // Each call adds the page's handlers again; calling it for views that are already
            // subscribed makes each of their changes reach the page twice.
            foreach(IView v in this.viewList)
            {
                this.SubscribeOneVisWidgetEvents(v);
            }
        }

        /// <summary>
        /// 由外部添加图形（该图形为选中状态），并激发ViewAddedByOther事件
        /// </summary>
        /// <param name="view"></param>
        public void OnNewView(IView view)
        {
            // The incoming view becomes the only selected view; unlike NewView it is not checked
            // against Boundary and gets no new ID.
            this.SelectNone();
            view.Selected = true;
            view.CanvasBoundary = this.boundary;
            // Copies the list, appends and swaps the reference, so a loop already enumerating the
            // old list is not broken by the addition.
            List<IView> temp = new List<IView>(this.viewList);
            temp.Add(view);
            this.viewList = temp;
            this.SubscribeOneVisWidgetEvents(view);
            // Only ViewAddedByOther is raised here; viewAdded and viewChanged are not, so
            // listeners that replicate local additions are not triggered again.
            if (this.viewAddedByOther != null)
            {
                this.viewAddedByOther(this.PageID, view);
            }
        }
        #endregion 页面边界相关

        #region 添加图形
        /// <summary>
        /// 添加新的图形；NewViewSelected为true时该图形为选中状态；
        /// 返回添加的图形ID。没有添加成功，返回null；
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public string NewView(IView view)
        {
            return this.NewView(view, false); 
        }

        /// <summary>
        /// 添加新的图形；NewViewSelected为true时该图形为选中状态；
        /// 返回添加的图形ID。没有添加成功，返回null；
        /// </summary>
        /// <param name="view"></param>
        /// <param name="idIsValid"></param>
        /// <returns></returns>
        public string NewView(IView view, bool idIsValid)
        {
            // Boundary check: with Boundary (0,0,800,600), a view whose Bounds is (750,10,100,50)
            // reaches x=850 and is rejected with null, unless its CheckBoundary is false.
            if (this.boundary != null)
            {
                Rectangle bd = (Rectangle)this.boundary;
                if (view.CheckBoundary && !bd.Contains(view.Bounds))
                {
                    return null;
                }
            }
                        
            // When idIsValid is false, the page's creator supplies a fresh ID and LastViewID
            // records it; when true, the view keeps its own ID and no uniqueness check is made.
            if (!idIsValid)
            {
                this.lastViewID = this.ViewIDCreator.Create();
                view.ID = this.lastViewID;
            }

            //处理边界
            view.CanvasBoundary = this.boundary;        

            //添加图形
            List<IView> temp = new List<IView>(this.viewList);
            // The list is copied and replaced rather than changed in place, so enumerators of the
            // previous list stay valid.
            temp.Add(view);
            this.viewList = temp;

            //页面订阅图形事件
            this.SubscribeOneVisWidgetEvents(view);

            //处理选中状态
            if (this.newViewSelected)
            {
                // HandleClickedView with ctrl false clears other selections, selects the new view
                // and raises ViewClicked; otherwise every view, the new one included, ends up
                // unselected.
                this.HandleClickedView(view, false);
            }
            else
            {
                SelectNone();
            }

            // viewAdded fires after the view is in the list, subscribed and selected as
            // configured, so handlers see the final state; viewChanged follows it.
            if (this.viewAdded != null)
            {
                this.viewAdded(this.PageID, view);
            }
                       
            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
            // Returns the ID the view now carries, whether generated above or supplied by the
            // caller.
            return view.ID; 
        }
        #endregion 添加图形

        #region 图形自身状态改变时自身激发的事件（图形因用户操作而自己激发的事件）

        /// <summary>
        /// WPage订阅所有VisiWidget自身发生变化激发的所有事件
        /// </summary>
        private void SubscribeOneVisWidgetEvents(IView a)
        {
            // Each view property change is routed to a private handler that raises the matching
            // page event with PageID and then viewChanged.
            a.LineWidthChanged += new ESBasic.CbGeneric<string, float>(a_LineWidthChanged);
            a.LineColorChanged += new ESBasic.CbGeneric<string, Color>(a_LineColorChanged);
            a.LineDashChanged += new CbGeneric<string, bool>(a_LineDashChanged);
            a.FilledColorChanged += new ESBasic.CbGeneric<string, Color>(a_FilledColorChanged);            
            a.ContentChanged += new ESBasic.CbGeneric<string, string>(a_ContentChanged);
            a.TextFontChanged += new CbGeneric<string, TextFont>(a_TextFontChanged);
            
        }

        /// <summary>
        /// Like every handler below it, this forwards the view's two arguments with PageID added in
        /// front, then raises the general viewChanged.
        /// </summary>
        private void a_ContentChanged(string arg1, string arg2)
        {
            if (this.contentChanged != null)
            {
                this.contentChanged(this.PageID, arg1, arg2);
            }
           
            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }

        private void a_TextFontChanged(string arg1, TextFont arg2)
        {
            if (this.textFontChanged != null)
            {
                this.textFontChanged(this.PageID, arg1, arg2);
            }
            

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }

        private void a_LineWidthChanged(string arg1, float arg2)
        {
            if (this.lineWidthChanged != null)
            {
                this.lineWidthChanged(this.PageID, arg1, arg2);
            }
            

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }

        private void a_LineDashChanged(string arg1,bool arg2)
        {
            if (this.lineDashChanged != null)
            {
                this.lineDashChanged(this.PageID, arg1, arg2);
            }

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }


        void a_LineColorChanged(string arg1, Color arg2)
        {
            if (this.lineColorChanged != null)
            {
                this.lineColorChanged(this.PageID, arg1, arg2);
            }

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }

        void a_FilledColorChanged(string arg1, Color arg2)
        {
            if (this.filledColorChanged != null)
            {
                this.filledColorChanged(this.PageID, arg1, arg2);
            }

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }     
        
        #endregion 图形自身状态改变时自身激发的事件（图形因用户操作而自己激发的事件）

        #region 移除图形

        /// <summary>
        /// 外部主动发起（eg.undo）移除图形；头部发布
        /// </summary>
        /// <param name="viewID"></param>
        public void RemoveView(string viewID)
        {    
            // Finds the first view whose ID matches; an unknown ID returns without any event.
            IView findedView = null;
            foreach (IView v in this.viewList)
            {
                if (v.ID == viewID)
                {
                    findedView = v;
                    break;
                }
            }
            if (findedView == null)
            {
                return;
            }

            // The removal is done on a copy that replaces the list; the selection flags of the
            // remaining views are left as they were.
            List<IView> temp = new List<IView>(this.viewList);
            temp.Remove(findedView);
            this.viewList = temp;

            // Both viewRemoved and viewChanged are raised, unlike OnRemoveView, which raises
            // neither.
            if (this.viewRemoved != null)
            {
                this.viewRemoved(this.PageID, viewID);
            }
            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }

        /// <summary>
        /// 通过发布的事件来移除图形。源头是外部
        /// </summary>
        /// <param name="viewID"></param>
        public void OnRemoveView(string viewID)
        {
            // Clears the selection before looking up the ID, so even an unknown ID leaves every
            // view unselected.
            SelectNone();
            IView findedView = null;
            foreach (IView v in this.viewList)
            {
                if (v.ID == viewID)
                {
                    findedView = v;
                    break;
                }
            }
            // Removal through a copied list, with no event raised, so replaying a removal received
            // from elsewhere does not echo it back.
            if (findedView != null)
            {
                List<IView> temp = new List<IView>(this.viewList);
                temp.Remove(findedView);
                this.viewList = temp;
            }
        }
        #endregion 移除图形

        #region 大小改变
        /// <summary>
        /// 改变大小，但不会移动；（旋转后如果拉伸，旋转角度不变为0）；
        /// </summary>
        /// <param name="action"></param>
        /// <param name="endPt"></param>
        public string ResizeView(IResizeAction action, Point endPt, bool springEvent)
        {
            // Selection is cleared first, so when the ID is not found every view ends up
            // unselected and null is returned.
            this.SelectNone();
            IView resizedView = null;
            foreach (IView v in this.viewList)
            {
                if (v.ID == action.ViewID)
                {
                    resizedView = v;
                    break;
                }
            }
            if (resizedView == null)
            {
                return null;
            }

            // The resized view becomes the only selected view before Resize is applied with the
            // action and end point.
            resizedView.Selected = true;
            resizedView.Resize(action, endPt);

            // springEvent false applies the resize without viewResized; viewChanged is raised
            // either way.
            if (springEvent && this.viewResized != null)
            {
                this.viewResized(this.PageID, action, endPt);
            }

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
            return resizedView.ID;
        }

        #endregion

        #region 取得指定图形
        /// <summary>
        /// 
        /// </summary>
        /// <param name="viewID"></param>
        /// <returns></returns>
        public IView GetView(string viewID)
        {
            // Linear search returning the first match by ID, or null; views added with idIsValid
            // true can share an ID, in which case the lowest one is returned.
            foreach (IView v in this.viewList)
            {
                if (v.ID == viewID)
                {
                    return v;
                }
            }

            return null;
        }
        #endregion 取得指定图形

        #region 移动图形

        /// <summary>
        /// 外部发起的移动操作（主要用于Redo和Undo）
        /// </summary>
        /// <param name="viewIDs"></param>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public void OnMoveViews(ICollection<string> viewIDs, int deltX, int deltY)
        {
            // The selection becomes exactly the moved views; IDs with no view on the page are
            // ignored, and no event is raised.
            this.SelectNone();
            foreach (IView v in this.viewList)
            {
                if (viewIDs.Contains(v.ID))
                {
                    v.Selected = true;
                    v.Move(deltX, deltY);
                }
            }             
        }

        /// <summary>
        /// 根据差值移动选中的图形。
        /// </summary>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public void MoveSlectedViews(int deltX,int deltY)
        {
            // The IDs of moved views are collected in list order so the viewsMoved event carries
            // exactly what was moved.
            List<string> idList = new List<string>();
            foreach (IView v in this.viewList)
            {
                if (v.Selected)
                {
                    v.Move(deltX, deltY);
                    idList.Add(v.ID);
                }                
            }     
            // Raised even when nothing is selected, then with an empty ID list along with
            // viewChanged.
            if (this.viewsMoved != null)
            {
                this.viewsMoved(this.PageID, idList, deltX, deltY);
            }

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }        
        }
        #endregion 移动图形

        #region 旋转图形

        /// <summary>
        /// 旋转图形（图形不允许旋转时忽略）
        /// </summary>
        /// <param name="viewID"></param>
        /// <param name="angle"></param>
        public void RotateView(string viewID, RotateAngle angle, bool springEvent)
        {
            // Lookup by ID; a missing view or one whose AllowRotate is false returns before any
            // change, so the selection stays as it was.
            IView rotatedView = null;
            foreach (IView v in this.viewList)
            {
                if (v.ID == viewID)
                {
                    rotatedView = v;
                    break;
                }
            }
            if (rotatedView == null)
            {
                return;
            }
            if (!rotatedView.AllowRotate)
            {
                return;
            }
            // Selection is cleared only after both checks pass, then the rotated view becomes the
            // only selected one.
            this.SelectNone();
            rotatedView.Selected = true;
            rotatedView.Rotate(angle);
            // With springEvent false only viewChanged is raised, not viewRotated.
            if (springEvent && this.viewRotated != null)
            {
                this.viewRotated(this.PageID, rotatedView.ID, angle);
            }

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }
        #endregion 旋转图形

        #region 绘制
        /// <summary>
        /// 绘制，构成图形
        /// </summary>
        /// <param name="g"></param>
        public void Draw(ISysRender g)
        {
            // The whole paint pass runs under drawLocker, so two Draw calls on this page do not
            // interleave.
            lock (this.drawLocker)
            {
                // Painting order sets layering: the BackImage picture first, then the picture set
                // through SetPictureViewAsBackImage, then the views, then the border.
                if (this.backImagePictureView != null)
                {
                    this.backImagePictureView.Draw(g);
                }

                if (this.backImagePictureView4GC != null)
                {
                    this.backImagePictureView4GC.Draw(g);
                }

                // Iterates by index from 0 upward so lower views are painted first and later views
                // cover them.
                for (int i = 0; i < this.viewList.Count; i++)
                {
                    this.viewList[i].Draw(g);
                }

                //指示边界
                if (this.displayBorder)
                {
                    Rectangle rect = this.GetBoundary();
                    // When the boundary starts at (0,0) only the right and bottom edges are drawn;
                    // for example (0,0,300,200) gives lines from (300,0) to (300,200) and from
                    // (0,200) to (300,200). Any other origin gets a full rectangle.
                    if (rect.Location == gcMinimumPt)
                    {
                        g.DrawLine(Color.Red, 1, new Point(rect.Width, 0), new Point(rect.Width, rect.Height), true, LineArrowStyle.None);
                        g.DrawLine(Color.Red, 1, new Point(0, rect.Height), new Point(rect.Width, rect.Height), true, LineArrowStyle.None); 
                    }
                    else
                    {
                        g.DrawRectangle(Color.Red, this.GetBoundary(), 1, false);
                    }
                }
            }
        }

        /// <summary>
        /// Draw，但是没有backImage
        /// </summary>
        /// <param name="g"></param>
        public void Print(ISysRender g)
        {
            // Paints only the views in stacking order: no backgrounds, no border and no lock.
            for (int i = 0; i < this.viewList.Count; i++)
            {
                this.viewList[i].Draw(g);
            }
        }

        #endregion 绘制  

        #region 简单操作（清空、选中，etc）
        
        /// <summary>
        /// 清空图形
        /// </summary>
        public void Clear(bool springEvent)
        {
            // Replaces the list with a new empty one; the old views are not disposed or
            // unsubscribed here.
            this.viewList = new List<IView>();

            // pageCleared depends on springEvent; viewChanged is raised in both cases.
            if (springEvent && this.pageCleared != null)
            {
                this.pageCleared(this.PageID);
            }
            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }

        /// <summary>
        /// 切换到选中模式下，全选
        /// </summary>
        public void SelectAll()
        {
            // Both this method and SelectNone only set the flags on the views and raise no event.
            this.SelectOrNot(true);
        }

        /// <summary>
        /// 全部不选中
        /// </summary>
        public void SelectNone()
        {
            this.SelectOrNot(false);
        }
        #endregion 简单操作（清空、选中，etc）

        #region （鼠标点击、移动、拖动）相关逻辑

        #region 鼠标移动、拖动/点击
        /// <summary>
        /// 测试
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public IView HitTest(Point pt)
        {
            IView result;
            // Searches from the last index down to 0. With views [A, B, C] where both A and C
            // contain the point, C is returned because it is painted on top; if no view contains
            // the point, null is returned.
            int index = this.viewList.Count - 1;
            while (true)
            {
                if (index < 0)
                {
                    result = null;
                    break;
                }

                bool resultValid = this.viewList[index].Contains(pt);
                if (resultValid)
                {
                    result = this.viewList[index];
                    break;
                }

                index--;
            }
            return result;
        }

        /// <summary>
        /// 组拽，考虑ctrl键；按整个图形的边框在拉框之内限定；
        /// 注意没有调用panel.InvalidateWPanel()
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="ctrlKeyUsed"></param>
        public void GroupChoose(Rectangle rect, bool ctrlKeyUsed)
        {
            // This loop runs once: without ctrl the selection is cleared first, with ctrl the
            // existing selection is kept and added to.
            while (true)
            {
                if (ctrlKeyUsed)
                {
                    break;
                }
                this.SelectNone();
                break;
            }
            foreach (IView a in this.viewList)
            {
                while (true)
                {
                    // A view is selected only when its whole Bounds lies inside the dragged
                    // rectangle; partly covered views keep their previous state.
                    bool canSelect = rect.Contains(a.Bounds);
                    if (canSelect)
                    {
                        a.Selected = true;
                        break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 点击图形某个点
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="pt"></param>
        /// <param name="ctrlKeyUsed"></param>
        public void ClickAt(IPaintPanel panel, Point pt, bool ctrlKeyUsed,CoordinateTransformatter transformatter)
        {
            // The topmost view under the point gets OnClick first, then the page updates the
            // selection; a miss on every view clears the selection.
            IView v = this.HitTest(pt);
            if (v != null)
            {
                v.OnClick(panel,transformatter);
                this.HandleClickedView(v, ctrlKeyUsed);
                return;
            }

            this.SelectNone();           
        }
        #endregion 鼠标移动、拖动/点击

        #region 右键点击
        private void HandleClickedView(IView v, bool ctrlKeyUsed)
        {
            // Without ctrl, clicking an unselected view clears the others, while clicking a view
            // that is already selected keeps the current multi-selection.
            if (!ctrlKeyUsed && !v.Selected)
            {
                this.SelectNone();
            }
            v.Selected = true;

            if (v.Selected)
            {
                // The clicked view becomes the cached ReferenceView before ViewClicked is raised
                // with the page ID and the view.
                this.curentRpView = v;
                if (this.clickDelegate != null)
                {
                    this.clickDelegate(this.PageID, v);
                }
            }
        }
        #endregion 右键点击        

        #region 图形间的相对层次

        /// <summary>
        /// 选中，并点击了右键
        /// </summary>
        /// <param name="pt"></param>
        public void ClickRightMouseButton(Point pt)
        {
            // The cache is overwritten even with null, so right-clicking empty space clears
            // ReferenceView along with the selection.
            IView v = this.HitTest(pt);
            this.curentRpView = v;

            if (v == null)
            {
                this.SelectNone();
                return;
            }

            // If the hit view is already part of the selection, the selection is kept; otherwise
            // it becomes the only selected view.
            if (!this.ContainsThisView(v))
            {
                this.SelectNone();
                v.Selected = true;
            }

            if (this.clickDelegate != null)
            {
                this.clickDelegate(this.PageID, v);
            }
        }
        #endregion 图形间的相对层次

        #endregion （鼠标点击、移动、拖动）相关逻辑  

        #region 批量选中处理
        /// <summary>
        /// 
        /// </summary>
        /// <param name="views"></param>
        public void SetSelectedViews(List<string> views)
        {
            while (true)
            {
                // A null or empty list clears every selection; otherwise each view's flag is set
                // to whether its ID is in the list, and IDs with no view are ignored.
                bool empty = views == null || views.Count == 0;
                if (empty)
                {
                    this.SelectNone();
                    break;
                }

                foreach (IView v in this.viewList)
                {
                    v.Selected = views.Contains(v.ID);
                }
                break;
            }
        }

        /// <summary>
        /// 移除所有选中的图形
        /// </summary>
        public void RemoveSelectedViews()
        {
            // The selected views are gathered once before removal starts, since SelectedViewList
            // is rebuilt on every read.
            IList<IView> selectedViews = this.SelectedViewList;
            if (selectedViews.Count == 0)
            {
                return;
            }

            // Removal works on a copy, and viewRemoved fires once per view inside the loop;
            // handlers running during the loop still see the old list, which is swapped in only
            // after all removals.
            List<IView> temp = new List<IView>(this.viewList);
            foreach (IView v in selectedViews)
            {                    
                temp.Remove(v);
                if (this.viewRemoved != null)
                {
                    this.viewRemoved(this.PageID, v.ID);
                }
            }
            this.viewList = temp;

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }
        #endregion 批量选中处理

        #region 选中的图形排列整齐

        public void SortH(int centerY)
        {
            foreach (IView a in this.SelectedViewList)
            {
                // Moves each selected view vertically so its centre lands on centerY; a centre at
                // y=40 with centerY=100 gives deltY=60, and views already aligned are skipped and
                // raise no viewsMoved.
                int deltY = centerY - a.Center.Y;
                if (deltY == 0)
                {
                    continue;
                }
                a.Move(0, deltY);
                if (this.viewsMoved != null)
                {
                    this.viewsMoved(this.PageID, new List<string>(new string[] { a.ID }), 0, deltY);
                }
            }
            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }        
        }

        public void SortV(int centerX)
        {
            // Horizontal counterpart of SortH: the centre's X is brought to centerX, with one
            // viewsMoved per moved view and one viewChanged at the end.
            foreach (IView a in this.SelectedViewList)
            {
                int deltX =  centerX - a.Center.X;
                if (deltX == 0)
                {
                    continue;
                }
                a.Move(deltX, 0);
                if (this.viewsMoved != null)
                {
                    this.viewsMoved(this.PageID, new List<string>(new string[] { a.ID }), deltX, 0);
                }
            }
            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }            
        }
        #endregion 选中的图形排列整齐

        #region 批量修改线条颜色
        /// <summary>
        /// 
        /// </summary>
        /// <param name="color"></param>
        public void SetLineColor4SelectedViews(Color color)
        {
            // Only assigns the property on each selected view; no page event is raised here, and
            // any notification reaches the page only through the view events subscribed in
            // SubscribeOneVisWidgetEvents.
            foreach (IView a in this.SelectedViewList)
            {
                a.LineColor = color;
            }
        }
        #endregion 批量修改线条颜色

        #region 批量修改填充颜色
        /// <summary>
        /// 
        /// </summary>
        /// <param name="color"></param>
        public void SetFilledColor4SelectedViews(Color color)
        {
            foreach (IView a in this.SelectedViewList)
            {
                a.FilledColor = color;
            }
        }
        #endregion 批量修改填充颜色

        #region 批量修改线条宽度
        /// <summary>
        /// 
        /// </summary>
        /// <param name="lineWidth"></param>
        public void SetLineWidth4SelectedViews(float lineWidth)
        {
            foreach (IView a in this.SelectedViewList)
            {
                a.LineWidth = lineWidth;
            }
        }
        #endregion 批量修改线条宽度

        #region 批量修改线条样式
        /// <summary>
        /// 
        /// </summary>
        /// <param name="lineDash"></param>
        public void SetLineDash4SelectedViews(bool lineDash)
        {
            foreach (IView a in this.SelectedViewList)
            {
                a.LineDash = lineDash;
            }
        }
        #endregion 批量修改线条样式

        #region 批量修改字体
        /// <summary>
        /// 
        /// </summary>
        /// <param name="font"></param>
        public void SetTextFont4SelectedViews(TextFont font)
        {
            foreach (IView a in this.SelectedViewList)
            {
                a.TextFont = font;
            }
        }
        #endregion 批量修改字体

        #region TopMost、BottomMost
        /// <summary>
        /// 
        /// </summary>
        /// <param name="viewID"></param>
        public void TopMost(string viewID, bool springEvent)
        {
            // Lookup by ID; an unknown ID returns without changing selection or order.
            IView view = null;
            foreach (IView v in this.viewList)
            {
                if (v.ID == viewID)
                {
                    view = v;
                    break;
                }
            }
            if (view == null)
            {
                return;
            }

            this.SelectNone();
            view.Selected = true;
            // Reorders viewList in place instead of swapping in a copy, so a page copied with
            // CopyAndClearEventHandler sees the same new order.
            this.viewList.Remove(view);
            this.viewList.Add(view);

            // viewTopMost depends on springEvent; viewChanged is raised regardless.
            if (springEvent && (this.viewTopMost != null))
            {
                this.viewTopMost(this.PageID, view.ID);
            }

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="viewID"></param>
        public void BottomMost(string viewID, bool springEvent)
        {
            IView view = null;
            foreach (IView v in this.viewList)
            {
                if (v.ID == viewID)
                {
                    view = v;
                    break;
                }
            }
            if (view == null)
            {
                return;
            }

            this.SelectNone();
            view.Selected = true;
            this.viewList.Remove(view);
            this.viewList.Insert(0, view);

            if (springEvent  && (this.viewBotMost != null) )
            {
                this.viewBotMost(this.PageID, view.ID);
            }            

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }
        #endregion TopMost、BottomMost

        #region TopStep、BottomStep
        /// <summary>
        /// 使该图形上升一级（如果其上一级图形不存在，则忽略）；
        /// </summary>
        /// <param name="viewID"></param>
        /// <param name="springEvent"></param>
        public void TopStep(string viewID, bool springEvent)
        {
            IView view = null;
            foreach (IView v in this.viewList)
            {
                if (v.ID == viewID)
                {
                    view = v;
                    break;
                }
            }
            if (view == null)
            {
                return;
            }

            // Already topmost (last index) means nothing to do and the selection is kept.
            int oldIndex = this.viewList.IndexOf(view);
            if (oldIndex < 0 || oldIndex == this.viewList.Count - 1)
            {
                return;
            }

            this.SelectNone();
            view.Selected = true; 
            // Swaps the view with the one above it: for [A, B, C], TopStep(A) removes index 0
            // giving [B, C], then inserts at 1 giving [B, A, C].
            this.viewList.RemoveAt(oldIndex);
            this.viewList.Insert(oldIndex + 1, view);

            if (springEvent && (this.viewTopStep != null))
            {
                this.viewTopStep(this.PageID, view.ID);
            }
            

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }

        /// <summary>
        /// 使该图形下降一级（如果其下一级图形不存在，则忽略）；
        /// </summary>
        /// <param name="viewID"></param>
        /// <param name="springEvent"></param>
        public void BottomStep(string viewID, bool springEvent)
        {
            IView view = null;
            foreach (IView v in this.viewList)
            {
                if (v.ID == viewID)
                {
                    view = v;
                    break;
                }
            }
            if (view == null)
            {
                return;
            }

            // Already at index 0 means it is the lowest view, so the method returns with the
            // selection untouched.
            int oldIndex = this.viewList.IndexOf(view);
            if (oldIndex < 0 || oldIndex == 0)
            {
                return;
            }

            this.SelectNone();
            view.Selected = true;  
            // For [A, B, C], BottomStep(C) removes index 2 giving [A, B], then inserts at 1 giving
            // [A, C, B].
            this.viewList.RemoveAt(oldIndex);
            this.viewList.Insert(oldIndex - 1, view);

            if (springEvent && (this.viewBotStep != null))
            {
                this.viewBotStep(this.PageID, view.ID);
            }

            if (this.viewChanged != null)
            {
                this.viewChanged(this.PageID);
            }
        }
        #endregion TopStep、BottomStep

        #region HotPointTest
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public IResizeAction HotPointTest(Point pt)
        {
            IResizeAction result = null;
            // Only selected views are tested, from bottom to top, and the first non-null resize
            // action is returned; unselected views never show resize handles here.
            foreach (IView v in this.SelectedViewList)
            {
                result = v.HotPointTest(pt);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        #endregion HotPointTest

        #region 性质描述

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<IView> GetAllViews()
        {
            // Returns a copy, so callers can add or remove entries without touching the page's
            // list.
            return new List<IView>(this.viewList);
        }

        /// <summary>
        /// 返回当前页面的边界（设置了Boundary则返回Boundary，否则为所有图形的边界）；如果没有图形，则返回一个1x1的rect；
        /// </summary>
        /// <returns></returns>
        public Rectangle GetBoundary()
        {
            Rectangle result;
            // Margin added on every side of the views' combined extent.
            int gap = 20;
            if (this.boundary != null)
            {
                return (Rectangle)this.boundary;
            }

            // With no Boundary and no views the result is a 1x1 rectangle at the origin.
            if (this.viewList.Count == 0)
            {
                return new Rectangle(0, 0, 1, 1);
            }

            // Each view contributes its top-left and bottom-right corners, which are passed to
            // GeometryHelper.ComputeBounds.
            List<Point> pts = new List<Point>();
            foreach (IView v in this.viewList)
            {
                pts.Add(v.Bounds.Location);
                pts.Add(new Point(v.Bounds.Right, v.Bounds.Bottom));
            }
            Rectangle o = GeometryHelper.ComputeBounds(pts.ToArray());
            // If the computed extent is (10,10,110,50), the widened rectangle is (-10,-10,150,90);
            // the clamp below then gives (0,0,150,90), keeping the width, so the right edge moves
            // out by the clamped amount.
            result = new Rectangle(o.X - gap, o.Y - gap, o.Width + 2 * gap, o.Height + 2 * gap);

            if (result.X < 0)
            {
                result.X = 0;
            }
            if (result.Y < 0)
            {
                result.Y = 0;
            }
            return result;
        }
        #endregion 性质描述

        #region private

        /// <summary>
        /// 全部选中或者不选中
        /// </summary>
        /// <param name="selected"></param>
        private void SelectOrNot(bool selected)
        {
            // Sets the flag on every view in the list; the cached ReferenceView is not touched.
            foreach (IView v in this.viewList)
            {
                v.Selected = selected;
            }
        }

        //某个图形是否属于选中的图形集合
        private bool ContainsThisView(IView v)
        {
            // Compares by reference against a freshly built selection list, so a different object
            // with an equal ID does not count as contained.
            foreach (IView a in this.SelectedViewList)
            {
                if (Object.ReferenceEquals(a, v))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion private

        #region 以下添加以支持完整GC库

        /// <summary>
        /// Second background layer that holds a view taken out of the list by
        /// SetPictureViewAsBackImage; unlike backImagePictureView it is serialized with the page.
        /// </summary>
        PictureView backImagePictureView4GC;
        public PictureView BackImagePictureView4GC
        {
            get { return this.backImagePictureView4GC; }
            set { this.backImagePictureView4GC = value; }
        }

        /// <summary>
        /// 将指定的PictureView设置为背景图片；viewID为null则清除
        /// </summary>
        /// <param name="viewID"></param>
        public void SetPictureViewAsBackImage(string viewID, bool springEvent)
        {
            // A null ID clears this background layer and still raises pictureViewSetAsBackImage
            // when springEvent is true.
            if (viewID == null)
            {
                this.backImagePictureView4GC = null;
            }
            else
            {
                // The ID must name a view on this page that is a PictureView; otherwise the method
                // returns without any change or event.
                PictureView newBackImage = this.GetView(viewID) as PictureView;
                if (newBackImage == null)
                {
                    return;
                }

                // The picture is removed from the view list in place, so it is no longer
                // hit-tested or painted as a normal view, only as a background in Draw.
                this.viewList.Remove(newBackImage);
                this.backImagePictureView4GC = newBackImage;
                this.backImagePictureView4GC.Selected = false;
                this.BottomMost(this.backImagePictureView4GC.ID,false);
            }

            // The event carries the ID as given, which is null when the layer was cleared.
            if (springEvent && this.pictureViewSetAsBackImage != null)
            {
                this.pictureViewSetAsBackImage(this.PageID, viewID);
            }
        }

        public void Dispose()
        {
            // Runs once: disposes each background picture that is set, then every view in the
            // current list; the list itself is left as it is.
            while (true)
            {
                bool invalid = this.backImagePictureView != null;
                while (invalid)
                {
                    this.backImagePictureView.Dispose();
                    break;
                }
                invalid = this.backImagePictureView4GC != null;
                while (invalid)
                {
                    this.backImagePictureView4GC.Dispose();
                    break;
                }
                foreach (IView v in this.viewList)
                {
                    v.Dispose();
                }
                break;
            }
        }
        #endregion 以下添加以支持完整GC库
    }
}
