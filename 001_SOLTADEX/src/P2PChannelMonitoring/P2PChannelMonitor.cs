/*
 * Keeps a cached busy flag for each destination user with an open P2P channel and tags outgoing
 * sends with a BusyAction derived from that flag. Bind must be called first: it stores the
 * channel, manager and statistics, subscribes to the manager's open and close events, and seeds a
 * flag for every channel already open. The flags live in busyStates; the event handlers add or
 * remove entries, and EngineAction recomputes them on each engine cycle when DetectSpanInSecs was
 * positive at Bind time. Each flag comes from comparing the statistics' incoming and outgoing
 * counts for that user.
 */
using ESBasic.Threading.Engines;
using System;
using System.Collections.Generic;

namespace P2PChannelMonitoring
{
    internal class P2PChannelMonitor : ESBasic.Threading.Engines.IEngineActor
    {
        /// <summary>
        /// Maps destination user ID to busy flag; Add is called for keys already present to store a
        /// new value, so it serves as both insert and update.
        /// </summary>
        private ESBasic.ObjectManagement.Managers.ObjectManager<string, bool> busyStates = new ESBasic.ObjectManagement.Managers.ObjectManager<string, bool>();

        private ChannelBase channel;

        private P2PChannelManager channelManager;

        private ChannelStatistics statistics;

        private ESBasic.Threading.Engines.AgileCycleEngine cycleEngine;

        /// <summary>
        /// Read only inside Bind, so it must be set before Bind is called; later changes do not
        /// reach an engine that is already running.
        /// </summary>
        private int detectSpanInSecs;

        public int DetectSpanInSecs
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return detectSpanInSecs;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                detectSpanInSecs = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Bind(ChannelBase channel, P2PChannelManager manager, ChannelStatistics channelStatistics)
        {
            this.channel = channel;
            channelManager = manager;
            statistics = channelStatistics;
            channelManager.P2PChannelOpened += new ESBasic.CbGeneric<ChannelModel.ChannelInfo>(OnP2PChannelOpened);
            channelManager.P2PChannelClosed += new ESBasic.CbGeneric<ChannelModel.ChannelInfo>(OnP2PChannelClosed);
            channelManager.AllP2PChannelClosed += new ESBasic.CbGeneric(OnAllP2PChannelClosed);
            // Seeds flags for channels opened before the event subscriptions, since those never
            // raise P2PChannelOpened for this monitor.
            System.Collections.Generic.Dictionary<string, ChannelModel.ChannelInfo> channels = channelManager.GetP2PChannels();
            foreach (ChannelModel.ChannelInfo info in channels.Values)
            {
                bool busy = CheckBusy(info.DestUserID);
                busyStates.Add(info.DestUserID, busy);
            }

            // With zero or a negative span no engine is created, and flags change only through
            // channel events and ResetBusyState.
            bool detectEnabled = detectSpanInSecs > 0;
            if (!detectEnabled)
            {
                return;
            }

            // Passes this monitor as the actor, which is how EngineAction gets invoked by the
            // engine.
            cycleEngine = new ESBasic.Threading.Engines.AgileCycleEngine(this);
            cycleEngine.DetectSpanInSecs = detectSpanInSecs;
            cycleEngine.Start();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool EngineAction()
        {
            // Only users already tracked are rechecked; new users enter solely through Bind or
            // P2PChannelOpened.
            foreach (string userID in busyStates.GetKeyList())
            {
                bool busy = CheckBusy(userID);
                busyStates.Add(userID, busy);
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAllP2PChannelClosed()
        {
            busyStates.Clear();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnP2PChannelClosed(ChannelModel.ChannelInfo info)
        {
            busyStates.Remove(info.DestUserID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnP2PChannelOpened(ChannelModel.ChannelInfo info)
        {
            bool busy = CheckBusy(info.DestUserID);
            busyStates.Add(info.DestUserID, busy);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckBusy(string userID)
        {
            try
            {
                // For example, outgoing 5 and incoming 3 gives busy, while incoming 6 and outgoing
                // 5 gives idle; equal counts, including 0 and 0, count as busy.
                int outgoing = statistics.GetOutgoingCount(userID);
                int incoming = statistics.GetIncomingCount(userID);
                return incoming <= outgoing;
            }
            catch (System.Exception)
            {
                // Any failure while reading the statistics is treated as not busy.
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ResetBusyState(string userID)
        {
            // Untracked users are ignored, so no entry is created here.
            bool tracked = busyStates.Contains(userID);
            if (!tracked)
            {
                return;
            }

            // Inverts the stored flag rather than recomputing it; the next engine cycle or channel
            // reopen replaces it with a fresh CheckBusy result.
            bool busy = busyStates.Get(userID);
            busyStates.Add(userID, !busy);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsBusy(string userID)
        {
            return busyStates.Get(userID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsTracked(string userID)
        {
            return busyStates.Contains(userID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendWhenIdle(string userID, int informationType, byte[] data, bool post, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy action)
        {
            // Uses the cached flag, not a fresh CheckBusy call, so the state sent can lag by up to
            // one detection span.
            bool busy = busyStates.Get(userID);
            BusyAction state = busy ? BusyAction.Busy : BusyAction.Idle;
            channel.Send(userID, informationType, data, post, action, state);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendSegmentWhenIdle(string userID, int informationType, byte[] data, int segment)
        {
            bool busy = busyStates.Get(userID);
            BusyAction state = busy ? BusyAction.Busy : BusyAction.Idle;
            channel.SendSegment(userID, informationType, data, segment, state);
        }
    }
}
