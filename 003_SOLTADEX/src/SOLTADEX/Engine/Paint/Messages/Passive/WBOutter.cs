/*
 * Turns local whiteboard edits into network messages for one group. Each On... method wraps the
 * group ID, usually the ID of WorkSpaceDevice.WorkManager.CurrentWork, and the details of the edit
 * into a message, then passes it to the OutterChannel's SendMessage. The constructor routes events
 * from the channel and the group channel, through ESBasic dynamic bridges, to methods of this
 * object named in strings. It also copies the sending parameters and timeout from the
 * WorkSpaceDevice and subscribes to the session's ResponseEvent. ApplyWork pushes a whole work to
 * remote peers, and GetCurrentWork asks a peer for its work and rebuilds it from the reply. Added
 * images, formula pictures and audio players go out as a compressed shared file rather than as an
 * AddViewMessage.
 */
using System;
using System.Collections.Generic;
using ESBasic;
using ESBasic.ObjectManagement;
using System.Collections;
using System.Threading;
using System.Drawing;
using Wc1IwSdGml0nWdxQT8M;
using SOLTADEX.Engine.Paint.Messages.Active;
using SOLTADEX.Engine.Paint.Views;
using SOLTADEX.Engine.Helpers;
using SOLTADEX.Engine.Paint.Application;
using SOLTADEX.Engine.Paint.Messages.Passive.ViewFactory;
using Whiteboard;

namespace SOLTADEX.Engine.Paint.Messages.Passive
{
    /// <summary>
    /// 白板远程数据传送类。
    /// </summary>
    public class WBOutter
    {
        #region 设置属性

        /// <summary> WhitBoardDataSendingParas。
        /// </summary>
        private WhitBoardDataSendingParas _whitBoardDataSendingParas = null;
        /// <summary>
        /// 传送数据的参数设置。
        /// </summary>
        public WhitBoardDataSendingParas WhitBoardDataSendingParas
        {
            // No validation is done here, and null is accepted. The constructor overwrites this
            // with the device's WDSendingParas, and ApplyWork puts whatever it holds into the
            // OpenWorkMessage.
            set { _whitBoardDataSendingParas = value; }
            get { return _whitBoardDataSendingParas; }
        }


        /// <summary> Timeout4LoadContent=60秒。
        /// </summary>
        private int _timeout4LoadContent = 60 * 1000; //60秒。
        /// <summary>
        /// 数据传送完毕后，接收端的超时时间（毫秒数）。
        /// </summary>
        public int Timeout4LoadContent
        {
            // The constructor replaces the 60 * 1000 = 60,000 ms initial value with
            // workSpaceDevice.Timeout4LoadContent, so the initial value never outlives
            // construction.
            set { _timeout4LoadContent = value; }
            get { return _timeout4LoadContent; }
        }

        #endregion

        /// <summary>
        /// Target group written into every outgoing message; SendSharedFile also uses it as the
        /// recipient.
        /// </summary>
        private string _groupID;
        /// <summary>
        /// Only OnViewAdded reads this; with NotBroadcast it stops after converting the view's
        /// coordinates, so nothing is sent.
        /// </summary>
        private WBBroadcastTypes _broadcastType;

        /// <summary>
        /// Channel that every message goes through; it also supplies WBDeviceID and the
        /// SendAHugeMessage decision.
        /// </summary>
        private OutterChannel _sender;
        /// <summary>
        /// Group channel whose WorkContractResponsedDataSended event is bridged to this object in
        /// the constructor.
        /// </summary>
        private Sessions.GroupChannel _gOutter;

        /// <summary>
        /// Keep the bridge objects whose delegates were attached to the two channel events.
        /// </summary>
        private ESBasic.Emit.DynamicBridge.IEventBridge _bridge4IMessageSenderSendMessage;
        private ESBasic.Emit.DynamicBridge.IEventBridge _bridge4WorkContractResponsedDataSended;

