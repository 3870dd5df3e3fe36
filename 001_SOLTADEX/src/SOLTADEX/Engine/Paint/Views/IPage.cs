/*
 * Declares one disposable page of views. It adds, removes, moves, restacks and resizes views,
 * keeps a selection, hit-tests points and raises a per-change event with view IDs. OnNewView,
 * OnRemoveView and OnMoveViews form a second entry for the same changes as NewView, RemoveView and
 * MoveSlectedViews. Restacking, resizing and clearing take springEvent, which for ResizeView
 * decides whether ViewResized is raised.
 */
using ESBasic;
using System.Drawing;
using System;
using System.Collections.Generic;

namespace SOLTADEX.Paint
{
    public interface IPage : IDisposable
    {
        event CbGeneric<int> ViewChanged;

        event CbView ViewClicked;

        event CbView ViewAddedByOther;

        int ViewCount { get;}

        /// <summary>
        /// Nullable; GetBoundary separately returns a non-nullable Rectangle.
        /// </summary>
        Rectangle? Boundary { get;set; }
        IList<IView> SelectedViewList { get; }

        IView ReferenceView { get; }

        bool DisplayBorder { get; set; }

        event CbView ViewAdded;

        event CbViewID ViewRemoved;

        event CbViewsMoved ViewsMoved;

        event CbViewID ViewTopMost;

        event CbViewID ViewBotMost;

        event CbViewID ViewTopStep;

        event CbViewID ViewBotStep;

        event CbViewResized ViewResized;

        event CbViewID PictureViewSetAsBackImage;

        event CbGeneric<int> PageCleared;

        void OnNewView(IView view);

        void OnRemoveView(string viewID);

        void OnMoveViews( ICollection<string> views, int deltX, int deltY);
 
        string NewView(IView view);

        void RemoveView(string viewID);

        /// <summary>
        /// Moves only the selected views, by x and y deltas; OnMoveViews instead names the views to
        /// move.
        /// </summary>
        void MoveSlectedViews(int deltX, int deltY);

        void RemoveSelectedViews();

        void SelectAll();

        void SelectNone();

        void SortH(int centerY);

        void SortV(int centerX);

        /// <summary>
        /// springEvent decides whether ViewResized is raised; replayed remote changes pass false so
        /// they are not sent back. Returns the ID of the resized view.
        /// </summary>
        string ResizeView(IResizeAction action, Point endPt, Boolean springEvent);

        void TopMost(string viewID, Boolean springEvent);

        void BottomMost(string viewID, Boolean springEvent);

        void TopStep(string viewID, Boolean springEvent);

        void BottomStep(string viewID, Boolean springEvent);

        void SetPictureViewAsBackImage(string viewID, Boolean springEvent);

        void Clear(Boolean springEvent);

        /// <summary>
        /// These style setters act on the selected views, not on views named by ID.
        /// </summary>
        void SetLineColor4SelectedViews(Color color);

        void SetFilledColor4SelectedViews(Color color);

        void SetLineWidth4SelectedViews(float lineWidth);

        void SetLineDash4SelectedViews(Boolean lineDash);
        
        void SetTextFont4SelectedViews(TextFont font);

        void SubscribeAllViewsEvents();
        
        /// <summary>
        /// Maps a point to an IResizeAction, the input that ResizeView takes.
        /// </summary>
        IResizeAction HotPointTest(Point pt);

        IView GetView(string viewID);

        IView HitTest(Point pt);

        void ClickRightMouseButton(Point pt);

        /// <summary>
        /// Takes the same panel and transformatter that IView.OnClick takes, plus whether Ctrl was
        /// held.
        /// </summary>
        void ClickAt(IPaintPanel panel, Point pt, Boolean ctrlKeyUsed, CoordinateTransformatter transformatter);        

        void GroupChoose(Rectangle rect, Boolean ctrlKeyUsed);

        Rectangle GetBoundary();

        List<IView> GetAllViews();

        Page CopyAndClearEventHandler();
    }
}
