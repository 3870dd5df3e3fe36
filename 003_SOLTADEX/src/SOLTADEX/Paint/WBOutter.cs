using System.Collections.Generic;
using System.Drawing;
using SOLTADEX.Network;
using ESBasic.Helpers;
using SOLTADEX.Network.MetaInfo;
using System.Threading;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Network.Soltadex2p;
using SOLTADEX.Network.AutomaticApi;
using SOLTADEX.Network.Frameworks.CommandHandler;
using SOLTADEX.Communication.DynamicBridge;
using ESBasic.Emit.DynamicBridge;
using SOLTADEX.Passive;
using System.Drawing.Drawing2D;

#if !WindowsCE
using ChannelCore;
using GroupChannels;
using ESBasic.Threading;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo; 
using PaintWorkspace;
#endif



namespace SOLTADEX.Paint
{
    public partial class WBOutter
    {
        /// <summary>
        /// Ping的groupID
        /// </summary>
        private string pingGourpID;

        private WBBroadcastTypes broadcastTypes;

        private ChannelBase outter;

        private ChannelState groupTalkOutter;


        private IEventBridge responseBridge;        
        private IEventBridge outterBridge;    
        
        public int Timeout4LoadContent
        {
            get;
            set;
        }

        private ManualResetEvent contentLoaded = new ManualResetEvent(false);

        private ResponseWorkContract lastResponse;

        internal WBOutter(WBBroadcastTypes types, ChannelBase outter, ChannelState gOutter, string _groupID,
            WorkSpaceDevice workSpaceDevice, PaintBroadcaster handler)
        {
            this.broadcastTypes = types;
            this.outter = outter;
            this.groupTalkOutter = gOutter;

            this.pingGourpID = _groupID;
            this.workSpaceDevice = workSpaceDevice;

            this.responseBridge = WorkSpaceHelper.GetWSResponseBridge(handler);
            this.outterBridge = BridgeFactory.GetOutterBridge(this);
        }

        private void ResultProcess(ResponseWorkContract response)
        {
            if (contentLoaded.WaitOne(Timeout.Infinite, false) && response.attribute == XmlComType.RESPONSE)
            {
                this.lastResponse = response;
            }
            contentLoaded.Reset();
        }
        #region 关键图元内部动作处理
        internal void AddWork(IWork work)
        {
            if (work is Work)
            {
                this.work = (Work)work;
            }
            else
            {
                this.work = new Work(this.workSpaceDevice.CurrentPageIndex, work);
            }
        }

        internal Work GetWork(int pageIndex)
        {
            if (this.work == null)
            {
                return null;
            }

            if (this.workSpaceDevice.CurrentPageIndex == pageIndex)
            {
                return this.work;
            }

            return null;
        }
        #endregion

