/*
 * Carries one group's requests and broadcasts over a request service and a response processor, and
 * re-raises group notifications to subscribers. Initialize binds the channel to a group ID and
 * marks it ready. SetGroupRoom, SetRequestService and SetResponseProcessor must be called before
 * GetGroupmates or Broadcast, because both build messages through the request service using
 * message type codes from the group room. Notifications reach subscribers through the internal
 * Raise methods, each of which does nothing when no handler is attached.
 */
namespace GroupChannels
{
    using Requests;
    using bh;
    using ESBasic;
    using ESBasic.Loggers;
    using DefaultSerialization;
    using Channels;
    using SOLTADEX.Communication.Basic;
    using SOLTADEX.Communication.Plus.Application.Group;
    using System;
    using ContractSerialization;
    using Responses;
    using Transports;

    internal class GroupChannel : IGroupChannel
    {
        /// <summary>
        /// Supplies the message type codes for group-member queries and server-side broadcasts.
        /// </summary>
        private GroupMessageTypeRoom groupRoom;
        private RequestService requestService = null;
        private ResponseProcessor responseProcessor = null;
        private IContractSerializer serializer = new DefaultContractSerializer();
        private bool ready = false;
        /// <summary>
        /// Group ID stamped on every outgoing message; empty until Initialize sets it.
        /// </summary>
        private string channelGroupID = "";
        private IGroupTransport transport;
        private CbGeneric<string, string, int, byte[]> broadcastReceived;
        private CbGeneric<string> groupmateConnected;
        private CbGeneric<string> groupmateOffline;

        /// <summary>
        /// Explicit add/remove accessors keep handlers in a private delegate field so the Raise
        /// methods can invoke it directly.
        /// </summary>
        public event CbGeneric<string> GroupmateConnected
        {
            add
            {
                this.groupmateConnected = (CbGeneric<string>) Delegate.Combine(this.groupmateConnected, value);
            }
            remove
            {
                this.groupmateConnected = (CbGeneric<string>) Delegate.Remove(this.groupmateConnected, value);
            }
        }

        public event CbGeneric<string> GroupmateOffline
        {
            add
            {
                this.groupmateOffline = (CbGeneric<string>) Delegate.Combine(this.groupmateOffline, value);
            }
            remove
            {
                this.groupmateOffline = (CbGeneric<string>) Delegate.Remove(this.groupmateOffline, value);
            }
        }

        public event CbGeneric<string, string, int, byte[]> BroadcastReceived
        {
            add
            {
                this.broadcastReceived = (CbGeneric<string, string, int, byte[]>) Delegate.Combine(this.broadcastReceived, value);
            }
            remove
            {
                this.broadcastReceived = (CbGeneric<string, string, int, byte[]>) Delegate.Remove(this.broadcastReceived, value);
            }
        }

        /// <summary>
        /// Builds a GetGroupMembers request carrying the queried group ID, addressed from this
        /// channel's group. It sends the request through Query and parses the reply message into a
        /// groupmates contract.
        /// </summary>
        public Groupmates GetGroupmates(string groupID)
        {
            Message h = this.requestService.CreateMessage<GroupContract>(this.channelGroupID, this.groupRoom.GetGroupMembers, new GroupContract(groupID));
            // The expected response type passed to Query is the same GetGroupMembers code used for
            // the request.
            Message resp = this.responseProcessor.Query(h, new int?(this.groupRoom.GetGroupMembers));
            return this.requestService.ParseContract<GroupmatesContract>(resp);
        }

        public void Initialize(string groupID)
        {
            this.channelGroupID = groupID;
            this.ready = true;
        }

        public void SetGroupRoom(GroupMessageTypeRoom val)
        {
            this.groupRoom = val;
        }

        /// <summary>
        /// Wraps the payload with its action name, broadcast type and busy policy, then addresses
        /// it to this channel's group with the BroadcastByServer type. The busy policy travels both
        /// inside the contract and as an argument to Send.
        /// </summary>
        public void Broadcast(string actionName, int broadcastType, byte[] content, ActionTypeOnChannelIsBusy busyAction)
        {
            BroadcastContract content2 = new BroadcastContract(actionName, broadcastType, content, busyAction);
            Message h = this.requestService.CreateMessage<BroadcastContract>(this.channelGroupID, this.groupRoom.BroadcastByServer, content2, actionName);
            this.responseProcessor.Send(h, true, busyAction);
        }

        public bool IsReady()
        {
            return this.ready;
        }

        internal void RaiseGroupmateConnected(string s)
        {
            if (this.groupmateConnected != null)
            {
                this.groupmateConnected(s);
            }
        }

        /// <summary>
        /// Arguments are passed on in the order received, with the group key first.
        /// </summary>
        internal void RaiseBroadcastReceived(string groupKey, string sender, int signalType, byte[] data)
        {
            if (this.broadcastReceived != null)
            {
                this.broadcastReceived(groupKey, sender, signalType, data);
            }
        }

        internal void RaiseGroupmateOffline(string ss)
        {
            if (this.groupmateOffline != null)
            {
                this.groupmateOffline(ss);
            }
        }

        public void SetRequestService(RequestService value)
        {
            this.requestService = value;
        }

        public void SetResponseProcessor(ResponseProcessor value)
        {
            this.responseProcessor = value;
        }

        /// <summary>
        /// Null falls back to a new default serializer, so the field is never left null.
        /// </summary>
        public void SetSerializer(IContractSerializer value)
        {
            this.serializer = value ?? new DefaultContractSerializer();
        }

        public void SetTransport(IGroupTransport value)
        {
            this.transport = value;
        }
    }
}
