/*
 * Keeps a page of drawable views, their selection and a reference view, and records each edit by
 * passing a DoActionEventArgs to OnActionDone. The order of viewList is the stacking order: Draw
 * and Print paint from index 0 upward, and HitTest searches from the end, so the last view is both
 * drawn on top and hit first. Selection lives in two places that must agree: each view's
 * IsSelected flag and selectedViewList, with refView usually set to the most recently selected
 * view. NewView needs ViewIDCreator to be set before it runs, because it asks the creator for a
 * new ID or registers the view's own ID. Several operations grow the Boundary rectangle through
 * ExpandBoundary, and Clear resets it to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Drawing;
using System.Drawing.Drawing2D;
using ESBasic;
using ESBasic.ObjectManagement;
using ESBasic.Collections;
using SOLTADEX.Passive;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// Fields marked NonSerialized (the ID creator, the reference view and the background picture
    /// view) come back as null after deserialization. They must be restored before any method that
    /// dereferences them is called.
    /// </summary>
    [Serializable]
    
    public class Page : PageEventBase, IPage, IDisposable
    {
        #region  成员

        /// <summary>
        /// Index 0 is the bottom of the stack and the last index is the top. TopMost, BottomMost
        /// and HitTest all depend on this order.
        /// </summary>
        List<IView> viewList = new List<IView>();
        /// <summary>
        /// 所有视图的列表
        /// </summary>
        public List<IView> ViewList
        {
            get { return viewList; }
            // Replacing the list does not touch selectedViewList or refView, so both can still
            // hold views from the old list.
            set { viewList = value; }
        }

        
        /// <summary>
        /// Only OnNewView sets this, and only after a view passes its visibility and size checks. A
        /// hidden or degenerate view added through NewView is in viewList but leaves this ID
        /// unchanged.
        /// </summary>
        string lastViewID;
        /// <summary>
        /// 最近添加的视图ID
        /// </summary>
        public string LastViewID { get { return lastViewID; } }

        /// <summary>
        /// This field is not serialized. NewView and RemoveSelectedViews dereference it directly,
        /// so it must be assigned again after deserialization.
        /// </summary>
        [NonSerialized]
        ICreator<string> viewIDCreator;
        /// <summary>
        /// 序列化之后，需要自己来赋值。
        /// 靠它产生的key 保证没有冲突。
        /// 如果不进行序列化，应让所有人都用同一个IDCreator！
        /// </summary>
        [Annotations.Bindable]
        public ICreator<string> ViewIDCreator
        {
            get { return viewIDCreator; }
            set { viewIDCreator = value; }
        }

        /// <summary>
        /// Stays 0 unless the two-argument constructor or the setter supplies another value.
        /// </summary>
        int pageID = 0;
        /// <summary>
        /// 页面的ID。默认是0
        /// </summary>
        public int PageID { get { return pageID; } set { pageID = value; } }
        /// <summary>
        /// 页面上元素的个数
        /// </summary>
        public int ViewCount { get { 
            // Counts every view in the list, hidden ones included.
            return viewList.Count; 
        } }

        
        #endregion

        #region "构建"

        /// <summary>
        /// 序列化的构造函数
        /// </summary>
        public Page()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_pageID"></param>
        /// <param name="_viewIDCreator"></param>
        public Page(int _pageID, ICreator<string> _viewIDCreator)
        {
            this.pageID = _pageID;
            // The as-cast is to the parameter's own type, so it only forwards the value. The
            // assignment goes through the ViewIDCreator property.
            this.ViewIDCreator = _viewIDCreator as ICreator<string>;
        }

        #endregion //end "构建"

        /// <summary>
        /// 当视图被人点击的时候要发生的事情
        /// </summary>
        [field: NonSerialized]
        public event CbView ViewClicked;

        /// <summary>
        /// 当其他人向页面添加一个视图的时候
        /// </summary>
        public event CbView ViewAddedByOther;

        /// <summary>
        /// 背景图。可为null
        /// </summary>
        [Annotations.Bindable]
        public SOLTADEX.Passive.SoltadexImage BackImage { get; set; }

        /// <summary>
        /// 背景图。放大之后，需要重新渲染
        /// </summary>
        public Point BackImageLocation { get; set; }

        /// <summary>
        /// 参考视图
        /// </summary>
        public IView ReferenceView
        {
            // Returns the same field as FirstSelectedView. Because SetViewSelected and
            // SetSelectedViews overwrite refView on each addition, it can be a different view from
            // selectedViewList[0].
            get { return this.refView; }
        }


        /// <summary>
        /// Not serialized, so after a round trip the reference view is null while the serialized
        /// selectedViewList still keeps its entries.
        /// </summary>
        [NonSerialized]
        private IView refView = null;
        /// <summary>
        /// Holds the same view instances as viewList. Each method that adds an entry also sets that
        /// view's IsSelected to true.
        /// </summary>
        private List<IView> selectedViewList = new List<IView>();
        /// <summary>
        /// 选中了的视图
        /// </summary>
        public IList<IView> SelectedViewList
        {
            get { return selectedViewList; }
        }
        /// <summary>
        /// 选中的第一个视图
        /// </summary>
        public IView FirstSelectedView
        {
            get { return this.refView; }
        }

        /// <summary>
        /// Null means the page has no area. GetBoundary reads .Value and throws
        /// InvalidOperationException while it is null.
        /// </summary>
        private Nullable<Rectangle> boundary = null;
        /// <summary>
        /// 页面坐标系中的矩形区域
        /// </summary>
        public Nullable<Rectangle> Boundary
        {
            get { return boundary; }
            set { boundary = value; }
        }

        /// <summary>
        /// When true, Draw outlines the boundary rectangle in red, but only if HasBoundary also
        /// holds.
        /// </summary>
        bool isDisplayBorder = true;
        /// <summary>
        /// 是否显示指定的区域
        /// </summary>
        public bool DisplayBorder
        {
            get { return isDisplayBorder; }
            set { isDisplayBorder = value; }
        }

        /// <summary>
        /// When true, Draw adds a red dashed frame, two pixels wide, around the reference view's
        /// union box.
        /// </summary>
        bool newViewSelected;
        /// <summary>
        /// 是否突出显示选中的视图
        /// </summary>
        public bool NewViewSelected
        {
            get { return newViewSelected; }
            set { newViewSelected = value; }
        }

        /// <summary>
        /// 订阅所有视图的事件
        /// </summary>
        public void SubscribeAllViewsEvents()
        {
        }

        /// <summary>
        /// 此时view已经添加到Page的视图
        /// </summary>
        /// <param name="view"></param>
        public void OnNewView(IView view)
        {
            // A hidden view returns early. Because NewView adds it to viewList first, it stays on
            // the page without growing the boundary, becoming lastViewID or being selected.
            if (!view.IsViewShow)
            {
                return;
            }
            // Rejects views that are too small or flat. Example: Width 2 and Height 2 give a
            // maximum of 2, which is under 3. Corners (5,5) and (15,5) give a height span of 0, so
            // the minimum is 0 and the view is rejected as well.
            if (Math.Max(view.Width, view.Height) < 3
                || Math.Min(Math.Abs(view.BottomRightPt.X - view.TopLeftPt.X), Math.Abs(view.BottomRightPt.Y - view.TopLeftPt.Y)) <= 0)
            {
                return;
            }

            // The steps run in order: grow the boundary to the view's box, record its ID, then
            // hand the view to OnNewSelectedView.
            this.ExpandBoundary(view.GetUnionBox());
            this.lastViewID = view.ID;
            this.OnNewSelectedView(view);
        }

        /// <summary>
        /// 在指定的位置增加一个元素。
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public string NewView(IView view)
        {
            // Passes idIsValid = false, so the view always gets a newly generated key and any ID
            // it already carried is overwritten.
            return this.NewView(view, false);
        }

        /// <summary>
        /// 在指定的位置增加一个元素。如果idIsValid为true，则view的ID必须合法，在Page中还必须唯一，否则无法添加。
        /// 仅在启动时载入模板时使用。
        /// 
        /// </summary>
        /// <param name="view"></param>
        /// <param name="idIsValid"></param>
        /// <returns></returns>
        public string NewView(IView view, bool idIsValid)
        {
            // The view joins the list before its ID is settled and before OnNewView runs. It stays
            // in the list even if OnNewView rejects it.
            this.viewList.Add(view);

            // With true, the view's own ID is kept and registered with the creator. With false,
            // the creator makes a new key that replaces it.
            if (idIsValid)
            {//便于试验经模板引擎产生的视图集能否被正常装载
                this.ViewIDCreator.RegisterKey(view.ID);
            }
            else
            {
                view.ID = this.ViewIDCreator.MakeCczKey();
            }
            // The final ID, from either branch, is registered before OnNewView, so OnNewView
            // always sees a registered ID.
            this.ViewIDCreator.RegisterKey(view.ID);
            this.OnNewView(view);
            // The returned ID is the key that GetView, RemoveView and the other ID-based methods
            // expect.
            return view.ID;
        }


        /// <summary>
        /// 设置不可编辑的视图集
        /// </summary>
        /// <param name="views"></param>
        public void SetUnEditableViews(List<string> views)
        {
            // Every view is reset. A view listed in views becomes non-editable and every other
            // view becomes editable, so an empty list makes all views editable.
            foreach (IView view in this.ViewList)
            {
                if (views.Contains(view.ID))
                {
                    view.EditAtReference = false;
                }
                else
                {
                    view.EditAtReference = true;
                }
            }
        }

        /// <summary>
        /// 字符的改变
        /// </summary>
        /// <param name="v"></param>
        /// <param name="n"></param>
        void view_StringChanged(string v, string n)
        {
            // Each view_ handler follows the same pattern: it wraps the view ID and the new value
            // in a DoActionEventArgs with the matching ActionType and passes it to OnActionDone.
            DoActionEventArgs para = new DoActionEventArgs(v, ActionType.StringChanged, n);
            this.OnActionDone(para);
        }

        /// <summary>
        /// 字体的厚度的改变
        /// </summary>
        /// <param name="v"></param>
        /// <param name="n"></param>
        void view_TextFontChanged(string v, TextFont n)
        {
            // Same pattern as the other handlers, carrying a TextFont value.
            DoActionEventArgs para = new DoActionEventArgs(v, ActionType.TextFontChanged, n);
            this.OnActionDone(para);
        }
        /// <summary>
        /// 字体的大小的改变
        /// </summary>
        /// <param name="v"></param>
        /// <param name="n"></param>
        void view_TextFontSizeChanged(string v, float n)
        {
            // Same pattern as the other handlers, carrying a float size.
            DoActionEventArgs para = new DoActionEventArgs(v, ActionType.TextFontSizeChanged, n);
            this.OnActionDone(para);
        }

        /// <summary>
        /// 是否是虚线的改变
        /// </summary>
        /// <param name="v"></param>
        /// <param name="n"></param>
        void view_LineDashChanged(string v, bool n)
        {
            // Same pattern as the other handlers, carrying a bool dash flag.
            DoActionEventArgs para = new DoActionEventArgs(v, ActionType.LineDashChanged, n);
            this.OnActionDone(para);
        }
        /// <summary>
        /// 填充颜色的改变
        /// </summary>
        /// <param name="v"></param>
        /// <param name="n"></param>
        void view_FillColorChanged(string v, Color n)
        {
            // Same pattern as the other handlers, carrying the fill Color.
            DoActionEventArgs para = new DoActionEventArgs(v, ActionType.FillColorChanged, n);
            this.OnActionDone(para);
        }
        /// <summary>
        /// 线条颜色的改变
        /// </summary>
        /// <param name="v"></param>
        /// <param name="n"></param>
        void view_LineColorChanged(string v, Color n)
        {
            // Same pattern as the other handlers, carrying the line Color.
            DoActionEventArgs para = new DoActionEventArgs(v, ActionType.LineColorChanged, n);
            this.OnActionDone(para);
        }
        /// <summary>
        /// 移除视图
        /// </summary>
        /// <param name="viewID"></param>
        public void RemoveView(string viewID)
        {
            // An unknown ID returns quietly and raises no event. A known view is taken out of
            // viewList first, and then OnRemoveView clears it from the selection and reports the
            // removal.
            IView view = this.GetView(viewID);
            if (null == view)
            {
                return;
            }
            this.viewList.Remove(view);
            this.OnRemoveView(viewID);
        }

        /// <summary>
        /// 通知移除消息
        /// </summary>
        /// <param name="viewID"></param>
        public void OnRemoveView(string viewID)
        {
            // This method does not touch viewList itself. It drops refView if it points to the
            // removed ID.
            if (this.refView != null && this.refView.ID.Equals(viewID))
            {
                this.refView = null;
            }
            // Walks backwards so that RemoveAt does not shift the entries still to be checked.
            // Every entry with that ID is removed, duplicates included.
            for (int i = this.selectedViewList.Count - 1; i >= 0; i--)
            {
                if (this.selectedViewList[i].ID.Equals(viewID))
                {
                    this.selectedViewList.RemoveAt(i);
                }
            }
            // ViewRemoved is raised even when the ID was not in the selection.
            DoActionEventArgs para = new DoActionEventArgs(viewID, ActionType.ViewRemoved);
            this.OnActionDone(para);
        }

        /// <summary>
        /// Works only on refView and returns its ID, or string.Empty when there is no reference
        /// view. The view is not resized here. When springEvent is true, the resize action and end
        /// point are passed on as a Resized action.
        /// </summary>
        public string ResizeView(IResizeAction action, Point endPt, bool springEvent)
        {
            string viewID = string.Empty;
            if (this.refView != null)
            {
                viewID = this.refView.ID;
                Rectangle rBefore = this.refView.GetUnionBox();

                if (springEvent)
                {
                    DoActionEventArgs para = new DoActionEventArgs(this.refView.ID, ActionType.Resized, action, endPt);
                    this.OnActionDone(para);
                }

                Rectangle rAfter = this.refView.GetUnionBox();
            }
            return viewID;
        }

        /// <summary>
        /// 根据ID获取视图
        /// </summary>
        /// <param name="viewID"></param>
        /// <returns></returns>
        public IView GetView(string viewID)
        {
            // Linear search in stacking order. With duplicate IDs the bottom-most match wins, and
            // it returns null when nothing matches.
            foreach (IView view in this.viewList)
            {
                if (view.ID.Equals(viewID))
                {
                    return view;
                }
            }
            return null;
        }

        /// <summary>
        /// 平移（此时移动已经完成）
        /// </summary>
        /// <param name="viewIDs"></param>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public void OnMoveViews(ICollection<string> viewIDs, int deltX, int deltY)
        {
            // The views have already been moved by the time this runs, so it only grows the
            // boundary and repaints. An empty ID collection or a zero offset returns at once.
            if (viewIDs.Count <= 0 || (deltX == 0 && deltY == 0))
            {
                return;
            }

            foreach (string id in viewIDs)
            {
                // IDs with no matching view are skipped. RepaintAtRoughMode runs once for each
                // view that is found.
                IView view = this.GetView(id);
                if (null != view)
                {
                    this.ExpandBoundary(view.GetUnionBox());
                    this.RepaintAtRoughMode();
                }
            }
        }

        /// <summary>
        /// 进行了移动操作，同时触发事件
        /// </summary>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public void MoveSlectedViews( int deltX, int deltY)
        {
            // The selected views are not moved here. The method grows the boundary with their
            // current boxes and then reports a single Moved action that carries every selected ID
            // and the offset.
            if (this.SelectedViewList.Count <= 0 || (deltX == 0 && deltY == 0))
            {
                return;
            }
         
            foreach (IView view in this.selectedViewList)
            {
                this.ExpandBoundary(view.GetUnionBox());
            }

            List<string> viewIDs = new List<string>();
            foreach (IView view in this.selectedViewList)
            {
                viewIDs.Add(view.ID);
            }
            DoActionEventArgs para = new DoActionEventArgs(viewIDs, ActionType.Moved, deltX, deltY);
            this.OnActionDone(para);
        }

        /// <summary>
        /// 进行了旋转操作
        /// </summary>
        /// <param name="viewID"></param>
        /// <param name="angle"></param>
        /// <param name="springEvent"></param>
        public void RotateView(string viewID, RotateAngle angle, bool springEvent)
        {
            // The rotation is applied locally first. The Rotated action is raised only when
            // springEvent is true, and an unknown ID does nothing.
            IView view = this.GetView(viewID);
            if (null == view)
            {
                return;
            }
            view.Rotate(angle);
            if (springEvent)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewID, ActionType.Rotated, angle);
                this.OnActionDone(para);
            }
        }

        /// <summary>
        /// 画出页面
        /// </summary>
        /// <param name="g"></param>
        public void Draw(SOLTADEX.Passive.ISysRender g)
        {
            // Drawing order from bottom to top: background image, boundary frame, views in list
            // order, then the selection frame. The image is skipped while a background picture
            // view exists and reports IsNew.
            if (this.BackImage != null && (this.BackImagePictureView4GC == null || !this.BackImagePictureView4GC.IsNew))//图片最底层
            {
                //计算图片的起始坐标，按居中显示
                int backImageWidth = this.BackImage.Width;
                int backImageHeight = this.BackImage.Height;
                // Centres the image on the reference view. Example: a 400x300 image and a view
                // from (100,50) to (300,150) give sourcePt ((400-200)/2, (300-100)/2) = (100,100)
                // and startPt (0,-50). Division truncates toward zero.
                Point sourcePt = new Point((backImageWidth - this.ReferenceView.BottomRightPt.X + this.ReferenceView.TopLeftPt.X) / 2, (backImageHeight - this.ReferenceView.BottomRightPt.Y + this.ReferenceView.TopLeftPt.Y) / 2);
                Point startPt = new Point(this.ReferenceView.TopLeftPt.X - sourcePt.X, this.ReferenceView.TopLeftPt.Y - sourcePt.Y);
                // The drawn size is capped by both the view and the part of the image that
                // remains. Continuing the example with Width 200 and Height 100: min(200, 300) =
                // 200 and min(100, 200) = 100.
                int backImageDisplayWidth = Math.Min(this.ReferenceView.Width, this.BackImage.Width - sourcePt.X);
                int backImageDisplayHeight = Math.Min(this.ReferenceView.Height, this.BackImage.Height - sourcePt.Y);
                g.DrawImage(this.BackImage, startPt.X, startPt.Y, backImageDisplayWidth, backImageDisplayHeight, GraphicsUnit.Pixel);
            }

            if (this.DisplayBorder)
            {
                SoltadexPen pen = new SoltadexPen(Color.Black, 1);
                // The pen is switched to red before drawing, so the boundary is always outlined in
                // red. Nothing is drawn when HasBoundary is false.
                if (this.HasBoundary)
                {
                    pen.Color = Color.Red;
                    g.DrawRectangle(pen, this.Boundary.Value);//画出指定的矩形区域
                }
            }

            foreach (IView view in this.viewList)
            {
                // A visible view gets Paint. A hidden view still gets CheckPaint, so it is never
                // skipped entirely.
                bool viewShow = view.IsViewShow;
                if (viewShow)
                {
                    view.Paint(g);
                }
                else
                {
                    view.CheckPaint(g);
                }
            }

            // The frame uses refView's union box. It is drawn only for a visible reference view
            // while NewViewSelected is set.
            if (this.NewViewSelected && this.ReferenceView != null && this.ReferenceView.IsViewShow)
            {
                SoltadexPen pen = new SoltadexPen(Color.Red, 2);
                pen.DashStyle = ESBasic.Constant.Cons_DashStyleDefault;
                Rectangle rect = this.refView.GetUnionBox();
                g.DrawRectangle(pen, rect);

            }
        }

        /// <summary>
        /// 打印：画出每个视图
        /// </summary>
        /// <param name="g"></param>
        public void Print(ISysRender g)
        {
            // For printing, the background is drawn at the origin at full size with no centring,
            // and the unit comes from GetImageResetScale.
            if (this.BackImage != null)//图片最底层
            {
                g.DrawImage(this.BackImage, 0, 0, this.BackImage.Width, this.BackImage.Height, ESBasic.DataConverter.DCImage.GetImageResetScale(this.BackImage.Width, this.BackImage.Height));
            }
            foreach (IView view in this.viewList)
            {
                // Unlike Draw, hidden views are skipped completely, and each visible view gets
                // both Paint and CheckPaint.
                if (view.IsViewShow)
                {
                    view.Paint(g);
                    view.CheckPaint(g);//检查DC的开关
                }
                
            }
        }

        /// <summary>
        /// 清除Page所有内容。
        /// 只给视图发信号，要不然信号量太大，不利于同步
        /// </summary>
        public void Clear(bool springEvent)
        {
            // Resets the list, the selection, refView and the boundary. It leaves lastViewID, the
            // views' IsSelected flags and the keys registered with ViewIDCreator as they were.
            this.viewList.Clear();
            this.selectedViewList.Clear();
            this.refView = null;
            this.boundary = null;
            if (springEvent)
            {
                // The Cleared action carries string.Empty because it applies to the whole page
                // rather than to one view.
                DoActionEventArgs para = new DoActionEventArgs(string.Empty, ActionType.Cleared);
                this.OnActionDone(para);
            }
        }

        /// <summary>
        /// 全部选中
        /// </summary>
        public void SelectAll()
        {
            // Clearing first keeps selectedViewList free of duplicates. refView is not changed by
            // this method.
            this.SelectNone();
            foreach (IView view in this.viewList)
            {
                view.IsSelected = true;
                this.selectedViewList.Add(view);
            }
        }

        /// <summary>
        /// 全部取消选中
        /// </summary>
        public void SelectNone()
        {
            // Resets IsSelected only on views that are still in viewList, then empties the
            // selection. refView keeps its value.
            foreach (IView view in this.viewList)
            {
                view.IsSelected = false;
            }
            this.selectedViewList.Clear();
        }

        /// <summary>
        /// 命中测试
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public IView HitTest(Point pt)
        {
            // Searches from top to bottom, so of two overlapping visible views the one added or
            // raised later is returned. Hidden views are ignored, and null means an empty spot.
            for (int i = viewList.Count - 1; i >= 0; i--)
            {
                IView pic = viewList[i];
     
                if (pic.IsViewShow && pic.IsPointInView(pt))
                {
                    return pic;
                }
            }
            return null;
        }

        /// <summary>
        /// 分组选中。
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="ctrlKeyUsed"></param>
        public void GroupChoose(Rectangle rect, bool ctrlKeyUsed)
        {
            List<IView> list = new List<IView>();
            foreach (IView view in this.viewList)
            {
                // Any intersection counts, not only full containment. Hidden views are included
                // too, because IsViewShow is not checked here.
                Rectangle box = view.GetUnionBox();

                if (SoltadexRectangle.IntersectsWith(box,rect))//与选择框相交
                {
                    list.Add(view);
                }
            }
            // The matches go to SetNewSelectedViews together with the Ctrl flag. The selection
            // rectangle then replaces the boundary outright instead of growing it.
            this.SetNewSelectedViews(list, ctrlKeyUsed);
            this.boundary = rect;
        }

        /// <summary>
        /// 鼠标点了一下
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="pt"></param>
        /// <param name="ctrlKeyUsed"></param>
        /// <param name="transformatter"></param>
        public void ClickAt(IPaintPanel panel, Point pt, bool ctrlKeyUsed, CoordinateTransformatter transformatter)
        {
            // 触发ACTIVE VIEW 并 SELECT它
            IView view = this.HitTest(pt);
            // The topmost visible view under the point gets the mouse-down first, before any
            // selection change.
            if (view != null)
            {
                view.OnViewMouseDown(panel, pt);
            }
            
            // With Ctrl held, the hit view's selection is toggled and the other selections are
            // kept. Clicking empty space with Ctrl does nothing.
            if (ctrlKeyUsed) //按下了control键
            {
                IView pic = this.HitTest(pt);
                if (null == pic)//没选中任何东东
                {
                    return;
                }

                if (pic.IsSelected)//将这幅图取消选中
                {
                    this.SetViewSelected(pic, false);
                }
                else
                {
                    this.SetViewSelected(pic, true);
                }
            }
            else //没有按下control键
            {
                IView pic = this.HitTest(pt);
                // Without Ctrl, clicking empty space clears the whole selection.
                if (null == pic)//点在空白处,全部取消选中
                {
                    this.SelectNone();
                }
                else
                {
                    // Clicking a view that is already selected keeps a multi-selection intact, so
                    // the user can start dragging a group.
                    if (!pic.IsSelected)//以前没选中
                    {
                        this.SetNewSelectedView(pic);//将x选中，其余都置为未选中
                    }

                    // Reports the click through OnViewClickedByCustomer. When it returns true,
                    // this method ends here.
                    if (this.DoViewClickedByCus(pic))//自定义类型的图和点击事件判断
                    {
                        return;
                    }

                    foreach (IView selectedView in this.SelectedViewList)
                    {
                        if (selectedView != pic)
                        {
                            selectedView.IsSelectedWithOutChangActiveView = true;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// 设置某个视图的选中状态
        /// </summary>
        /// <param name="view"></param>
        /// <param name="selected"></param>
        private void SetViewSelected(IView view, bool selected)
        {
            // Adding a view that is already selected is ignored. A newly added view becomes the
            // reference view.
            if (selected)
            {
                if (!this.SelectedViewList.Contains(view))
                {
                    view.IsSelected = true;
                    this.SelectedViewList.Add(view);
                    this.refView = view;
                }
            }
            else
            {
                view.IsSelected = false;
                this.SelectedViewList.Remove(view);
                if (view == this.refView)
                {
                    // When the reference view is deselected, the first remaining selected view
                    // takes its place, or null if none remain.
                    this.refView = this.SelectedViewList.FirstOrDefault();
                }
            }

            // This passes false, but the boundary still grows to the first selected view's box.
            this.OnSelectedViewsChanged(false);
        }

        /// <summary>
        /// 点击了某个视图，触发其进行的事情
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        private bool DoViewClickedByCus(IView view)
        {
            IView pic = (IView)view;
            // The cast does not change the type. Only a null view returns false; any other view
            // raises the custom click and returns true.
            if (null == pic) return false;

            DoViewEventArgs para = new DoViewEventArgs(pic);
            this.OnViewClickedByCustomer(para);

            return true;

        }

        /// <summary>
        /// 在最后为选中的视图触发一个选中的视图的变化(此时，可以肯定当前有选中的值了）
        /// </summary>
        /// <param name="springEvent"></param>
        private void OnSelectedViewsChanged(bool springEvent)
        {
            // Grows the boundary to the union box of the first selected view only. An empty
            // selection changes nothing.
            IView view = this.SelectedViewList.FirstOrDefault();
            if (view != null)
            {
                this.ExpandBoundary(view.GetUnionBox());
            }
        }

        /// <summary>
        /// 按右键。有兴趣的视图需要对右键进行响应。
        /// </summary>
        /// <param name="pt"></param>
        public void ClickRightMouseButton(Point pt)
        {
            // The right click goes only to the topmost visible view under the point, and nothing
            // happens over empty space.
            IView view = this.HitTest(pt);
            if (view != null)
            {
                view.OnRightMouseDown(pt);
            }
        }

        /// <summary>
        /// 设置选中的视图。多个选中。
        /// </summary>
        /// <param name="views"></param>
        public void SetSelectedViews(List<string> views)
        { 
            // Walks viewList in stacking order, so refView ends as the topmost listed view.
            // Example: views [A,B,C] and IDs ["C","A"] give selection [A,C] and refView C. With no
            // match, refView keeps its old value.
            this.SelectedViewList.Clear();
            foreach (IView view in this.ViewList)
            {
                if (views.Contains(view.ID))
                {
                    view.IsSelected = true;
                    this.SelectedViewList.Add(view);
                    this.refView = view;
                }
                else
                {
                    view.IsSelected = false;
                }
            }
            bool springEvent = (views != null && views.Count > 0);
            this.OnSelectedViewsChanged(springEvent);
        }

        /// <summary>
        /// 移除所有选中的视图
        /// </summary>
        public void RemoveSelectedViews()
        {
            // Walks backwards so RemoveAt keeps the indexes valid. Each selected view leaves
            // viewList and has its key deleted from ViewIDCreator. No ViewRemoved action is raised
            // here.
            for (int i = this.selectedViewList.Count - 1; i >= 0; i--)
            {
                IView view = this.selectedViewList[i];
                string id = view.ID;
                this.ViewList.Remove(view);//从集合里把这些视图删掉
                this.selectedViewList.RemoveAt(i);
                this.ViewIDCreator.DeleteKey(view.ID);//这里该清除出视图键了
            }

            // The loop empties the selection, so this always sets refView to null.
            this.refView = this.selectedViewList.FirstOrDefault();
        }

        /// <summary>
        /// 水平方向排序。
        /// </summary>
        /// <param name="centerY"></param>
        public void SortH(int centerY)
        {
            // Aligns the selected views horizontally so that each view's ReferencePt.Y lands on
            // centerY. Example: centerY 200 and ReferencePt.Y 30 give a top Y of 170, while X
            // keeps its value.
            if (this.SelectedViewList.Count < 1)
            {
                return;
            }
            foreach (IView view in this.SelectedViewList)
            {
                Point wnewPt = view.TopLeftPt;
                wnewPt.Y = centerY - view.ReferencePt.Y;

                this.GetView(view.ID).WorkSpaceTopLeftPt = wnewPt;
            }
            // The selection is cleared afterwards, and no action is raised for the alignment.
            this.SelectNone();
        }

        /// <summary>
        /// 垂直方向排序
        /// </summary>
        /// <param name="centerX"></param>
        public void SortV(int centerX)
        {
            // Mirrors SortH on the other axis: X becomes centerX minus ReferencePt.X, and Y keeps
            // its value.
            if (this.SelectedViewList.Count < 1)
            {
                return;
            }

            foreach (IView view in this.SelectedViewList)
            {
                Point wnewPt = view.TopLeftPt;
                wnewPt.X = centerX - view.ReferencePt.X;

                this.GetView(view.ID).WorkSpaceTopLeftPt = wnewPt;
            }
            this.SelectNone();
        }

        /// <summary>
        /// 设置选中视图的线条颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetLineColor4SelectedViews(Color color)
        {
            // The colour is applied before the action is reported. Unlike the other setters, this
            // one neither repaints nor grows the boundary.
            foreach (IView view in this.SelectedViewList)
            {
                view.LineColor = color;
            }

            List<string> viewIDs = new List<string>();
            foreach (IView view in this.selectedViewList)
            {
                viewIDs.Add(view.ID);
            }

            // The action is raised only when at least one view is selected.
            if (viewIDs != null && viewIDs.Count > 0)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewIDs, ActionType.LineColorChanged, color);
                this.OnActionDone(para);
            }
        }

        /// <summary>
        /// 设置选中视图的填充颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetFilledColor4SelectedViews(Color color)
        {
            foreach (IView view in this.SelectedViewList)
            {
                view.FillColor = color;
            }
            // Repaints once after every selected view has its new fill, then reports the change.
            this.RepaintAtRoughMode();

            List<string> viewIDs = new List<string>();
            foreach (IView view in this.selectedViewList)
            {
                viewIDs.Add(view.ID);
            }
            if (viewIDs != null && viewIDs.Count > 0)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewIDs, ActionType.FillColorChanged, color);
                this.OnActionDone(para);
            }
        }

        /// <summary>
        /// 设置选中视图的厚度
        /// </summary>
        /// <param name="lineWidth"></param>
        public void SetLineWidth4SelectedViews(float lineWidth)
        {
            foreach (IView view in this.SelectedViewList)
            {
                view.LineWidth = lineWidth;
            }
            // Grows the boundary to the first selected view's box, because a wider line can
            // enlarge the area it covers.
            this.OnSelectedViewsChanged(true);

            List<string> viewIDs = new List<string>();
            foreach (IView view in this.selectedViewList)
            {
                viewIDs.Add(view.ID);
            }
            if (viewIDs != null && viewIDs.Count > 0)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewIDs, ActionType.LineWidthChanged, lineWidth);
                this.OnActionDone(para);
            }
        }

        /// <summary>
        /// 设置选中视图的虚线
        /// </summary>
        /// <param name="lineDash"></param>
        public void SetLineDash4SelectedViews(bool lineDash)
        {
            foreach (IView view in this.SelectedViewList)
            {
                view.LineDash = lineDash;
            }
            // Same boundary update as the line-width setter, followed by a LineDashChanged action.
            this.OnSelectedViewsChanged(true);

            List<string> viewIDs = new List<string>();
            foreach (IView view in this.selectedViewList)
            {
                viewIDs.Add(view.ID);
            }
            if (viewIDs != null && viewIDs.Count > 0)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewIDs, ActionType.LineDashChanged, lineDash);
                this.OnActionDone(para);
            }
        }

        /// <summary>
        /// 设置选中视图的字体
        /// </summary>
        /// <param name="font"></param>
        public void SetTextFont4SelectedViews(TextFont font)
        {
            foreach (IView view in this.SelectedViewList)
            {
                view.TextFont = font;
            }
            // Same boundary update, followed by a TextFontChanged action that carries the font.
            this.OnSelectedViewsChanged(true);

            List<string> viewIDs = new List<string>();
            foreach (IView view in this.selectedViewList)
            {
                viewIDs.Add(view.ID);
            }
            if (viewIDs != null && viewIDs.Count > 0)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewIDs, ActionType.TextFontChanged, font);
                this.OnActionDone(para);
            }
        }

        /// <summary>
        /// 将指定的视图至顶
        /// </summary>
        /// <param name="viewID"></param>
        public void TopMost(string viewID, bool springEvent)
        {
            // Moving the view to the end of the list makes it drawn last and hit first. An unknown
            // ID or a page with a single view does nothing.
            IView view = this.GetView(viewID);
            if (null == view || this.viewList.Count <= 1)
            {
                return;
            }

            this.viewList.Remove(view);
            this.viewList.Add(view);
            if (springEvent)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewID, ActionType.TopMost);
                this.OnActionDone(para);
            }
        }
        /// <summary>
        /// 将指定的视图至底
        /// </summary>
        /// <param name="viewID"></param>
        public void BottomMost(string viewID, bool springEvent)
        {
            // Inserting at index 0 makes the view drawn first and hit last.
            IView view = this.GetView(viewID);
            if (null == view || this.viewList.Count < 2)
            {
                return;
            }
            this.viewList.Remove(view);
            this.viewList.Insert(0, view);
            if (springEvent)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewID, ActionType.BottomMost);
                this.OnActionDone(para);
            }
        }

        /// <summary>
        /// The one-step raise is left to the view itself and does not reorder viewList here. An
        /// event is raised only when springEvent is true.
        /// </summary>
        public void TopStep(string viewID, bool springEvent)
        {
            IView view = this.GetView(viewID);
            if (null == view || this.viewList.Count < 2)
            {
                return;
            }
            view.TopStep();
            if (springEvent)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewID, ActionType.TopStep);
                this.OnActionDone(para);
            }
        }

        /// <summary>
        /// Mirrors TopStep: the view lowers itself one step, and no event is raised unless
        /// springEvent is true.
        /// </summary>
        public void BottomStep(string viewID, bool springEvent)
        {
            IView view = this.GetView(viewID);
            if (null == view || this.viewList.Count < 2)
            {
                return;
            }
            view.BottomStep();
            if (springEvent)
            {
                DoActionEventArgs para = new DoActionEventArgs(viewID, ActionType.BottomStep);
                this.OnActionDone(para);
            }
        }



        /// <summary>
        /// 命中测试：选择修改热点
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public IResizeAction HotPointTest(Point pt)
        {
            // Returns the first resize handle found among the selected views that is not a plain
            // move. Otherwise it returns a new NoDragAction, and the view must never return null.
            foreach (IView view in this.SelectedViewList)
            {
                IResizeAction action = view.HotPointTest(pt);
                if (!action.IsMove)
                {
                    return action;
                }
            }
            return new NoDragAction();
        }

        /// <summary>
        /// 获取所有的视图
        /// </summary>
        /// <returns></returns>
        public List<IView> GetAllViews()
        {
            // Returns the live list, not a copy, so a caller's changes affect the page directly.
            return this.viewList;
        }

        /// <summary>
        /// 获取页中的矩形区域
        /// </summary>
        /// <returns></returns>
        public Rectangle GetBoundary()
        {
            // Throws InvalidOperationException while no boundary is set.
            return this.Boundary.Value;
        }

        /// <summary>
        /// 返回 Page 副本，并清除页面上的监听器事件。副本用于存储 history 中，序列化之前需要清除监听器事件。
        /// </summary>
        /// <returns></returns>
        public Page CopyAndClearEventHandler()
        {
            // The listeners are removed from this page and its views, not only from the copy, so
            // the original also loses them before DeepCopy runs.
            this.ViewClicked = null;
            this.ViewAddedByOther = null;

            foreach (IView view in this.viewList)
            {
                   view.ClearEventHandler();
            }
            if(this.refView != null)
            {
                this.refView.ClearEventHandler();
            }
            foreach (IView view in this.SelectedViewList)
            {
                view.ClearEventHandler();
            }

            // The as-cast yields null if DeepCopy returns anything other than a Page.
            Page page = this.DeepCopy() as Page;
            return page;
        }

        /// <summary>
        /// Not serialized, so after a copy the Draw check sees null and falls back to drawing
        /// BackImage.
        /// </summary>
        [NonSerialized]
        private PictureView backImagePictureView4GC = null;
        /// <summary>
        /// 作为页面背景的图片视图
        /// </summary>
        public PictureView BackImagePictureView4GC
        {
            get { return backImagePictureView4GC; }
            set { backImagePictureView4GC = value; }
        }

        /// <summary>
        /// 设置页背景图（直接将指定的视图作为图片显示）。
        /// </summary>
        /// <param name="viewID"></param>
        /// <param name="springEvent"></param>
        public void SetPictureViewAsBackImage(string viewID, bool springEvent)
        {
            // IDs that do not belong to a PictureView are ignored. A match is only stored by
            // reference, and Draw consults it to decide whether to skip BackImage.
            PictureView pict = this.GetView(viewID) as PictureView;
            if (null == pict)
            {
                return;
            }
            this.BackImagePictureView4GC = pict;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
