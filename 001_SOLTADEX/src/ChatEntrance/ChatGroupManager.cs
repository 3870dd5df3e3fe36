/*
 * Keeps the local user's chat groups in two tables keyed by group ID, one for audio and one for
 * video, picking the table by ChatType in every method (any non-Audio type uses the video table).
 * Join asks the signaling client to join and builds a ChatGroup from the member list it returns.
 * Exit disconnects and drops the group before telling the server. The two Notify methods pass
 * server membership events to the matching group. When RecheckMembersOfChatGroup is on, each new
 * join also runs ConnectGroup on a background task, which reconciles members with the server a
 * second later.
 */
using System;
using SOLTADEX.Passive;
using SOLTADEX.Passive.MultiChat;
using System.Collections.Generic;
using SOLTADEX.Contracts;
using System.Threading;
using System.Threading.Tasks;
using ESBasic.ObjectManagement.Managers;

namespace ChatEntrance
{
    internal sealed class ChatGroupManager: IChatGroupEntrance
    {
        /// <summary>
        /// Runs on the task started by Join: after a one-second wait it fetches the server's
        /// current member list and lets UpdateMembers add or remove members, so changes missed
        /// around the join are caught up.
        /// </summary>
        public void ConnectGroup(ChatType chatType, string groupID)
        {
            Thread.Sleep(1000);

            SafeDictionary<string, ChatGroups.ChatGroup> dic;
            if (chatType == ChatType.Audio)
            {

                dic = this.audioChatGroupDic;
            }
            else
            {
                dic = this.videoChatGroupDic;
            }

            var chatGroup = dic.Get(groupID);

            // The group may have been exited during the wait; then this returns without calling
            // the server.
            if (chatGroup == null)
            {
                return;
            }

            var memberList = this.multimediaClient.GetChatGroupMembers(groupID, chatType);
            chatGroup.UpdateMembers(memberList);
        }

        /// <summary>
        /// Groups the local user has joined, keyed by group ID; an audio and a video group may
        /// share an ID because they live in separate tables.
        /// </summary>
        private SafeDictionary<string, ChatGroups.ChatGroup> audioChatGroupDic;
        private SafeDictionary<string, ChatGroups.ChatGroup> videoChatGroupDic;
        private Signaling.MultimediaClient multimediaClient;

        public ChatGroupManager(Signaling.MultimediaClient multimediaClient)
        {
            this.multimediaClient = multimediaClient;
            this.audioChatGroupDic = new SafeDictionary<string, ChatGroups.ChatGroup>();
            this.videoChatGroupDic = new SafeDictionary<string, ChatGroups.ChatGroup>();
        }

        /// <summary>
        /// Clear
        /// </summary>
        private void Clear()
        {
            this.audioChatGroupDic.Clear();
            this.videoChatGroupDic.Clear();
        }


        #region IChatGroupMan Members

        /// <summary>
        /// Join a chat group. If no chat group, create a new one.
        /// </summary>
        /// <returns></returns>
        public IChatGroup Join(ChatType chatType, string groupID)
        {
            SafeDictionary<string, ChatGroups.ChatGroup> chatGroupDic;
            if (chatType == ChatType.Audio)
            {
                chatGroupDic = this.audioChatGroupDic;
            }
            else
            {
                chatGroupDic = this.videoChatGroupDic;
            }

            IChatGroup chatGroup;
            // A repeat join returns the existing instance without contacting the server.
            if (chatGroupDic.Contains(groupID))//local user already in the ChatGroup.
            {
                chatGroup = chatGroupDic.Get(groupID);
            }
            else//create chatgroup and local user joins
            {
                List<string> personList = this.multimediaClient.JoinChatGroup(groupID, chatType); //get all the group members from the server

                // The local user ID is passed so the group leaves the local user out of its
                // other-members table.
                chatGroup = new ChatGroups.ChatGroup(this.multimediaClient.GetCurrentUserID(), groupID, chatType, personList);
                chatGroupDic.Add(groupID, (ChatGroups.ChatGroup)chatGroup);
                // The recheck starts only after the group is in the table, since ConnectGroup
                // looks it up there.
                if (AdvancedOptions.GetInstance().RecheckMembersOfChatGroup)
                {
                    Task.Run(()=>{this.ConnectGroup(chatType, groupID);});
                }
            }

            return chatGroup;
        }

        /// <summary>
        /// Exit the ChatGroup
        /// </summary>
        public void Exit(ChatType chatType, string groupID)
        {
            SafeDictionary<string, ChatGroups.ChatGroup> chatGroupDic;
            if (chatType == ChatType.Audio)
            {
                chatGroupDic = this.audioChatGroupDic;
            }
            else
            {
                chatGroupDic = this.videoChatGroupDic;
            }

            var chatGroup = chatGroupDic.Get(groupID);
            // An unknown group ID returns without calling ExitChatGroup on the server.
            if (chatGroup == null)
            {
                return;
            }

            // Disconnects every member's connectors first, then forgets the group locally, and
            // only then notifies the server.
            chatGroup.DisconnectAll();
            chatGroupDic.Remove(groupID); 
            this.multimediaClient.ExitChatGroup(groupID, chatType);
        }


        public void NotifyMemberJoined(string memberID, string groupID, ChatType chatType)
        {
            SafeDictionary<string, ChatGroups.ChatGroup> chatGroupDic;
            if (chatType == ChatType.Audio)
            {
                chatGroupDic = this.audioChatGroupDic;
            }
            else
            {
                chatGroupDic = this.videoChatGroupDic;
            }

            // Notifications for groups not joined locally are dropped; AddMember itself ignores
            // the local user and members already present.
            var chatGroup = chatGroupDic.Get(groupID);
            if (chatGroup == null)
            {
                return;
            }

            chatGroup.AddMember(memberID);  
        }


        public void NotifyMemberExited(string memberID, string groupID, ChatType chatType)
        {
            SafeDictionary<string, ChatGroups.ChatGroup> chatGroupDic;
            if (chatType == ChatType.Audio)
            {
                chatGroupDic = this.audioChatGroupDic;
            }
            else
            {
                chatGroupDic = this.videoChatGroupDic;
            }

            // As with joins, unknown groups are ignored; RemoveMember closes the member's
            // connectors before dropping it.
            var chatGroup = chatGroupDic.Get(groupID);
            if (chatGroup == null)
            {
                return;
            }

            chatGroup.RemoveMember(memberID);
        }


        #endregion
    }
}
