/*
 * Applies whiteboard broadcasts from remote users to a local IWork and WorkSpaceDevice, holding
 * them back until a work is available. BroadcastWork is the single entry point. A message whose
 * tag equals the constructor's tag is a full-work response: queued broadcasts are replayed onto
 * the response's work, the queue is emptied, and registered handlers get the response. Any other
 * message is queued while no work has been set through SetWork; otherwise HandleMsg deserializes
 * its content by tag and calls the matching work or device method.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SOLTADEX.Paint;
using ESBasic;
using Broadcasting;
using CompactSerialization;

namespace PaintSync
{
    class PaintWorkBroadcaster
    {
        /// <summary>
        /// Broadcasts that arrived while no work was set, kept in arrival order so they are
        /// replayed in the same order.
        /// </summary>
        List<QueuedBroadcast> actionList = new List<QueuedBroadcast>();// 用于保存缓存的操作数据；
        /// <summary>
        /// Supplies the tag value for each operation; HandleMsg compares against these in a fixed
        /// order, and the first match wins.
        /// </summary>
        WBBroadcastTypes wbBroadcastTypes;
        /// <summary>
        /// Tag of a full-work response. BroadcastWork checks it before any broadcast type, so a
        /// broadcast type with the same value would be handled as a response.
        /// </summary>
        int tag;
        /// <summary>
        /// While null, incoming broadcasts are queued instead of applied.
        /// </summary>
        IWork work;
        /// <summary>
        /// Only scroll and laser-pointer messages use the device; while it is null those messages
        /// are dropped rather than queued.
        /// </summary>
        WorkSpaceDevice device;

        /// <summary>
        /// Raised after queued broadcasts have been replayed, so handlers see a work that already
        /// includes them.
        /// </summary>
        private event CbGeneric<ResponseWorkContract> SyncEvent;

        /// <summary>
        /// tag is the information type of a full-work response; the other tags are the
        /// whiteboard's broadcast types.
        /// </summary>
        public PaintWorkBroadcaster(WBBroadcastTypes wbBroadcastTypes, int tag)
        {
            this.wbBroadcastTypes = wbBroadcastTypes;
            this.tag = tag;
        }

        public void AddResponseHandler(CbGeneric<ResponseWorkContract> handler)
        {
            this.SyncEvent += handler;
        }

        public void RemoveResponseHandler(CbGeneric<ResponseWorkContract> handler)
        {
            this.SyncEvent -= handler;
        }

        /// <summary>
        /// Setting the work does not replay the queue; that happens only when a response arrives.
        /// Passing null makes later broadcasts queue again.
        /// </summary>
        public void SetWork(IWork work, WorkSpaceDevice device)
        {
            this.work = work;
            this.device = device;
        }

        public void BroadcastWork(string remoteUserID, int tag, byte[] content)
        {
            if (this.tag == tag)
            {
                // The whole payload is read from offset 0 as a ResponseWorkContract.
                ResponseWorkContract res = CompactObjectSerializer.Instance().Deserialize<ResponseWorkContract>(content, 0);
                if (res.Work != null)
                {
                    // Replays onto the response's work, not this.work, using the user, tag and
                    // content saved when each message was queued. Looping over a copy lets the
                    // list change during replay without breaking the loop.
                    foreach (QueuedBroadcast cache in this.actionList.ToArray())
                    {
                        HandleMsg(res.Work, cache.GetSourceUserID(), cache.GetTag(), cache.Content);
                    }
                }
                // The queue is emptied even when the response has no work, so broadcasts queued
                // before such a response are discarded.
                this.actionList.Clear();
                if (this.SyncEvent != null)
                {
                    this.SyncEvent.Invoke(res);
                }
                // Stops here so the response itself never reaches HandleMsg.
                return;
            }

            // A response does not set this.work, so broadcasts keep queuing after a response until
            // SetWork supplies a work.
            if (this.work == null)
            {
                // For example, two AddView broadcasts that arrive before SetWork are stored here
                // and applied together, in order, when the next response arrives.
                this.actionList.Add(new QueuedBroadcast(remoteUserID, null, tag, content));
                return;
            }

            HandleMsg(this.work, remoteUserID, tag, content);
        }

        /// <summary>
        /// Each branch deserializes the contract type for its tag from offset 0 and forwards its
        /// fields to the given work. A tag that matches no branch is ignored without error.
        /// </summary>
        private void HandleMsg(IWork whiteBoard, string remoteUserID, int tag, byte[] content)
        {
            // 添加控件；
            if (tag == this.wbBroadcastTypes.AddView)
            {
                AddViewContract contract = CompactObjectSerializer.Instance().Deserialize<AddViewContract>(content, 0);
                whiteBoard.OnViewAdded(contract.PageID, contract.View);
            }
            // 清除页面；
            else if (tag == this.wbBroadcastTypes.ClearPage)
            {
                ClearPageContract contract = CompactObjectSerializer.Instance().Deserialize<ClearPageContract>(content, 0);
                whiteBoard.OnPageCleared(contract.PageID);
            }
            // 清空作品。
            else if (tag == this.wbBroadcastTypes.ClearWork)
            {
                // This message has no payload, so the content is not read.
                whiteBoard.OnWorkCleared();
            }
            // 当前页码更改；
            else if (tag == this.wbBroadcastTypes.CurrentPageIndexChanged)
            {
                CurrentPageIndexChangedContract contract = CompactObjectSerializer.Instance().Deserialize<CurrentPageIndexChangedContract>(content, 0);
                whiteBoard.OnCurrentPageIndexChanged(contract.PageIndex);
            }
            // 屏幕坐标变化；
            else if (tag == this.wbBroadcastTypes.ScrollPositionChanged)
            {
                // The scroll position goes to the local device rather than the given work, even
                // during a replay, so it needs the device that SetWork supplied.
                if(null == this.device)
                {
                    return;
                }
                // 刷新显示；
                PositionChangedContract contract = CompactObjectSerializer.Instance().Deserialize<PositionChangedContract>(content, 0);
                // The remote position is negated before it is applied; a received (120, 40)
                // becomes (-120, -40).
                this.device.SetScrollPosition(new Point(-contract.Position.X, -contract.Position.Y));
            }
            // 将控件设为底图；
            else if (tag == this.wbBroadcastTypes.PictureViewSetAsBackImage)
            {
                BasicViewContract contract = CompactObjectSerializer.Instance().Deserialize<BasicViewContract>(content, 0);
                whiteBoard.OnPictureViewSetAsBackImage(contract.PageID, contract.ViewID);
            }
            // 删除控件；
            else if (tag == this.wbBroadcastTypes.RemoveView)
            {
                BasicViewContract contract = CompactObjectSerializer.Instance().Deserialize<BasicViewContract>(content, 0);
                whiteBoard.OnViewRemoved(contract.PageID, contract.ViewID);
            }
            // 改变作品中页面数量（如删除或插入页面）；
            else if (tag == this.wbBroadcastTypes.AddPage)
            {
                AddPageContract contract = CompactObjectSerializer.Instance().Deserialize<AddPageContract>(content, 0);
                whiteBoard.OnPageAdded(contract.Page);
            }
            // 改变作品中页面数量（如删除或插入页面）；
            else if (tag == this.wbBroadcastTypes.RemovePage)
            {
                RemovePageContract contract = CompactObjectSerializer.Instance().Deserialize<RemovePageContract>(content, 0);
                whiteBoard.OnPageRemoved(contract.PageIndex);
            }
            // 调整控件大小；
            else if (tag == this.wbBroadcastTypes.ResizeView)
            {
                ResizeViewContract contract = CompactObjectSerializer.Instance().Deserialize<ResizeViewContract>(content, 0);
                // A resize is described by an action and an end point, not by a view ID.
                whiteBoard.OnViewResized(contract.PageID, contract.Action, contract.EndPt);                
            }
            // 置底；
            else if (tag == this.wbBroadcastTypes.BottomMost)
            {
                ChangeLevelContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeLevelContract>(content, 0);
                whiteBoard.OnViewBotMost(contract.PageID, contract.ViewID);
            }
            // 平移控件；
            else if (tag == this.wbBroadcastTypes.MoveViews)
            {
                MoveViewsContract contract = CompactObjectSerializer.Instance().Deserialize<MoveViewsContract>(content, 0);
                // The same horizontal and vertical offsets are applied to every view in the
                // contract.
                whiteBoard.OnViewsMoved(contract.PageID, contract.Views, contract.DeltX, contract.DeltY);
            }
            // 控件退一层（向下）；
            else if (tag == this.wbBroadcastTypes.BottomMove)
            {
                ChangeLevelContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeLevelContract>(content, 0);
                whiteBoard.OnViewBotStep(contract.PageID, contract.ViewID);
            }
            // 控件置顶；
            else if (tag == this.wbBroadcastTypes.TopMost)
            {
                ChangeLevelContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeLevelContract>(content, 0);
                whiteBoard.OnViewTopMost(contract.PageID, contract.ViewID);
            }
            // 控件上升一层（向上）；
            else if (tag == this.wbBroadcastTypes.TopMove)
            {
                ChangeLevelContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeLevelContract>(content, 0);
                whiteBoard.OnViewTopStep(contract.PageID, contract.ViewID);
            }
            // 控件周旋转指定角度；
            else if (tag == this.wbBroadcastTypes.Rotate)
            {
                RotateContract contract = CompactObjectSerializer.Instance().Deserialize<RotateContract>(content, 0);
                whiteBoard.OnViewRotated(contract.PageID, contract.ViewID, contract.RotateAngle);
            }
            // 改变线条颜色；
            else if (tag == this.wbBroadcastTypes.ChangeLineColor)
            {
                ChangeColorContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeColorContract>(content, 0);
                whiteBoard.OnLineColorChanged(contract.PageID, contract.ViewID, contract.Color);
            }
            // 设置填充色；
            else if (tag == this.wbBroadcastTypes.ChangeFilledColor)
            {
                ChangeColorContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeColorContract>(content, 0);
                whiteBoard.OnFilledColorChanged(contract.PageID, contract.ViewID, contract.Color);
            }
            // 改变线条是否虚线属性；
            else if (tag == this.wbBroadcastTypes.ChangeLineDash)
            {
                ChangeLineDashContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeLineDashContract>(content, 0);
                whiteBoard.OnLineDashChanged(contract.PageID, contract.ViewID, contract.IsDash);
            }
            // 改变线条宽度；
            else if (tag == this.wbBroadcastTypes.ChangeLineWidth)
            {
                ChangeLineWidthContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeLineWidthContract>(content, 0);
                whiteBoard.OnLineWidthChanged(contract.PageID, contract.ViewID, contract.LineWidth);
            }
            // 设置文字字体；
            else if (tag == this.wbBroadcastTypes.ChangeTextFont)
            {
                ChangeFontContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeFontContract>(content, 0);
                whiteBoard.OnTextFontChanged(contract.PageID, contract.ViewID, contract.Font);
            }
            // 改变文本控件包含的文本内容；
            else if (tag == this.wbBroadcastTypes.ChangeContent)
            {
                ChangeContentContract contract = CompactObjectSerializer.Instance().Deserialize<ChangeContentContract>(content, 0);
                whiteBoard.OnContentChanged(contract.PageID, contract.ViewID, contract.Content);
            }
            // TAG属性改变；
            else if (tag == this.wbBroadcastTypes.TagChanged)
            {
                TagChangedContract contract = CompactObjectSerializer.Instance().Deserialize<TagChangedContract>(content, 0);
                // A tag change carries only a tag type and a tag, with no page or view ID.
                whiteBoard.OnTagChanged(contract.TagType, contract.Tag);
            }
            // 激光笔位置改变；
            else if (tag == this.wbBroadcastTypes.LaserPointerPositionChanged)
            {
                // Unlike the scroll branch, this one deserializes the content before checking for
                // the device.
                PositionChangedContract contract = CompactObjectSerializer.Instance().Deserialize<PositionChangedContract>(content, 0);
                if (this.device == null)
                {
                    return;
                }
                // A closed pointer sets the position to null, which clears the remote laser
                // pointer; otherwise the pointer is shown at the received position.
                this.device.RemoteLaserPointerPosition = contract.Closed ? (Point?)null : contract.Position;
            }
        }
    }
}