        #region 发送
        #region 无线分发与发布
        public void OnLaserPointerVisibleChanged(bool visible)
        {
            LaserPointerVisibleBroadcast broadcast = new LaserPointerVisibleBroadcast();
            broadcast.visible = visible;
            this.outter.ProgressBroadcast(broadcast);            
        }
        public void OnLaserPointerPositionChanged(Point pos)
        {
            LaserPointerPosBroadcast broadcast = new LaserPointerPosBroadcast();
            broadcast.pos = pos;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnWorkSpaceScrollPositionChanged(Point pos)
        {
            ScrollPositionBroadcast broadcast = new ScrollPositionBroadcast();
            broadcast.pos = pos;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewChanged(int pageID)
        {
            List<string> viewString = new List<string>();
            foreach (GraphicView graphicView in work.Views4Ordering)
            {
                viewString.Add(graphicView.GetStringInXml());
            }
            ViewChangedBroadcast broadcast = new ViewChangedBroadcast();
            broadcast.pageID = pageID;
            broadcast.views = viewString;
			this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewChangedPassive(int pageID, List<string> views)
        {
            ViewChangedBroadcast broadcast = new ViewChangedBroadcast();
            broadcast.pageID = pageID;
            broadcast.views = views;
            outter.ProgressBroadcast(broadcast);
        }

        public void OnViewRemovedPassive(int pageID, string views)
        {
            ViewRemovedBroadcast broadcast = new ViewRemovedBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = views;
            outter.ProgressBroadcast(broadcast);
        }

        public void OnTagChanged(IWork work, int tagType, string tag, bool sendToNetwork)
        {
            this.work.CurrentTag = tag;
            if (!sendToNetwork)
            {
                return;
            }

            TagChangedBroadcast broadcast = new TagChangedBroadcast();
            broadcast.tag = tag;           
            this.outter.ProgressBroadcast(broadcast);           
        }

        public void OnViewAdded(int pageID, IView view)
        {
			AddViewBroadcast broadcast = new AddViewBroadcast();
            broadcast.pageID = pageID;
            broadcast.xmlData = ((GraphicView)view).GetStringInXml();
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewRemoved(int pageID, string viewID)
        {
            RemoveViewBroadcast broadcast = new RemoveViewBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewsMoved(int pageID, List<string> views, int deltX,int deltY)
        {
            MoveViewBroadcast broadcast = new MoveViewBroadcast();
            broadcast.pageID = pageID;
            broadcast.views = views;
            broadcast.deltX = deltX;
            broadcast.deltY = deltY;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewResized(int pageID, IResizeAction action, Point endPt)
        {
            ResizeViewBroadcast broadcast = new ResizeViewBroadcast();
            broadcast.pageID = pageID;
            broadcast.action = (int)action;
            broadcast.endPt = endPt;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewTopMost(int pageID, string viewID)
        {
            SetTopMostBroadcast broadcast = new SetTopMostBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewBotMost(int pageID, string viewID)
        {
            SetBottomMostBroadcast broadcast = new SetBottomMostBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewTopStep(int pageID, string viewID)
        {
            MoveTopBroadcast broadcast = new MoveTopBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewBotStep(int pageID, string viewID)
        {
            MoveBottomBroadcast broadcast = new MoveBottomBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnViewRotated(int pageID, string viewID, RotateAngle angle)
        {
            RotateBroadcast broadcast = new RotateBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            broadcast.angle = (int)angle;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnPictureViewSetAsBackImage(int pageID, string viewID)
        {
            PictureViewSetAsBackImageBroadcast broadcast = new PictureViewSetAsBackImageBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnLineWidthChanged(int pageID, string viewID, float lineWidth)
        {
            ChangeLineWidthBroadcast broadcast = new ChangeLineWidthBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            broadcast.lineWidth = lineWidth;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnLineDashChanged(int pageID, string viewID, bool isDash)
        {
            ChangeLineDashBroadcast broadcast = new ChangeLineDashBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            broadcast.isDash = isDash;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnLineColorChanged(int pageID, string viewID, Color color)
        {
            ChangeLineColorBroadcast broadcast = new ChangeLineColorBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            broadcast.color = color;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnFilledColorChanged(int pageID, string viewID, Color color)
        {
            ChangeFilledColorBroadcast broadcast = new ChangeFilledColorBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            broadcast.color = color;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnTextFontChanged(int pageID, string viewID, TextFont t2)
        {
            ChangeFontBroadcast broadcast = new ChangeFontBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            broadcast.textFont = t2;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnContentChanged(int pageID, string viewID, string content)
        {
            ChangeContentBroadcast broadcast = new ChangeContentBroadcast();
            broadcast.pageID = pageID;
            broadcast.viewID = viewID;
            broadcast.content = content;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnPageRemoved(int pageIndex, bool toNetwork)
        {
            if (!toNetwork)
            {
                return;
            }
            RemovePageBroadcast broadcast = new RemovePageBroadcast();
            broadcast.pageIndex = pageIndex;
            this.outter.ProgressBroadcast(broadcast); 
        }

        public void OnPageAdded(Page page, bool toNetwork)
        {
            if (!toNetwork)
            {
                return;
            }
            AddPageBroadcast broadcast = new AddPageBroadcast();
            broadcast.xmlData = page.GetStringInXml();
            this.outter.ProgressBroadcast(broadcast);  
        }

        public void OnWorkCleared()
        {
            ClearWorkBroadcast broadcast = new ClearWorkBroadcast();
			this.outter.ProgressBroadcast(broadcast);
        }

        public void OnPageCleared(int pageID)
        {
            ClearPageBroadcast broadcast = new ClearPageBroadcast();
            broadcast.pageID = pageID;
            this.outter.ProgressBroadcast(broadcast);
        }

        public void OnCurrentPageIndexChanged(int index, bool sendToNetwork)
        {
            if (!sendToNetwork)
            {
                return;
            }
            CurrentPageIndexChangedBroadcast broadcast = new CurrentPageIndexChangedBroadcast();
            broadcast.index = index;
            this.outter.ProgressBroadcast(broadcast);
        }
        #endregion
        #endregion


    }

    public class WBBroadcastTypes:BaseInformationTypes
    {
        public WBBroadcastTypes(int _startKey)
        {
	        this.startKey = _startKey;
	        int i = 0;

			this.work_AddView = startKey;

			this.work_RemoveView = startKey += ++i;

			this.work_MoveViews = startKey += ++i;

			this.work_ResizeView = startKey += ++i;

			this.work_TopMost = startKey += ++i;

			this.work_BottomMost = startKey += ++i;

			this.work_TopMove = startKey += ++i;

			this.work_BottomMove = startKey += ++i;

			this.work_ChangeFilledColor = startKey += ++i;

			this.work_ChangeLineWidth = startKey += ++i;

			this.work_ChangeLineDash = startKey += ++i;

			this.work_ChangeLineColor = startKey += ++i;

			this.work_ChangeTextFont = startKey += ++i;

			this.work_ChangeContent = startKey += ++i;

			this.page_RemovePage = startKey += ++i;

			this.page_AddPage = startKey += ++i;

			this.work_ClearWork = startKey += ++i;

			this.page_ClearPage = startKey += ++i;

			this.currentpage_CurrentPageIndexChanged = startKey += ++i;

			this.device_LaserPointerPositionChanged = startKey += ++i;

			this.device_ScrollPositionChanged = startKey += ++i;

			this.work_TagChanged = startKey += ++i;

			this.picture_Rotate = startKey += ++i;

			this.picture_SetAsBackImage = startKey += ++i;
		}

		private int work_AddView;
		private int work_RemoveView;
		private int work_MoveViews;
		private int work_ResizeView;
		private int work_TopMost;
		private int work_BottomMost;
		private int work_TopMove;
		private int work_BottomMove;
		private int work_ChangeFilledColor;
		private int work_ChangeLineWidth;
		private int work_ChangeLineDash;
		private int work_ChangeLineColor;
		private int work_ChangeTextFont;
		private int work_ChangeContent;
		private int page_RemovePage;
		private int page_AddPage;
		private int work_ClearWork;
		private int page_ClearPage;
		private int currentpage_CurrentPageIndexChanged;
		private int device_LaserPointerPositionChanged;
		private int device_ScrollPositionChanged;
		private int work_TagChanged;
		private int picture_Rotate;
		private int picture_SetAsBackImage;

        #region 属性
        public int AddView
        {
            get { return work_AddView; }
            set { work_AddView = value; }
        }
        public int RemoveView
        {
            get {return work_RemoveView;}
            set {work_RemoveView = value;}
        }
        public int MoveViews
        {
            get {return work_MoveViews;}
            set {work_MoveViews = value;}
        }
        public int ResizeView
        {
            get {return work_ResizeView;}
            set {work_ResizeView = value;}
        }
        public int TopMost
        {
            get {return work_TopMost;}
            set {work_TopMost = value;}
        }
        public int BottomMost
        {
            get {return work_BottomMost;}
            set {work_BottomMost = value;}
        }
        public int TopMove
        {
            get {return work_TopMove;}
            set {work_TopMove = value;}
        }
        public int BottomMove
        {
            get {return work_BottomMove;}
            set {work_BottomMove = value;}
        }
        public int ChangeFilledColor
        {
            get {return work_ChangeFilledColor;}
            set {work_ChangeFilledColor = value;}
        }
        public int ChangeLineWidth
        {
            get {return work_ChangeLineWidth;}
            set {work_ChangeLineWidth = value;}
        }
        public int ChangeLineDash
        {
            get {return work_ChangeLineDash;}
            set {work_ChangeLineDash = value;}
        }
        public int ChangeLineColor
        {
            get {return work_ChangeLineColor;}
            set {work_ChangeLineColor = value;}
        }
        public int ChangeTextFont
        {
            get { return work_ChangeTextFont; }
            set { work_ChangeTextFont = value; }
        }
        public int ChangeContent
        {
            get {return work_ChangeContent;}
            set {work_ChangeContent = value;}
        }
        public int RemovePage
        {
            get {return page_RemovePage;}
            set {page_RemovePage = value;}
        }
        public int AddPage
        {
            get {return page_AddPage;}
            set {page_AddPage = value;}
        }
        public int ClearWork
        {
            get {return work_ClearWork;}
            set {work_ClearWork = value;}
        }
        public int ClearPage
        {
            get {return page_ClearPage;}
            set {page_ClearPage = value;}
        }
        public int CurrentPageIndexChanged
        {
            get {return currentpage_CurrentPageIndexChanged;}
            set {currentpage_CurrentPageIndexChanged = value;}
        }
        public int LaserPointerPositionChanged
        {
            get {return device_LaserPointerPositionChanged;}
            set {device_LaserPointerPositionChanged = value;}
        }
        public int ScrollPositionChanged
        {
            get {return device_ScrollPositionChanged;}
            set {device_ScrollPositionChanged = value;}
        }
        public int TagChanged
        {
            get {return work_TagChanged;}
            set {work_TagChanged = value;}
        }
        public int Rotate
        {
            get {return picture_Rotate;}
            set {picture_Rotate = value;}
        }
        public int PictureViewSetAsBackImage
        {
            get {return picture_SetAsBackImage;}
            set {picture_SetAsBackImage = value;}
        }
        #endregion
        
    }
    
    
    

}