        /// <summary>
        /// Starts unsignalled; OnResponseReceived sets it and GetCurrentWork resets it before each
        /// new request.
        /// </summary>
        private ManualResetEvent _responseWhileWorkLoaded = new ManualResetEvent(false);
        /// <summary>
        /// Last response delivered through the session's ResponseEvent; GetCurrentWork clears it to
        /// null before sending a request.
        /// </summary>
        private ResponseWorkContract _response;

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="types"></param>
        /// <param name="outter"></param>
        /// <param name="gOutter"></param>
        /// <param name="_groupID"></param>
        /// <param name="workSpaceDevice"></param>
        /// <param name="handler"></param>
        internal WBOutter(WBBroadcastTypes types, OutterChannel outter, Sessions.GroupChannel gOutter, string _groupID, WorkSpaceDevice workSpaceDevice, WhiteboardSession handler)
        {
            // outter, gOutter and workSpaceDevice are dereferenced without checks, so passing null
            // for any of them throws NullReferenceException; only handler may be null.
            this._broadcastType = types;
            this._gOutter = gOutter;

            this._sender = outter;
            // The bridge is built from the handler delegate type, this object and a method name,
            // and its delegate is cast to that same type before being attached.
            this._bridge4IMessageSenderSendMessage = ESBasic.Emit.DynamicBridge.DynamicBridgeFactory.CreateEventBridge(typeof(IWBMessageSenderSendMessageHandler), this, "OnWBMessageSenderSendMessage");
            _sender.WBMessageSenderSendMessage += (IWBMessageSenderSendMessageHandler)this._bridge4IMessageSenderSendMessage.GetDelagate();

            this._bridge4WorkContractResponsedDataSended = ESBasic.Emit.DynamicBridge.DynamicBridgeFactory.CreateEventBridge(typeof(WorkContractResponsedDataSendedHandler), this, "OnWorkContractResponsedDataSended");
            _gOutter.WorkContractResponsedDataSended += (WorkContractResponsedDataSendedHandler)this._bridge4WorkContractResponsedDataSended.GetDelagate();

            this._groupID = _groupID;

            // WDSendingParas is a class instance, so this object and the device share one
            // parameters object, and later property changes on it are seen here; the timeout is an
            // int and is copied by value.
            this.WhitBoardDataSendingParas = workSpaceDevice.WDSendingParas;
            this.Timeout4LoadContent = workSpaceDevice.Timeout4LoadContent;

            // With a null session, no ResponseEvent subscription exists, so _response and the
            // reset event are never updated by a reply.
            if (null != handler)
            {
                handler.ResponseEvent += this.OnResponseReceived;
            }
        }

        /// <summary>
        /// ResponseEvent事件处理。
        /// </summary>
        /// <param name="response"></param>
        private void OnResponseReceived(ResponseWorkContract response)
        {
            // The response is stored before Set, so any thread released by the event already finds
            // it in _response.
            this._response = response;
            this._responseWhileWorkLoaded.Set();
        }


        /// <summary>
        /// Sums ViewCount over the non-null pages, then collects the views of those pages, skipping
        /// Removed or IsTemp ones, and sends both in one message. count has no such filter: pages
        /// with ViewCount 3 and 2 plus a null page give count 5, even if one view is temporary and
        /// the list holds only 4.
        /// </summary>
        internal void ApplyWork(IWork work)
        {
            #region 只处理需要传送给远程的数据

            int count = 0;
            if (null != work.WorkPages)
            {
                foreach (Page page in work.WorkPages)
                {
                    if (null == page)
                    {
                        continue;
                    }
                    count = count + page.ViewCount;
                }
            }
            ArrayList list = new ArrayList();
            // Views are gathered only when the first page exists; if WorkPages[0] is null the list
            // stays empty while count may still be nonzero.
            if ((null != work.WorkPages) && (null != work.WorkPages[0]))
            {
                foreach (Page p in work.WorkPages)
                {
                    if (null == p)
                    {
                        continue;
                    }
                    foreach (View innerItem in p)
                    {
                        if (innerItem.Removed || innerItem.IsTemp)
                        {
                            continue;
                        }
                        // Each sent view is changed in place: ExchangeCoordinate, the same call
                        // OnViewAdded and OnPageAdded make, runs before UpdateStream.
                        innerItem.ExchangeCoordinate(FormularPicture.ImageNameApex, FormularPicture.FormularPictureUnitsNum, ShapeSize.HandWritingBoardDefaultSnapshotSize);
                        innerItem.UpdateStream();
                        list.Add(innerItem);
                    }
                }
            }
            #endregion
            
            // The message carries the work's metadata, the view count and list, the page height,
            // this device's ID and the current sending parameters.
            this._sender.SendMessage(new OpenWorkMessage_TeacherToStudent(this._groupID, work.WorkID, work.Title, work.Type, count, list, work.PageHeight, this._sender.WBDeviceID, this._whitBoardDataSendingParas));
        }

