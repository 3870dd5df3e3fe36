/*
 * Keeps each group's whiteboard in step with the drawing commands broadcast on a channel, and
 * sends a group's whole whiteboard to a user who asks for it. Initialize stores the shared
 * collaborators and subscribes to the channel. After that, each broadcast whose type is in the
 * configured set is decoded into its contract and applied to that group's work object, which comes
 * from the courseware service. Requests with the configured type ID are answered through the
 * response sender with a serialized snapshot of that same work object. Both paths share the work
 * manager, so edits applied from broadcasts are what later snapshot requests return.
 */
using ESBasic;
using SOLTADEX.Paint;
using Handling;
using Broadcasting;
using InformationHandling;
using System;
using System.Threading.Tasks;

namespace PaintBridge
{
    /// <summary>
    /// 白板命令请求处理器。
    /// </summary>
    internal class PaintInformationHandler : ClientBase, IInformationHandler
    {
        /// <summary>
        /// Set of broadcast command type IDs: Contains filters incoming broadcasts, and each named
        /// property selects the branch that decodes them.
        /// </summary>
        private WBBroadcastTypes m_broadcastTypes;
        /// <summary>
        /// The single information type ID this handler answers, used by both CanHandle and
        /// HandleInformation.
        /// </summary>
        private int m_RequestTypeID;
        /// <summary>
        /// Source of the per-group work objects, shared by the broadcast path that edits them and
        /// the request path that snapshots them.
        /// </summary>
        private Core2.CoursewareServiceBase m_WorkManager;
        private Broadcasting2.Channel m_CmdManager;
        private ResponseSender m_ResponseSender;

        /// <summary>
        /// Must run before any broadcast or request reaches this handler, since both paths read
        /// these fields without null checks.
        /// </summary>
        public void Initialize(int requestTypeID, WBBroadcastTypes broadcastTypes, Core2.CoursewareServiceBase workManager, Broadcasting2.Channel cmdManager, ResponseSender responseSender)
        {
            //外界的参数
            this.m_RequestTypeID = requestTypeID;
            // All fields are assigned before the BroadcastReceived subscription below, so a
            // broadcast arriving right after subscribing finds the type set and work manager
            // already in place.
            this.m_broadcastTypes = broadcastTypes;
            this.m_WorkManager = workManager;
            this.m_CmdManager = cmdManager;
            this.m_ResponseSender = responseSender;


            //注册各种事件
            this.m_CmdManager.BroadcastReceived += this.m_CmdManager_BroadcastReceived;
        }


