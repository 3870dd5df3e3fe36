/*
 * Routes incoming work broadcasts to per-group WorkManager instances keyed by group ID. Group
 * broadcasts arrive through the event hooked in SubscribeTo and go straight to the manager
 * registered for the event's group. Customize-handling information is acted on only for the
 * GetWork type, whose payload is deserialized just to read its group ID before the raw bytes are
 * forwarded. AddHandler and RemoveHandler maintain the registry that both paths read.
 */
namespace BroadcastHandlers
{
    using WorkBroadcasting;
    using ESBasic;
    using ESBasic.ObjectManagement.Managers;
    using SOLTADEX.Paint.Messages;
    using Broadcasting;
    using CustomizeHandling;
    using System;
    using System.Collections.Generic;
    using WorkManagement;
    using Serialization;

    internal class WorkBroadcastHandler : IWorkBroadcastHandler, ICustomizeHandler
    {
        private WBBroadcastTypes broadcastTypes;
        private ObjectManager<string, WorkManager> managers = new ObjectManager<string, WorkManager>();

        public WorkBroadcastHandler(WBBroadcastTypes infoTypes)
        {
            this.broadcastTypes = infoTypes;
        }

        /// <summary>
        /// True only when the signal type is one of the configured broadcast types; this is how the
        /// handler claims a signal.
        /// </summary>
        public bool CanHandle(int sigalType)
        {
            return this.broadcastTypes.Contains(sigalType);
        }

        public void AddHandler(string groupID, WorkManager manager)
        {
            this.managers.Add(groupID, manager);
        }

        public void HandleInformation(string sender, int singalType, byte[] infoBytes)
        {
            if (singalType == this.broadcastTypes.GetWork)
            {
                ResponseWorkContract contract = ContractSerializer.Deserialize<ResponseWorkContract>(infoBytes, 0);
                // A contract without a group ID goes to the single registered manager; with zero
                // or several managers it is dropped, since no target can be chosen.
                if (contract.GroupID == null)
                {
                    if (this.managers.Count == 1)
                    {
                        this.managers.GetAll()[0].ReceiveWork(sender, singalType, infoBytes);
                    }
                }
                else
                {
                    // Unknown group IDs are ignored, and the manager receives the original bytes
                    // rather than the deserialized contract.
                    WorkManager manager = this.managers.Get(contract.GroupID);
                    if (manager != null)
                    {
                        manager.ReceiveWork(sender, singalType, infoBytes);
                    }
                }
            }
        }

        public byte[] HandleQuery(string sender, int singalType, byte[] queryBytes)
        {
            return null;
        }

        public void SubscribeTo(IGroupBroadcaster broadcaster)
        {
            broadcaster.BroadcastReceived += new CbGeneric<string, string, int, byte[]>(this.OnBroadcastReceived);
        }

        public void RemoveHandler(string groupID)
        {
            this.managers.Remove(groupID);
        }

        /// <summary>
        /// Routes by the groupID argument of the broadcast event without deserializing the payload,
        /// so any signal type reaches the manager.
        /// </summary>
        private void OnBroadcastReceived(string sender, string groupID, int singalType, byte[] bs)
        {
            WorkManager manager = this.managers.Get(groupID);
            if (manager != null)
            {
                manager.ReceiveWork(sender, singalType, bs);
            }
        }
    }
}