        /// <summary>
        /// 冷启动. 发起会话，不能超时。不能新开线程调用。
        /// 
        /// 只能由连接方调用。
        /// </summary>
        /// <returns></returns>
        internal Work GetCurrentWork()
        {
            // Clearing the stored response and resetting the event first keeps a reply from an
            // earlier request from being taken for this one.
            this._response = null;
            _responseWhileWorkLoaded.Reset();

            // The reply from SendMessage is cast to ResponseLoadWorkFromParticipant. A null reply
            // gives null, while a reply of any other type throws InvalidCastException.
            Object obj = (ResponseLoadWorkFromParticipant)this._sender.SendMessage(new RequestLoadWorkFromConstructor(this._groupID, this._sender.WBDeviceID));
            if (null != obj)
            {
                // The reply is turned back into a Work by
                // OpenAWorkMessage_ParticipantToConstructor.CreateWork.
                return OpenAWorkMessage_ParticipantToConstructor.CreateWork(((ResponseLoadWorkFromParticipant)obj));
            }
            else
            {
                return null;
            }
        }

        #region 激光笔
        /// <summary>
        /// 激光笔可见性改变。
        /// </summary>
        /// <param name="visible"></param>
        public void OnLaserPointerVisibleChanged(bool visible)
        {
             // Laser pointer messages carry only the group ID and the value, with no work or page
             // ID.
             this._sender.SendMessage( new LaserPointerVisibleChangedMessage(this._groupID, visible));
        }

        /// <summary>
        /// 激光笔位置改变。
        /// </summary>
        /// <param name="pos"></param>
        public void OnLaserPointerPositionChanged(Point pos)
        {
             this._sender.SendMessage( new LaserPointerPositionChangedMessage(this._groupID, pos));
        }
        #endregion

        #region 画板滚动条

        /// <summary>
        /// 滚动条位置改变。
        /// </summary>
        /// <param name="pos"></param>
        public void OnWorkSpaceScrollPositionChanged(Point pos)
        {
            // Returns without sending when there is no current work or the current work is marked
            // Removed.
            Work hd = WorkSpaceDevice.WorkManager.CurrentWork;
            if ((null == hd) || (hd.Removed))
            {
                return;
            }

            if (hd.WorkID == WorkSpaceDevice.WorkManager.ScreenID) //只有在点击切换的匿名画布里改变，需要向看该画布的远程传送滚动条数据.
            {
                 this._sender.SendMessage( new WorkSpaceScrollPositionChangedMessage(this._groupID, hd.WorkID, pos));
            }
        }

        #endregion

        /// <summary>
        /// 切换OWork中的当前OPage。
        /// </summary>
        /// <param name="pageID"></param>
        public void OnViewChanged(int pageID)
        {
             // Like most methods below, this reads CurrentWork.WorkID when the message is built.
             // The message therefore targets whichever work is current at that moment, and a null
             // CurrentWork throws NullReferenceException.
             this._sender.SendMessage( new ChangeCurrentPageIndexMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID));
        }

        /// <summary>
        /// 切换OWork中的当前OPage。
        /// </summary>
        /// <param name="pageID"></param>
        public void OnViewChangedPassive(int pageID)
        {
            // Builds the same message type as OnViewChanged, but through property setters, and
            // sends it with the two-argument SendMessage overload and true.
            ChangeCurrentPageIndexMessage message = new ChangeCurrentPageIndexMessage();
            message.GroupID = this._groupID;
            message.WorkID = WorkSpaceDevice.WorkManager.CurrentWork.WorkID;
            message.CurrentPageIndex = pageID;
             this._sender.SendMessage(message, true);
        }

        #region 在画布的任一页上下压入/取出标识。
        /// <summary>
        /// 压入/取出标识。
        /// </summary>
        /// <param name="work"></param>
        /// <param name="tagType"></param>
        /// <param name="tag"></param>
        /// <param name="sendToNetwork"></param>
        public void OnTagChanged(IWork work, int tagType, string tag, bool sendToNetwork)
        {
            // Unlike the view methods, this takes the work ID from the work passed in rather than
            // from CurrentWork.
            if (!sendToNetwork) return;

             this._sender.SendMessage( new PageTagSetMessage(this._groupID, work.WorkID, tagType, tag));
        }

