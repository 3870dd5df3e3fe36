/*
 * Keeps a per-user flag saying whether the peer-to-peer channel to that user can transmit right
 * now, and uses it to mark each outgoing message or datagram as Free or Congested before passing
 * it to the message sender. Initialize stores the collaborators, subscribes to channel open and
 * close events from the endpoint resolver, and seeds a flag for each channel already open. If a
 * positive detect span was set beforehand, it also starts a cycle engine that recomputes every
 * flag through EngineAction. Open events add users, close events remove them, and ToggleUserState
 * flips a stored flag by hand.
 */
using ESBasic.Loggers;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Threading.Engines;
using SOLTADEX.Communication.Basic;
using System;
using System.Collections.Generic;
using X9dg6SfNPB3TcaCIaUV;
using Vd0achhGpbd1nnL0Lve;
using T6E9cxh1OC9kyiukAZa;
using cvScykfpSagOKlTFZfN;
using sNJBEb95vkl0IpSPqhB;
using ESBasic;

namespace App.Messaging
{
    internal class ChannelStateActor : IEngineActor
    {
        /// <summary>
        /// Maps each destination user ID to its last computed transmit flag; a user is present only
        /// while its channel is being tracked.
        /// </summary>
        ObjectManager<string, bool> userStateManager = new ObjectManager<string, bool>();

        /// <summary>
        /// Must be set before Initialize: with zero or a negative value no cycle engine is created,
        /// so flags change only on channel-open events or toggles.
        /// </summary>
        private int detectSpanInSecs;
        public int DetectSpanInSecs
        {
            get { return detectSpanInSecs; }
            set { detectSpanInSecs = value; }
        }



        P2PMessageSender messageSender;
        EndpointResolver endpointResolver;
        ChannelTrafficMonitor trafficMonitor;
        AgileCycleEngine cycleEngine;

        public void Initialize(P2PMessageSender udpClient, EndpointResolver agent, ChannelTrafficMonitor sdpClient)
        {
            messageSender = udpClient;
            endpointResolver = agent;
            trafficMonitor = sdpClient;
            endpointResolver.P2PChannelOpened += new CbGeneric<ChannelEventArgs>(this.OnP2PChannelOpened);
            endpointResolver.P2PChannelClosed += new CbGeneric<ChannelEventArgs>(this.OnP2PChannelClosed);
            endpointResolver.AllP2PChannelClosed += new CbGeneric(this.OnAllP2PChannelClosed);

            //Initialize Dic
            Dictionary<string, ChannelEventArgs> pChannelList = endpointResolver.GetP2PChannelList();
            // Seeds a flag for each channel that was already open before the event handlers were
            // attached.
            foreach (ChannelEventArgs pChannel in pChannelList.Values)
            {
                string userID = pChannel.DestUserID;
                bool willCouldTransmission = false;
                do
                {
                    willCouldTransmission = this.CouldTransmit(userID);
                } while (false);
                userStateManager.Add(pChannel.DestUserID, willCouldTransmission);
            }

            // The cycle engine calls EngineAction back at the configured span to refresh all
            // flags.
            if (detectSpanInSecs > 0)
            {
                cycleEngine = new AgileCycleEngine(this);
                cycleEngine.DetectSpanInSecs = this.detectSpanInSecs;
                cycleEngine.Start();
            }
        }

        /// <summary>
        /// Recomputes the flag for each user currently in the key list, writes it back through Add,
        /// and reports true to the cycle engine.
        /// </summary>
        public bool EngineAction()
        {
            List<string> userIDList;
            do
            {
                userIDList = userStateManager.GetKeyList();
            } while (false);
            foreach (string userID in userIDList)
            {
                bool newState;
                do
                {
                    newState = CouldTransmit(userID);
                } while (false);
                userStateManager.Add(userID, newState);
            }
            return true;
        }

        //when all p2p channel connections were closed, clear the query list.
        void OnAllP2PChannelClosed()
        {
            userStateManager.Clear();
        }

        //p2p channel connection was closed, remove it from the query list.
        void OnP2PChannelClosed(ChannelEventArgs pChannel)
        {
            userStateManager.Remove(pChannel.DestUserID);
        }

        //When p2p channels are created, add it to the query list.
        void OnP2PChannelOpened(ChannelEventArgs pChannel)
        {
            // A newly opened channel gets its flag computed at once, so sends to it do not have to
            // wait for the next periodic refresh.
            bool willCouldTransmission = this.CouldTransmit(pChannel.DestUserID);
            userStateManager.Add(pChannel.DestUserID, willCouldTransmission);
        }

        /// <summary>
        /// Compares two per-user values from the traffic monitor and allows transmission when the
        /// second is not greater than the first. For example, 40 and 40 gives true, and 40 then 41
        /// gives false. Any exception yields false, so the channel is treated as congested.
        /// </summary>
        private bool CouldTransmit(string userID)
        {
            try
            {
                int dif1 = trafficMonitor.m7605nXiul3(userID);
                int dif2;
                do
                {
                    dif2 = trafficMonitor.aNj052OR3sy(userID);
                } while (false);
                return dif2 <= dif1;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Flips the stored flag only for users that are already tracked and ignores unknown IDs.
        /// The next periodic refresh overwrites the manual value.
        /// </summary>
        public void ToggleUserState(string userID)
        {
            bool contains = userStateManager.Contains(userID);
            if (contains)
            {
                bool oldValue = userStateManager.Get(userID);
                userStateManager.Add(userID, (!oldValue));
            }
        }

        public bool GetUserState(string userID)
        {
            return userStateManager.Get(userID);
        }

        public bool ContainsUser(string userID)
        {
            return userStateManager.Contains(userID);
        }

        /// <summary>
        /// The receiver's stored flag chooses the control type: true sends as Free and false as
        /// Congested. The other arguments pass through unchanged.
        /// </summary>
        public void SendMessage(string receiverUserID, int netType, byte[] msg, bool needReceipt, ActionTypeOnChannelIsBusy enumAction)
        {
            do
            {
                bool couldTransmit = userStateManager.Get(receiverUserID);
                if (couldTransmit)
                {
                    ChannelBusyAction ctrlType = ChannelBusyAction.Free;
                    messageSender.Send(receiverUserID, netType, msg, needReceipt, enumAction, ctrlType);
                    break;
                }
                else
                {
                    ChannelBusyAction ctrlType = ChannelBusyAction.Congested;
                    messageSender.Send(receiverUserID, netType, msg, needReceipt, enumAction, ctrlType);
                    break;
                }
            } while (false);
        }

        /// <summary>
        /// Makes the same flag-to-control-type choice as SendMessage, for the sender overload that
        /// takes a start index.
        /// </summary>
        public void SendDatagram(string receiverUserID, int netType, byte[] msg, int startIndex)
        {
            do
            {
                bool couldTransmit = userStateManager.Get(receiverUserID);
                if (couldTransmit)
                {
                    ChannelBusyAction ctrlType = ChannelBusyAction.Free;
                    messageSender.Send(receiverUserID, netType, msg, startIndex, ctrlType);
                    break;
                }
                else
                {
                    ChannelBusyAction ctrlType = ChannelBusyAction.Congested;
                    messageSender.Send(receiverUserID, netType, msg, startIndex, ctrlType);
                    break;
                }
            } while (false);
        }
    }
}
