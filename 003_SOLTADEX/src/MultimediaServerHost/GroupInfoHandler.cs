using System;
using System.Collections.Generic;
using ESBasic;
using ESBasic.Collections;
using ESBasic.ObjectManagement.Managers;
using Infrastructure;
using PrefixHelpers;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Raid.DynamicGroup;
using SOLTADEX.Packets.Sudp.Enterprise;

namespace MultimediaServerHost
{
    /// <summary>
    /// The server's side of the group chat clients: the members of each group (join, quit,
    /// recruit, fire, destroy, get members), and the broadcasts relayed to a group's other
    /// members, sent as information from the group's prefixed name.
    /// </summary>
    internal class GroupInfoHandler : Handling.ClientBase, Indexing.CoursewareIndex, Broadcasting2.Channel
    {
        private GroupInfoTypes groupInfoTypes;
        private IMessageSender sender;
        private SafeDictionary<string, SortedArray<string>> groups = new SafeDictionary<string, SortedArray<string>>();

        public GroupInfoHandler(GroupInfoTypes groupInfoTypes, IMessageSender sender)
        {
            this.groupInfoTypes = groupInfoTypes;
            this.sender = sender;
        }

        public event CbGeneric<string, string, int, byte[]> BroadcastReceived;

        public bool GroupNotifyEnabled { get; set; }

        public bool UseGroupNotifyThread { get; set; }

        public bool CanHandle(int informationType)
        {
            return this.groupInfoTypes.Contains(informationType);
        }

        public List<string> GetMembersInChatGroup(string groupID)
        {
            SortedArray<string> members = this.groups.Get(groupID);
            return members == null ? new List<string>() : members.GetAll();
        }

        public void HandleInformation(string sourceUserID, int informationType, byte[] info)
        {
            if (informationType == this.groupInfoTypes.Join)
            {
                this.AddMember(ObjectSerializer.DefaultSerializer().Deserialize<GroupContract>(info, 0).GroupID, sourceUserID);
            }
            else if (informationType == this.groupInfoTypes.QuitGroup)
            {
                this.RemoveMember(ObjectSerializer.DefaultSerializer().Deserialize<GroupContract>(info, 0).GroupID, sourceUserID);
            }
            else if (informationType == this.groupInfoTypes.Fire)
            {
                RecruitOrFireContract contract = ObjectSerializer.DefaultSerializer().Deserialize<RecruitOrFireContract>(info, 0);
                this.RemoveMember(contract.GroupID, contract.MemberID);
            }
            else if (informationType == this.groupInfoTypes.DestroyGroup)
            {
                this.groups.Remove(ObjectSerializer.DefaultSerializer().Deserialize<GroupContract>(info, 0).GroupID);
            }
            else if (informationType == this.groupInfoTypes.BroadcastByServer)
            {
                BroadcastContract contract = ObjectSerializer.DefaultSerializer().Deserialize<BroadcastContract>(info, 0);
                if (this.BroadcastReceived != null)
                {
                    this.BroadcastReceived(sourceUserID, contract.GroupID, contract.InformationType, contract.Content);
                }
                this.Relay(contract.GroupID, sourceUserID, informationType, info);
            }
            else if (informationType == this.groupInfoTypes.BroadcastAudioByServer)
            {
                this.Relay(ObjectSerializer.DefaultSerializer().Deserialize<BroadcastAudioContract>(info, 0).GroupID, sourceUserID, informationType, info);
            }
        }

        public byte[] HandleQuery(string sourceUserID, int informationType, byte[] info)
        {
            if (informationType == this.groupInfoTypes.GetGroupMembers)
            {
                return ObjectSerializer.DefaultSerializer().Serialize<List<string>>(this.GetMembersInChatGroup(ObjectSerializer.DefaultSerializer().Deserialize<GroupContract>(info, 0).GroupID));
            }
            if (informationType == this.groupInfoTypes.Recruit)
            {
                RecruitOrFireContract contract = ObjectSerializer.DefaultSerializer().Deserialize<RecruitOrFireContract>(info, 0);
                this.AddMember(contract.GroupID, contract.MemberID);
                return BitConverter.GetBytes(true);
            }
            return null;
        }

        /// <summary>
        /// A broadcast from the server itself goes to every member of the group.
        /// </summary>
        public void Broadcast(string groupID, int informationType, byte[] data, ActionTypeOnChannelIsBusy action)
        {
            BroadcastContract contract = new BroadcastContract("", groupID, informationType, data, action, false);
            this.Relay(groupID, null, this.groupInfoTypes.BroadcastByServer, ObjectSerializer.DefaultSerializer().Serialize<BroadcastContract>(contract));
        }

        private void Relay(string groupID, string sourceUserID, int informationType, byte[] info)
        {
            foreach (string member in this.GetMembersInChatGroup(groupID))
            {
                if (member != sourceUserID)
                {
                    this.sender.SendInformation(member, informationType, info, null, PrefixHelper.AddPrefix(groupID), 0, false);
                }
            }
        }

        private void AddMember(string groupID, string userID)
        {
            lock (this.groups)
            {
                SortedArray<string> members = this.groups.Get(groupID);
                if (members == null)
                {
                    members = new SortedArray<string>();
                    this.groups.Add(groupID, members);
                }
                if (!members.Contains(userID))
                {
                    members.Add(userID);
                }
            }
        }

        private void RemoveMember(string groupID, string userID)
        {
            lock (this.groups)
            {
                SortedArray<string> members = this.groups.Get(groupID);
                if (members == null)
                {
                    return;
                }
                members.Remove(userID);
                if (members.Count == 0)
                {
                    this.groups.Remove(groupID);
                }
            }
        }
    }
}
