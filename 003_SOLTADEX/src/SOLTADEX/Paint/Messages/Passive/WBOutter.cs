/*
 * Turns local whiteboard edits into network messages for one group, and applies work received from
 * peers. Drawing edits are packed into a Work whose first entry is a page marker from
 * CreatePageView, followed by markers for the specific action. That Work goes to Send, which wraps
 * it in a serialized ResponseWorkContract and group-sends it under the GetWork code. Pointer,
 * scroll, page-index and small-picture events skip that path and go through gOutter.Notify, once
 * per receiver ID, carrying groupID and the receiver. ApplyWork and CurrentWork read and change
 * workSpaceDevice for incoming work and snapshots.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintFramework.Views;
using ESBasic;
using ESBasic.Helpers;
using PaintFramework.Application;
using PaintFramework;
using System.Windows.Forms;
using System.IO;

namespace SOLTADEX.Paint.Messages.Passive
{
    public partial class WBOutter
    {
        string groupID;
        WBBroadcastTypes types;
        ChannelBase outter;
        GroupOutter gOutter;
        ESBasic.Emit.DynamicBridge.IEventBridge eventBridge;
        ESBasic.Emit.DynamicBridge.IEventBridge receiverEventBridge;

        WhitBoardDataSendingParas whitBoardDataSendingParas;
        public WhitBoardDataSendingParas WhitBoardDataSendingParas
        {
            get { return whitBoardDataSendingParas; }
            set { whitBoardDataSendingParas = value; }
        }

        /// <summary>
        /// In OnViewAdded this value is forwarded with each small-picture notification.
        /// </summary>
        int timeout4LoadContent = 100000;
        public int Timeout4LoadContent
        {
            get { return timeout4LoadContent; }
            set { timeout4LoadContent = value; }
        }

        System.Threading.ManualResetEvent loadContentEvent;

        //---------------------------------------------------------------------------------------------
        internal WBOutter(WBBroadcastTypes types, ChannelBase outter, GroupOutter gOutter, string _groupID, PaintFramework.Application.WorkSpaceDevice workSpaceDevice, WhiteBoardHandler handler)
        {
            // Only stores its arguments; nothing is sent until one of the On methods runs.
            this.outter = outter;
            this.gOutter = gOutter;
            this.groupID = _groupID;
            this.workSpaceDevice = workSpaceDevice;
            this.types = types;
            this.handler = handler;
        }

        /// <summary>
        /// Holds the last ContentWork contract given to Send; only a RequestContentWork contract
        /// goes out in its place.
        /// </summary>
        ResponseWorkContract wbDataContainer;
        //组播wb数据
        void Send(ResponseWorkContract para)
        {          
            // If the channel is not LocalNetworkOK, the contract is dropped without error.
            // RunningWork goes out serialized as it is, and work types other than RunningWork and
            // ContentWork are dropped. The message code is always types.GetWork, so receivers tell
            // edits apart by the WBActionType inside the contract.
            if (this.outter.State == SOLTADEX.Passive.OutterState.LocalNetworkOK)
            {
                if (para.workType == WorkType.RunningWork)
                {
                    this.outter.GroupSend(this.groupID, "SOLTADEX.Paint.Messages.Passive.WBOutter", "DataReceived", new object[] { (int)this.types.GetWork, ESBasic.ObjectSerializer.Serialize(para) });
                }
                else if (para.workType == WorkType.ContentWork)
                {
                    this.wbDataContainer = para;
                    this.outter.GroupSend(this.groupID, "SOLTADEX.Paint.Messages.Passive.WBOutter", "DataReceived", new object[] { (int)this.types.GetWork, ESBasic.ObjectSerializer.Serialize(new ResponseWorkContract(WorkType.RequestContentWork)) });
                }
            }
        }

        internal void ApplyWork(PaintFramework.Application.IWork work)
        {
            //添加数据到当前的wb中                      
            if (!this.workSpaceDevice.IsReadOnly)
            {
                work.Apply();
                if (this.handler.RequestShowSnapShot(work)) this.handler.ShowSnapShot(work);

                this.handler.OnSizeChanged();
            }        
        }

        //获取当前WhitBoard中的内容；
        internal PaintFramework.Application.Work CurrentWork()
        {
            // The snapshot is built in a fixed order: the page marker for the current page, then
            // its widgets (null ones skipped), then each view in page order.
            PaintFramework.Application.Work work = new PaintFramework.Application.Work();
            PaintFramework.Views.Page curPage = workSpaceDevice.Pages[workSpaceDevice.CurrentPageIndex];
            work.AddView(TypedView.CreatePageView(curPage.PageID), 0, 0, 0);
            //处理页的widgets。
            foreach (TypedView curWidget in curPage.PageWidgets)
            {
                if (curWidget == null) continue;
                work.AddView((TypedView)curWidget, 0, 0, 0);
            }

            //处理批量view。
            TypedView anotherSelector;
            foreach (TypedView view in curPage.Views)//views
            {
                anotherSelector = (TypedView)view;
                work.AddView(anotherSelector, 0, 0, 0);

                // Views that are not selectors add only themselves. A selector with two selected
                // views yields the selector followed by those two.
                if (!(view is Selector)) continue;
                Selector tmpSelector = (Selector)view;

                List<TypedView> subViews = tmpSelector.SelectedViews.UnderLyingList;
                foreach (TypedView subView in subViews)
                {
                    work.AddView(subView, 0, 0, 0);
                }
            }

            return work;
        }


        //当激光笔显示状态发生改变：
        public void OnLaserPointerVisibleChanged(bool visible)
        {
            // One Notify per receiver ID, each with groupID, the receiver and the new state; with
            // no receivers nothing is sent.
            foreach (string receiver in this.receivers.ReceiverIDs)
            {
                this.gOutter.Notify("Revice4WhiteBoard_OnLaserPointerVisibleChanged", new object[] { this.groupID, receiver, visible });
            }
        }

        //当激光笔位置发生改变时：
        public void OnLaserPointerPositionChanged(Point pos)
        {
            // Same per-receiver pattern, carrying the pointer position.
            foreach (string receiver in this.receivers.ReceiverIDs)
            {
                this.gOutter.Notify("Revice4WhiteBoard_OnLaserPointerPositionChanged", new object[] { this.groupID, receiver, pos });
            }
        }

        //视野改变
        public void OnWorkSpaceScrollPositionChanged(Point pos)
        {
            // Same per-receiver pattern, carrying the scroll position.
            foreach (string receiver in this.receivers.ReceiverIDs)
            {
                this.gOutter.Notify("Revice4WhiteBoard_OnWorkSpaceScrollPositionChanged", new object[] { this.groupID, receiver, pos });
            }
        }

        //----------------------------------------------------------------------------------
        //当前页发生改变
        public void OnViewChanged(int pageID)
        {
            foreach (string receiver in this.receivers.ReceiverIDs)
            {
                this.gOutter.Notify("Revice4WhiteBoard_OnViewChanged", new object[] { this.groupID, receiver, pageID });
            }
        }

        //当前页发生改变,但是只是被动响应
        public void OnViewChangedPassive(int pageID)
        {
            // Sends exactly the same notification name and payload as OnViewChanged.
            foreach (string receiver in this.receivers.ReceiverIDs)
            {
                this.gOutter.Notify("Revice4WhiteBoard_OnViewChanged", new object[] { this.groupID, receiver, pageID });
            }
        }


        public void OnViewAdded(int pageID, IView view)
        {
            // Lines, rectangles, ellipses and text views are cast to their own type before
            // AddView. Any other type apart from Picture and Selector adds nothing beyond the page
            // marker, which is still sent.
            Work work = new Work();

            work.AddView(TypedView.CreatePageView(pageID));
            if (view is Line)
            {
                work.AddView((Line)view);
            }
            else if (view is PaintFramework.Views.Rectangle)
            {
                work.AddView((PaintFramework.Views.Rectangle)view);
            }
            else if (view is Ellipse)
            {
                work.AddView((Ellipse)view);
            }
            else if (view is Picture)
            {
                // Pictures never reach Send. The whole file is read into memory, and the method
                // returns from both size branches.
                Picture tmp = (Picture)view;

                byte[] imageBinary = null;
                FileStream fs = new FileStream(tmp.FilePath, FileMode.Open);
                try
                {
                    imageBinary = new byte[(int)fs.Length];
                    fs.Read(imageBinary, 0, imageBinary.Length);
                }
                catch (Exception ee)
                {
                    throw ee;
                }
                finally
                {
                    // Runs even when the read throws, so the file handle is released either way.
                    fs.Close();
                }
                // Keeps the text after the last backslash, so C:\img\a.png gives a.png. With no
                // backslash, LastIndexOf gives -1 and the whole path is kept.
                string filename = tmp.FilePath.Substring(tmp.FilePath.LastIndexOf("\\") + 1);
                // 1048576 bytes is 1 MiB, so a file of exactly that size takes the group-send
                // branch.
                if (imageBinary.Length < 1048576)//小于1MB则直接发送。
                {
                    foreach (string receiver in this.receivers.ReceiverIDs)
                    {
                        this.gOutter.Notify("Revice4WhiteBoard_LoadPicture", new object[] { this.groupID, receiver, timeout4LoadContent, imageBinary, filename, tmp.StartPt, tmp.EndPt });
                    }
                }
                else
                {
                    // The large-file branch sends only the bytes, without the file name or points.
                    this.SendPicture(imageBinary);
                    return;
                }
                return;
            }
            else if (view is TextView)
            {
                work.AddView((TextView)view);
            }
            else if (view is Selector)
            {
                // The selector goes in first, then each view it selects.
                work.AddView((Selector)view);
                Selector selector = (Selector)view;

                foreach (TypedView t in selector.SelectedViews)
                {
                    work.AddView((TypedView)t);
                }
            }

            // The contract index is CurrentPageIndex, not pageID; pageID travels only inside the
            // page marker.
            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.AddView, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        //大于1MB的图片通过组播发送。
        private void SendPicture(byte[] binary)
        {
            // Uses types.AddView as the code and raw bytes instead of a serialized contract. It
            // goes straight to GroupSend, without the LocalNetworkOK check that Send makes.
            this.outter.GroupSend(this.groupID, "SOLTADEX.Paint.Messages.Passive.WBOutter", "DataReceived", new object[] { this.types.AddView, binary });
        }

        public void OnViewRemoved(int pageID, string viewID)
        {
            // new Guid throws FormatException when viewID is not a GUID string, before anything is
            // sent.
            Guid ID = new Guid(viewID);
            Work work = new Work();

            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateDeletedView(ID));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.RemoveView, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnViewsMoved(int pageID, List<string> views, int deltX, int deltY)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            // Every listed view gets the same delta; an empty list sends only the page marker.
            foreach (string vid in views)
            {
                work.AddView(TypedView.CreatePointsMovedView(new Guid(vid), deltX, deltY));
            }

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.MoveViews, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnViewResized(int pageID, IResizeAction action, Point endPt)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            // Function resizes carry the action itself, while others carry the view's ID with the
            // new end point. Either way the resized view is appended last, giving page marker,
            // resize data, view.
            if (action.ResizeType == ResizeType.Function)
            {
                work.AddView((FunctionAction)action);
            }
            else
            {
                work.AddView(TypedView.CreateEndPt(action.TypedView.ID, endPt));
            }

            work.AddView(action.TypedView);
            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.ResizeView, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnViewTopMost(int pageID, string viewID)
        {
            // The four z-order methods differ only in the marker factory and the WBActionType;
            // each adds one marker for the view.
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateTopMostView(new Guid(viewID)));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.TopMostView, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnViewBotMost(int pageID, string viewID)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateBottomMostView(new Guid(viewID)));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.BottomMostView, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnViewTopStep(int pageID, string viewID)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateTopMoveView(new Guid(viewID)));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.TopMoveView, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnViewBotStep(int pageID, string viewID)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateBottomMoveView(new Guid(viewID)));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.BottomMoveView, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnLineWidthChanged(int pageID, string viewID, float lineWidth)
        {
            // Style and text edits share one shape: page marker, then one marker with the view ID
            // and the new value.
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateLineWidth(new Guid(viewID), lineWidth));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.ChangeLineWidth, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnLineDashChanged(int pageID, string viewID, bool isDash)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateLineDash(new Guid(viewID), isDash));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.ChangeLineDash, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnLineColorChanged(int pageID, string viewID, Color color)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateLineColor(new Guid(viewID), color));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.ChangeLineColor, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnFilledColorChanged(int pageID, string viewID, Color color)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateFillColor(new Guid(viewID), color));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.ChangeFilledColor, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }


        public void OnTextFontChanged(int pageID, string viewID, TextFont t2)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateTextFont(new Guid(viewID), t2));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.ChangeTextFont, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnContentChanged(int pageID, string viewID, string content)
        {
            Work work = new Work();
            work.AddView(TypedView.CreatePageView(pageID));
            work.AddView(TypedView.CreateTextChanged(new Guid(viewID), content));

            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.ChangeContent, work, workSpaceDevice.CurrentPageIndex, Guid.Empty));
        }

        public void OnPageRemoved(int pageIndex)
        {
            // The work is empty; the page is identified only by pageIndex in the contract.
            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.RemovePage, new PaintFramework.Application.Work(), pageIndex, Guid.Empty));
        }

        public void OnPageAdded(Page page)
        {
            Work work = new Work();
            // The page marker carries the new page's line width, dash, line colour and fill
            // colour. The contract index is fixed at 0.
            work.AddView(TypedView.CreatePageView(page.PageID, page.LineWidth, page.LineDash, page.LineColor, page.FilledColor));
            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.AddPage, work, 0, Guid.Empty));
        }

        public void OnWorkCleared()
        {
            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.ClearAllWork, new Work(), 1, Guid.Empty));

        }

        public void OnPageCleared(int pageID)
        {
            Work work = new Work();
            // Pages is indexed by pageID here, and no page marker is added; pageID goes in the
            // contract index. Selectors are skipped. A Pen with ViewCount 3 yields three delete
            // markers from its ViewIDs, and any other view yields one marker by its own ID.
            foreach (TypedView view in this.workSpaceDevice.Pages[pageID].Views)
            {
                if (view is Selector) continue;
                if (view is PaintFramework.Views.Pen)
                {
                    PaintFramework.Views.Pen tmp = (PaintFramework.Views.Pen)view;
                    for (int i=0;i<tmp.ViewCount;i++)
                    {
                        work.AddView(TypedView.CreateDeletedView(tmp.ViewIDs[i]));
                    }
                }
                else
                {
                    work.AddView(TypedView.CreateDeletedView(view.ID));
                }                
            }
            Send(new ResponseWorkContract(WorkType.RunningWork, PaintFramework.Application.WBActionType.ClearPage, work, pageID, Guid.Empty));
        }

        //------------------------------------------------
        public void OnCurrentPageIndexChanged(int index, bool sendToNetwork)
        {
            // Forwards index and the sendToNetwork flag unchanged to each receiver.
            foreach (string receiver in this.receivers.ReceiverIDs)
            {
                this.gOutter.Notify("Revice4WhiteBoard_OnCurrentPageIndexChanged", new object[] { this.groupID, receiver, index, sendToNetwork });
            }
        }
    }
}