        #endregion

        #region 向当前页添加视图
        /// <summary>
        /// 向当前页添加视图。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="view"></param>
        public void OnViewAdded(int pageID, IView view)
        {
            // Temporary views are neither converted nor sent.
            if (view.IsTemp)
            {
                return;
            }
            // Conversion happens before the broadcast check, so the local view is changed even
            // when nothing is broadcast.
            view.ExchangeCoordinate(FormularPicture.ImageNameApex, FormularPicture.FormularPictureUnitsNum, ShapeSize.HandWritingBoardDefaultSnapshotSize);

            if (this._broadcastType == WBBroadcastTypes.NotBroadcast)
            {
                return;
            }
            if ((view is MathFormularPicture) || (view is Image) || (view is MiniAudioPlayer)) //如果是图片或者公式，就发送压缩后的数据，避免数据量太大.
            {
                // The view is looked up again by ID in the current work and cast to
                // ViewGraphicsPath, and that object is dumped and compressed, not the IView that
                // was passed in.
                ESBasic.ObjectManagement.OTransmission org = ((ViewGraphicsPath)WorkSpaceDevice.WorkManager.CurrentWork.FindViewByID(view.ViewID)).Dump();
                ESBasic.ObjectManagement.OTransmission compressedOTrans = ESBasic.ObjectManagement.OTransmission.Compress(org);

                // When Compress returns null, the view falls back to a normal AddViewMessage that
                // includes the looked-up path.
                if (null == compressedOTrans)
                {
                     this._sender.SendMessage( new AddViewMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, view, (ViewGraphicsPath)WorkSpaceDevice.WorkManager.CurrentWork.FindViewByID(view.ViewID)));
                    return;
                }

                // The body is a four-byte length prefix followed by the compressed block; a
                // 1,000-byte block gives 4 + 1,000 = 1,004 bytes.
                uint length = (uint)compressedOTrans.TransmitDataBlock.Length;
                byte[] lenBytes = ESBasic.Helpers.ByteHelper.ConvertUInt32ToBytes(length);
                byte[] body = ESBasic.Helpers.ByteHelper.Combine(lenBytes, compressedOTrans.TransmitDataBlock);
                SendSharedFile(body);
                GC.Collect();
            }
            else
            {
                // When the channel reports true, the message also carries the ViewGraphicsPath
                // found by ID; otherwise it carries only the view.
                if (this._sender.SendAHugeMessage())
                {
                     this._sender.SendMessage( new AddViewMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, view, (ViewGraphicsPath)WorkSpaceDevice.WorkManager.CurrentWork.FindViewByID(view.ViewID)));
                }
                else
                {
                     this._sender.SendMessage(new AddViewMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, view));
                }
            }
        }

        /// <summary>
        /// Sends the bytes to the whole group as a file named with a new GUID and an .att
        /// extension; the same name goes into AllFile and the message.
        /// </summary>
        private void SendSharedFile(byte[] fileBytes)
        {
            string fileName = Guid.NewGuid().ToString() + ".att";

            // A null byte array sends nothing; the generated name is simply discarded.
            if (null == fileBytes)
            {
                return;
            }

            AllFile file = new AllFile();
            file.Data = fileBytes;
            file.Name = fileName;
            string sendTo = this._groupID;

             this._sender.SendMessage( new SendSharedSystemFileMessage(file, sendTo, fileName));
        }

        #endregion

        #region 给指定页的指定View发送命令

        /// <summary>维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewRemoved(int pageID, string viewID)
        {
             this._sender.SendMessage( new RemoveViewMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="views"></param>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public void OnViewsMoved(int pageID, List<string> views, int deltX, int deltY)
        {
             // The deltas are passed through unchanged; no coordinate conversion is applied to
             // moves.
             this._sender.SendMessage( new MoveViewsMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, views, deltX, deltY));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="action"></param>
        /// <param name="endPt"></param>
        public void OnViewResized(int pageID, IResizeAction action, Point endPt)
        {
             this._sender.SendMessage( new ResizeViewMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, action, endPt));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewTopMost(int pageID, string viewID)
        {
             // The four z-order methods differ only in the ViewZChangeTypes value they send.
             this._sender.SendMessage( new ViewChangeZOrderMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, ViewZChangeTypes.TopMost));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewBotMost(int pageID, string viewID)
        {
             this._sender.SendMessage( new ViewChangeZOrderMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, ViewZChangeTypes.BotMost));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewTopStep(int pageID, string viewID)
        {
             this._sender.SendMessage( new ViewChangeZOrderMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, ViewZChangeTypes.TopStep));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        public void OnViewBotStep(int pageID, string viewID)
        {
             this._sender.SendMessage( new ViewChangeZOrderMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, ViewZChangeTypes.BotStep));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        /// <param name="angle"></param>
        public void OnViewRotated(int pageID, string viewID, RotateAngle angle)
        {
             this._sender.SendMessage( new ViewRotatedMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, angle));
        }
        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        /// <param name="lineWidth"></param>
        public void OnLineWidthChanged(int pageID, string viewID, float lineWidth)
        {
             this._sender.SendMessage( new SetLineWidthMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, lineWidth));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        /// <param name="isDash"></param>
        public void OnLineDashChanged(int pageID, string viewID, bool isDash)
        {
             this._sender.SendMessage( new SetLineDashMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, isDash));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        /// <param name="color"></param>
        public void OnLineColorChanged(int pageID, string viewID, Color color)
        {
             this._sender.SendMessage( new SetLineColorMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, color));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        /// <param name="color"></param>
        public void OnFilledColorChanged(int pageID, string viewID, Color color)
        {
             this._sender.SendMessage( new SetFilledColorMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, color));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        /// <param name="t2"></param>
        public void OnTextFontChanged(int pageID, string viewID, TextFont t2)
        {
             this._sender.SendMessage( new SetTextFontMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, t2));
        }

        /// <summary> 维护View。
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="viewID"></param>
        /// <param name="content"></param>
        public void OnContentChanged(int pageID, string viewID, string content)
        {
             this._sender.SendMessage( new ChangeCotentMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID, viewID, content));
        }
        #endregion

        #region 维护page

        /// <summary> 维护page。
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="toNetwork"></param>
        public void OnPageRemoved(int pageIndex, bool toNetwork)
        {
            // Pages are removed by index, while the view and clear methods identify pages by
            // pageID.
            if (!toNetwork) return;

             this._sender.SendMessage( new RemovePageMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageIndex));
        }

        /// <summary> 维护page。
        /// </summary>
        /// <param name="page"></param>
        /// <param name="toNetwork"></param>
        public void OnPageAdded(Page page, bool toNetwork)
        {
            // When toNetwork is false, the page's views are left unconverted and nothing is sent.
            if (!toNetwork) return;

            // Only ViewGraphicsPath views in the page get their coordinates converted, in place,
            // before the page is sent.
            foreach (View view in page)
            {
                if (view is ViewGraphicsPath)
                {
                    view.ExchangeCoordinate(FormularPicture.ImageNameApex, FormularPicture.FormularPictureUnitsNum, ShapeSize.HandWritingBoardDefaultSnapshotSize);
                }
            }
            if (WorkSpaceDevice.WorkManager.CurrentWork is CWork)
            {
                 this._sender.SendMessage( new AddPageMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, page));

                return;
            }
             this._sender.SendMessage( new AddPageMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, page));
        }

        /// <summary> 维护work。
        /// </summary>
        public void OnWorkCleared()
        {
             // The clear message names only the work, so it applies to every page of the current
             // work.
             this._sender.SendMessage( new ClearWorkMesage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID));
        }

        /// <summary> 维护page。
        /// </summary>
        /// <param name="pageID"></param>
        public void OnPageCleared(int pageID)
        {
             this._sender.SendMessage( new ClearPageMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, pageID));
        }

        #endregion

        #region  切换work中的当前page。

        /// <summary> 维护work。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="sendToNetwork"></param>
        public void OnCurrentPageIndexChanged(int index, bool sendToNetwork)
        {
            // Sends the same message type as OnViewChanged, but only when the caller asks for it.
            if (!sendToNetwork) return;

             this._sender.SendMessage( new ChangeCurrentPageIndexMessage(this._groupID, WorkSpaceDevice.WorkManager.CurrentWork.WorkID, index));
        }
        #endregion

    }
}
