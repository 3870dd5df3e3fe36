/*
 * Sends a shared whiteboard's local edits to the other members of a group, and fetches the group's
 * whole work on request. Each edit handler wraps its arguments in a contract and serializes it
 * with CompactObjectSerializer. It then broadcasts the bytes to the group replyToUser, tagged with
 * a message type from broadcastType and sent with ActionTypeOnChannelIsBusy.Continue. LoadContent
 * instead sends a request through the messenger and blocks on mreResp until dataRecived stores the
 * reply and signals; the constructor registers dataRecived with the handler. InitializeEventBridge
 * links a work to this object through a dynamic event bridge and keeps that bridge in evtInner.
 */
using System;
using System.Threading;
using SOLTADEX.Communication.Basic;
using System.Drawing;
using ESBasic.ObjectManagement.Managers;
using ESBasic;
using ESBasic.Emit.DynamicBridge;
using System.Collections.Generic;
using CompactSerialization;
using App.Localization;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// One instance serves one group: every broadcast goes to the group held in replyToUser, and
    /// the same name goes into the work request.
    /// </summary>
    public   class WBOutter
    {
        private string replyToUser;
        /// <summary>
        /// Supplies the message type code for each kind of edit. Receivers can only tell some edits
        /// apart by this code, since several edits share one contract type.
        /// </summary>
        private WBBroadcastTypes broadcastType;

        /// <summary>
        /// Used only by LoadContent, for the request whose reply comes back through dataRecived.
        /// </summary>
        private Networking3.Messenger sender;
        private Broadcasting2.Channel broadcastChannel;
        private IEventBridge evtOuter;
        private IEventBridge evtInner;

        /// <summary>
        /// Counted in seconds: LoadContent waits this value times 1000 milliseconds, so 30 gives
        /// 30000. Left at the default 0, the wait returns at once, and LoadContent throws unless
        /// the reply has already come. A negative value makes WaitOne throw, since for example -1
        /// becomes -1000, which is below -1.
        /// </summary>
        private int timeout4LoadContent;
        public int Timeout4LoadContent
        {
            get { return timeout4LoadContent; }
            set { timeout4LoadContent = value; }
        }

        /// <summary>
        /// Edits go to the group replyToUser over broadcastChannel; whole works come through the
        /// handler, which gives each response to this outter.
        /// </summary>
        internal WBOutter(WBBroadcastTypes types, Networking3.Messenger sender, Broadcasting2.Channel broadcastChannel, string replyToUser, PaintSync.PaintWorkBroadcaster handler)
        {
            this.broadcastType = types;
            this.sender = sender;
            this.broadcastChannel = broadcastChannel;
            this.replyToUser = replyToUser;
            handler.AddResponseHandler(this.dataRecived);
        }

        #region 接收器

        /// <summary>
        /// Manual-reset and created unset. It stays signalled until LoadContent resets it, so a
        /// reply that arrives between the send and the start of the wait is not lost.
        /// </summary>
        private ManualResetEvent mreResp = new ManualResetEvent(false);
        /// <summary>
        /// Holds only the latest reply; each new reply overwrites it.
        /// </summary>
        private ResponseWorkContract response;
        /// <summary>
        /// Runs when the handler passes on a reply. The reply is stored before the event is set, so
        /// the thread woken in LoadContent reads this reply and not the one before it.
        /// </summary>
        private void dataRecived(ResponseWorkContract a)
        {
            this.response = a;
            this.mreResp.Set();
        }

        #endregion
        

        /// <summary>
        /// Builds the bridge with work as source and this object as target, naming it with a string
        /// from the resource loader. The bridge is initialized at once and stored in evtInner, so a
        /// second call overwrites the field.
        /// </summary>
        internal  void InitializeEventBridge(IWork work)
        {
            this.evtInner = DynamicEventBridgeFactory.CreateEventBridge<IWork, WBOutter>(work, this, ResourceStringLoader.LoadResourceString(28276));
            this.evtInner.Initialize();
        }

        /// <summary>
        /// Blocks the caller until the group's work arrives or the timeout passes, then returns the
        /// Work of the reply. The lock lets only one call at a time use the shared event and
        /// response field, so two concurrent calls cannot take each other's reply.
        /// </summary>
        internal Work LoadContent(int pageID)
        {
            lock (this)
            {
                // A reply that came after an earlier call timed out is cleared first, so this call
                // waits for the reply to its own request.
                this.mreResp.Reset();
                // The request goes straight to the server, which keeps the group's work, instead of
                // through the broadcast channel, with pageID as the message type argument.
                this.sender.Send(null, pageID, CompactObjectSerializer.Instance().Serialize<RequestWorkContract>(new RequestWorkContract(this.replyToUser)));

                while (true)
                {
                    // WaitOne returns false when the time runs out; with Timeout4LoadContent at
                    // 10, it waits at most 10000 ms.
                    bool isTimeOut = !this.mreResp.WaitOne(this.timeout4LoadContent * 1000, false);
                    if (isTimeOut)
                    {
                        // The caller gets this exception instead of a work, and response keeps
                        // whatever an earlier reply left in it.
                        throw new System.TimeoutException(ResourceStringLoader.LoadResourceString(28284));
                    }
                    else
                    {
                        // Resetting the event on success lets the next LoadContent call wait for
                        // its own reply. A reply that comes in after a timeout sets it again, and
                        // the next call clears it before its request.
                        this.mreResp.Reset();
                        break;
                    }
                }

                // Read after the wait, so it is the reply that dataRecived stored before it set
                // the event.
                return this.response.Work;
            }
        }

        #region 本地操作实现


        /// <summary>
        /// Sends only when the pointer is hidden. A PositionChangedContract with no position goes
        /// out under the position-changed type, so hiding travels in the same message kind as a
        /// move. Showing the pointer sends nothing.
        /// </summary>
        public void OnLaserPointerVisibleChanged(bool visible)
        {
            while (!visible)
            {               
                byte[] data = CompactObjectSerializer.Instance().Serialize<PositionChangedContract>(new PositionChangedContract(null));
                this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.LaserPointerPositionChanged, data, ActionTypeOnChannelIsBusy.Continue);
                break;
            }
        }

        /// <summary>
        /// Shares its message type with OnLaserPointerVisibleChanged: here the contract carries the
        /// point, there it carries none.
        /// </summary>
        public void OnLaserPointerPositionChanged(Point pos)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<PositionChangedContract>(new PositionChangedContract(pos));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.LaserPointerPositionChanged, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Uses the same PositionChangedContract as the pointer methods and is told apart only by
        /// the ScrollPositionChanged type.
        /// </summary>
        public void OnWorkSpaceScrollPositionChanged(Point pos)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<PositionChangedContract>(new PositionChangedContract(pos));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ScrollPositionChanged, data, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnViewChanged(int pageID)
        {
           
        }

        public void OnViewChangedPassive(int pageID, List<string> views)
        {
            
        }

        public void OnViewRemovedPassive(int pageID, string views)
        {
           
           
        }

        /// <summary>
        /// Broadcasts only when sendToNetwork is true; the contract holds tagType and tag.
        /// </summary>
        public void OnTagChanged(IWork work,int tagType, string tag, bool sendToNetwork)
        {
            while (true)
            {
                while (sendToNetwork)
                {
                    TagChangedContract contract = new TagChangedContract(tagType, tag);
                    byte[] data = CompactObjectSerializer.Instance().Serialize<TagChangedContract>(contract);
                    this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.TagChanged, data, ActionTypeOnChannelIsBusy.Continue);
                    break;
                }
                break;
               
            }
        }

        /// <summary>
        /// The whole view goes into the contract together with the page ID, unlike the later edits,
        /// which send only the view's ID.
        /// </summary>
        public void OnViewAdded(int pageID, IView view)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<AddViewContract>(new AddViewContract(pageID, view));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.AddView, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Only the page and view IDs go out. They travel in BasicViewContract, which
        /// OnPictureViewSetAsBackImage also uses under another type.
        /// </summary>
        public void OnViewRemoved(int pageID, string viewID)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<BasicViewContract>(new BasicViewContract(pageID, viewID));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.RemoveView, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Every listed view is sent with the same deltX and deltY, so the group moves by one
        /// shared offset.
        /// </summary>
        public void OnViewsMoved(int pageID, List<string> views, int deltX, int deltY)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<MoveViewsContract>(new MoveViewsContract(pageID, views, deltX, deltY));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.MoveViews, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Sends the resize action with its end point rather than a final size.
        /// </summary>
        public void OnViewResized(int pageID, IResizeAction action, Point endPt)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ResizeViewContract>(new ResizeViewContract(pageID, action, endPt));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ResizeView, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// The four level methods send the same ChangeLevelContract with page and view ID. Only the
        /// message type (TopMost, BottomMost, TopMove or BottomMove) tells receivers which change
        /// to make.
        /// </summary>
        public void OnViewTopMost(int pageID, string viewID)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeLevelContract>(new ChangeLevelContract(pageID, viewID));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.TopMost, data, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnViewBotMost(int pageID, string viewID)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeLevelContract>(new ChangeLevelContract(pageID, viewID));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.BottomMost, data, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnViewTopStep(int pageID, string viewID)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeLevelContract>(new ChangeLevelContract(pageID, viewID));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.TopMove, data, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnViewBotStep(int pageID, string viewID)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeLevelContract>(new ChangeLevelContract(pageID, viewID));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.BottomMove, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// The RotateAngle value travels with the IDs in RotateContract.
        /// </summary>
        public void OnViewRotated(int pageID, string viewID, RotateAngle angle)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<RotateContract>(new RotateContract(pageID, viewID, angle));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.Rotate, data, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnPictureViewSetAsBackImage(int pageID, string viewID)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<BasicViewContract>(new BasicViewContract(pageID, viewID));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.PictureViewSetAsBackImage, data, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnLineWidthChanged(int pageID, string viewID, float lineWidth)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeLineWidthContract>(new ChangeLineWidthContract(pageID, viewID, lineWidth));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ChangeLineWidth, data, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnLineDashChanged(int pageID, string viewID, bool isDash)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeLineDashContract>(new ChangeLineDashContract(pageID, viewID, isDash));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ChangeLineDash, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Line colour and fill colour share ChangeColorContract; the ChangeLineColor and
        /// ChangeFilledColor types keep them apart.
        /// </summary>
        public void OnLineColorChanged(int pageID, string viewID, Color color)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeColorContract>(new ChangeColorContract(pageID, viewID, color));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ChangeLineColor, data, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnFilledColorChanged(int pageID, string viewID, Color color)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeColorContract>(new ChangeColorContract(pageID, viewID, color));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ChangeFilledColor, data, ActionTypeOnChannelIsBusy.Continue);
        }

        public void OnTextFontChanged(int pageID, string viewID, TextFont t2)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeFontContract>(new ChangeFontContract(pageID, viewID,t2));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ChangeTextFont, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// The full new content string is sent with the IDs.
        /// </summary>
        public void OnContentChanged(int pageID, string viewID, string content)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ChangeContentContract>(new ChangeContentContract(pageID, viewID, content));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ChangeContent, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Broadcasts only when toNetwork is true; the loop runs once whatever the flag.
        /// </summary>
        public void OnPageRemoved(int pageID, bool toNetwork)
        {
            while (true)
            {
                if (toNetwork)
                {
                    byte[] data = CompactObjectSerializer.Instance().Serialize<RemovePageContract>(new RemovePageContract(pageID));
                    this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.RemovePage, data, ActionTypeOnChannelIsBusy.Continue);
                }
                break;
               
            }
        }

        /// <summary>
        /// Broadcasts only when toNetwork is true. It serializes the result of
        /// page.CopyAndClearEventHandler() rather than page itself.
        /// </summary>
        public void OnPageAdded(Page page, bool toNetwork)
        {
            while(true)
            {
                while (toNetwork)
                {
                    byte[] data = CompactObjectSerializer.Instance().Serialize<AddPageContract>(new AddPageContract(page.CopyAndClearEventHandler()));
                    this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.AddPage, data, ActionTypeOnChannelIsBusy.Continue);                    
                    break;
                }

                break;              
            }
        }


        /// <summary>
        /// Sends no payload: the ClearWork type alone carries the meaning.
        /// </summary>
        public void OnWorkCleared()
        {
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ClearWork, null, ActionTypeOnChannelIsBusy.Continue);        
        }

        /// <summary>
        /// Only the page ID goes out, whereas OnWorkCleared sends no data.
        /// </summary>
        public void OnPageCleared(int pageID)
        {
            byte[] data = CompactObjectSerializer.Instance().Serialize<ClearPageContract>(new ClearPageContract(pageID));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.ClearPage, data, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Returns before serializing anything when sendToNetwork is false; otherwise the index is
        /// broadcast.
        /// </summary>
        public void OnCurrentPageIndexChanged(int index, bool sendToNetwork)
        {
            while(true)
            {
                while(!sendToNetwork)
                {
                    return;
                }
                break;                
            }
            byte[] data = CompactObjectSerializer.Instance().Serialize<CurrentPageIndexChangedContract>(new CurrentPageIndexChangedContract(index));
            this.broadcastChannel.Broadcast(replyToUser, this.broadcastType.CurrentPageIndexChanged, data, ActionTypeOnChannelIsBusy.Continue);
        }

        #endregion
    }
}