        /// <summary>
        /// Runs for every broadcast on the channel: grpID selects the whiteboard, cmdType selects
        /// the branch, and buffer holds the serialized contract, read from offset 0. Each branch
        /// returns right after calling its work method, so at most one work method runs per
        /// broadcast.
        /// </summary>
        private void m_CmdManager_BroadcastReceived(string broadcaster, string grpID, int cmdType, byte[] buffer)
        {
            try
            {
                // Types outside the configured set return before any work object is looked up, so
                // unrelated channel traffic never creates a whiteboard.
                if (!this.m_broadcastTypes.Contains(cmdType))
                {
                    return;
                }

                // The group's whiteboard is made on its first edit.
                IWork work2 = this.m_WorkManager.GetOrCreateWork(grpID);

                // An AddView payload carries the target PageID and the full View object, and both
                // are passed to OnViewAdded.
                if (cmdType == this.m_broadcastTypes.AddView)
                {
                    AddViewContract addViewContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<AddViewContract>(buffer, 0);
                    work2.OnViewAdded(addViewContract.PageID, addViewContract.View);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.RemoveView)
                {
                    BasicViewContract removeViewContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<BasicViewContract>(buffer, 0);
                    work2.OnViewRemoved(removeViewContract.PageID, removeViewContract.ViewID);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.MoveViews)
                {
                    // MoveViews passes the page, the whole Views collection and a single
                    // DeltX/DeltY offset pair in one call, rather than one call per view.
                    MoveViewsContract moveViewsContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<MoveViewsContract>(buffer, 0);
                    work2.OnViewsMoved(moveViewsContract.PageID, moveViewsContract.Views, moveViewsContract.DeltX, moveViewsContract.DeltY);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.ResizeView)
                {
                    ResizeViewContract resizeViewContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ResizeViewContract>(buffer, 0);
                    work2.OnViewResized(resizeViewContract.PageID, resizeViewContract.Action, resizeViewContract.EndPt);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.TopMost)
                {
                    // The four level changes (TopMost, BottomMost, TopMove, BottomMove) all decode
                    // ChangeLevelContract, and only the work method called differs.
                    ChangeLevelContract changeLevelContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeLevelContract>(buffer, 0);
                    work2.OnViewTopMost(changeLevelContract.PageID, changeLevelContract.ViewID);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.BottomMost)
                {
                    ChangeLevelContract changeLevelContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeLevelContract>(buffer, 0);
                    work2.OnViewBotMost(changeLevelContract.PageID, changeLevelContract.ViewID);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.TopMove)
                {
                    ChangeLevelContract changeLevelContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeLevelContract>(buffer, 0);
                    work2.OnViewTopStep(changeLevelContract.PageID, changeLevelContract.ViewID);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.BottomMove)
                {
                    ChangeLevelContract changeLevelContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeLevelContract>(buffer, 0);
                    work2.OnViewBotStep(changeLevelContract.PageID, changeLevelContract.ViewID);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.Rotate)
                {
                    RotateContract rotateContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<RotateContract>(buffer, 0);
                    work2.OnViewRotated(rotateContract.PageID, rotateContract.ViewID, rotateContract.RotateAngle);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.PictureViewSetAsBackImage)
                {
                    // Reuses BasicViewContract, the same page-and-view pair that RemoveView
                    // decodes.
                    BasicViewContract basicViewContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<BasicViewContract>(buffer, 0);
                    work2.OnPictureViewSetAsBackImage(basicViewContract.PageID, basicViewContract.ViewID);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.ChangeLineWidth)
                {
                    ChangeLineWidthContract changeLineWidthContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeLineWidthContract>(buffer, 0);
                    work2.OnLineWidthChanged(changeLineWidthContract.PageID, changeLineWidthContract.ViewID, changeLineWidthContract.LineWidth);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.ChangeLineDash)
                {
                    ChangeLineDashContract changeLineDashContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeLineDashContract>(buffer, 0);
                    work2.OnLineDashChanged(changeLineDashContract.PageID, changeLineDashContract.ViewID, changeLineDashContract.IsDash);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.ChangeLineColor)
                {
                    // Line colour and fill colour share ChangeColorContract, so cmdType alone
                    // decides which colour is changed.
                    ChangeColorContract changeColorContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeColorContract>(buffer, 0);
                    work2.OnLineColorChanged(changeColorContract.PageID, changeColorContract.ViewID, changeColorContract.Color);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.ChangeFilledColor)
                {
                    ChangeColorContract changeColorContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeColorContract>(buffer, 0);
                    work2.OnFilledColorChanged(changeColorContract.PageID, changeColorContract.ViewID, changeColorContract.Color);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.ChangeTextFont)
                {
                    ChangeFontContract changeFontContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeFontContract>(buffer, 0);
                    work2.OnTextFontChanged(changeFontContract.PageID, changeFontContract.ViewID, changeFontContract.Font);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.ChangeContent)
                {
                    ChangeContentContract changeContentContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ChangeContentContract>(buffer, 0);
                    work2.OnContentChanged(changeContentContract.PageID, changeContentContract.ViewID, changeContentContract.Content);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.RemovePage)
                {
                    RemovePageContract removePageContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<RemovePageContract>(buffer, 0);
                    // RemovePage names its page by PageIndex, while ClearPage below names its page
                    // by PageID.
                    work2.OnPageRemoved(removePageContract.PageIndex);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.AddPage)
                {
                    AddPageContract addPageContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<AddPageContract>(buffer, 0);
                    work2.OnPageAdded(addPageContract.Page);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.ClearPage)
                {
                    ClearPageContract clearPageContract = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<ClearPageContract>(buffer, 0);
                    work2.OnPageCleared(clearPageContract.PageID);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.ClearWork)
                {
                    // ClearWork carries no contract, so the buffer is not read at all.
                    work2.OnWorkCleared();
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.CurrentPageIndexChanged)
                {
                    // The current page is likewise given by index, not by page ID.
                    CurrentPageIndexChangedContract cpc = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<CurrentPageIndexChangedContract>(buffer, 0);
                    work2.OnCurrentPageIndexChanged(cpc.PageIndex);
                    return;
                }
                else if (cmdType == this.m_broadcastTypes.TagChanged)
                {
                    // Tag changes pass TagType and Tag straight to the work object, with no page
                    // or view attached.
                    TagChangedContract tc = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<TagChangedContract>(buffer, 0);
                    work2.OnTagChanged(tc.TagType, tc.Tag);
                    return;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for the exact configured type ID, and no other value is accepted.
        /// </summary>
        public bool CanHandle(int requestTypeID)
        {
            return requestTypeID == this.m_RequestTypeID;
        }

        /// <summary>
        /// Answers a whiteboard request. It decodes the group ID, gets or creates that group's
        /// work, and sends it back to the requester as one serialized ResponseWorkContract.
        /// </summary>
        public void HandleInformation(string requester, int requestTypeID, byte[] request)
        {
            // Checked again here so that a call with any other type ID does nothing, even if the
            // caller skipped CanHandle.
            if (requestTypeID == this.m_RequestTypeID)
            {

                var rwc = CompactSerialization.CompactObjectSerializer.Instance().Deserialize<RequestWorkContract>(request, 0);
                // The group's whiteboard is made when it is first asked for, so a user who joins
                // later gets what was drawn before.
                var work = m_WorkManager.GetOrCreateWork(rwc.GroupID);

                var rrw = new ResponseWorkContract(rwc.GroupID, work);
                // The snapshot is serialized once on the calling thread, so the bytes sent reflect
                // the work as it stood at this moment, even when the send itself happens later on
                // a task.
                var buf = CompactSerialization.CompactObjectSerializer.Instance().Serialize<ResponseWorkContract>(rrw);
                // A buffer of up to 2048 bytes is sent on the calling thread. Anything larger, say
                // 5000 bytes, is handed to a thread-pool task so this method returns without
                // waiting for the send. Both paths pass the same arguments to Send.
                if (buf.Length <= 2048)
                {
                    this.m_ResponseSender.Send(requester, this.m_RequestTypeID, buf, 2048);
                }
                else
                {

                    // The task is not awaited, so HandleInformation returns before this send
                    // finishes, and the lambda keeps requester and buf alive until it runs.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        this.m_ResponseSender.Send(requester, this.m_RequestTypeID, buf, 2048);
                    });
                }

            }
        }

        /// <summary>
        /// Every query gets null; this handler produces responses only through HandleInformation.
        /// </summary>
        public byte[] HandleQuery(string requester, int requestTypeID, byte[] request)
        {
            return null;
        }
    }
}
