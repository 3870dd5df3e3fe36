/*
 * Keeps an online flag for each peer that has an open P2P channel and uses it to choose send
 * priority. Initialize hooks the channel manager's open, close and close-all events, then seeds a
 * flag for every channel already listed. Opening a channel adds an entry, closing one removes it,
 * and closing all clears the map. If DetectSpanInSecs is positive when Initialize runs, a cycle
 * engine periodically re-tests every tracked peer through EngineAction. SendMessage and SendData
 * send to flagged peers at High priority and to the rest at Normal.
 */
using System;
using System.Collections.Generic;
using ESBasic.Threading.Engines;
using ESBasic.ObjectManagement.Managers;

namespace P2PMessaging
{
    /// <summary>
    /// 自动侦测在线的实现。
    /// </summary>
    class PeerReachabilityMonitor : IEngineActor
    {
        //值：是否在线
        private ObjectManager<string, bool> omUserOnline = new ObjectManager<string, bool>();
        private P2PMessageSender p2pMessageModule;
        private P2PChannelManager channelManagerModule;
        private ChannelSpeedMonitor channelSpeedMonitor;
        private AgileCycleEngine cycleEngine;
        private int detectSpanInSecs=0;

        #region 配置属性实现

        /// <summary>
        /// Read only inside Initialize, so it must be set before that call; zero or a negative
        /// value means no cycle engine is created and flags change only on channel events or
        /// FlipPeerState.
        /// </summary>
        public int DetectSpanInSecs
        {
            get { return this.detectSpanInSecs; }
            set { this.detectSpanInSecs = value; }
        }

        #endregion


        public void Initialize(P2PMessageSender p2pMessageModule, P2PChannelManager channelManagerModule, ChannelSpeedMonitor channelSpeedMonitor)
        {
            this.p2pMessageModule = p2pMessageModule;
            this.channelManagerModule = channelManagerModule;
            this.channelSpeedMonitor = channelSpeedMonitor;
            this.channelManagerModule.P2PChannelOpened += new ESBasic.CbGeneric<P2PChannelInfo>(OnP2PChannelOpened);
            this.channelManagerModule.P2PChannelClosed += new ESBasic.CbGeneric<P2PChannelInfo>(OnP2PChannelClosed);
            this.channelManagerModule.AllP2PChannelClosed += new ESBasic.CbGeneric(OnAllP2PChannelsClosed);

            Dictionary<string, P2PChannelInfo> channelList = this.channelManagerModule.GetP2PChannelList();
            foreach(P2PChannelInfo channel in channelList.Values)
            {
                bool online = TestIsOnline(channel.DestUserID);
                this.omUserOnline.Add(channel.DestUserID, online);
            }

            //【1】定时检测配置
            if (this.detectSpanInSecs > 0)
            {
                #region 定时侦测

                cycleEngine = new AgileCycleEngine(this);
                cycleEngine.DetectSpanInSecs = this.detectSpanInSecs;
                cycleEngine.Start();                

                #endregion
            }
        }

        /// <summary>
        /// Run by the cycle engine each period. It iterates a copied key list, re-tests each peer
        /// and writes the result back, so only peers already tracked are refreshed.
        /// </summary>
        public bool EngineAction()
        {
            List<string> userIDList = this.omUserOnline.GetKeyList();
            foreach (String id in userIDList)
            {
                bool isOnline = this.TestIsOnline(id);
                this.omUserOnline.Add(id, isOnline);
            }

            return true;
        }

        void OnAllP2PChannelsClosed()
        {
            this.omUserOnline.Clear();
        }

        void OnP2PChannelClosed(P2PChannelInfo channel)
        {
            this.omUserOnline.Remove(channel.DestUserID);
        }

        void OnP2PChannelOpened(P2PChannelInfo channel)
        {
            bool online = TestIsOnline(channel.DestUserID);
            this.omUserOnline.Add(channel.DestUserID, online);
        }

        /// <summary>
        /// A peer counts as online while its current continuous-receiving detect count is no
        /// greater than the longest recorded one. For example, longest 5 and current 3 gives true,
        /// but current 6 gives false. Any exception from the speed monitor is treated as offline.
        /// </summary>
        private bool TestIsOnline(String destID)
        {
            try
            {
                int oldVal = this.channelSpeedMonitor.GetLongestContinuousRecvingDetectTimes(destID);
                int newVal = this.channelSpeedMonitor.GetContinuousRecvingDetectTimes(destID);

                return newVal <= oldVal;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Inverts the stored flag only for peers already tracked; unknown IDs are ignored. The
        /// next periodic test or channel-open event overwrites the inverted value.
        /// </summary>
        public void FlipPeerState(string destID)
        {
            if (this.omUserOnline.Contains(destID))
            {
                bool isOnlineKeeping=this.omUserOnline.Get(destID);//原来的值
                this.omUserOnline.Add(destID, !isOnlineKeeping);
            }
        }

        /// <summary>
        /// 返回是否在线。
        /// </summary>
        /// <param name="destID"></param>
        /// <returns></returns>
        public bool GetPeerState(string destID)
        {
            return this.omUserOnline.Get(destID);
        }

        /// <summary>
        /// Lets callers check that a peer is tracked before calling GetPeerState.
        /// </summary>
        public bool HasPeerState(string destID)
        {
            return this.omUserOnline.Contains(destID);
        }
        
        public void SendMessage(string destID, int type, byte[] data, bool needRecipientAck, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
        {
            // Tracked-online peers get High priority, and all other peers get Normal.
            SendPriority priority = this.omUserOnline.Get(destID) ? SendPriority.High : SendPriority.Normal;
            this.p2pMessageModule.Send(destID, type, data, needRecipientAck, actionTypeOnChannelIsBusy, priority);
        }

        public void SendData(string destID, int type, byte[] data, int uniqueContent)
        {
            SendPriority priority = this.omUserOnline.Get(destID) ? SendPriority.High : SendPriority.Normal;
            this.p2pMessageModule.Send(destID, type, data, uniqueContent, priority);
        }
    }
}
