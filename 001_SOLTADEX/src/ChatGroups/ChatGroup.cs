/*
 * Tracks the members of one audio or video chat group as the local user sees them. Remote members
 * live in a table keyed by member ID, each a ChatMember holding its connectors, while the local
 * user is a separate, lazily created unit that never enters that table. AddMember and RemoveMember
 * skip the local user and raise SomeoneJoin or SomeoneExit only when the table actually changes.
 * UpdateMembers reconciles the table against a full member list through those same two methods.
 */
using System;
using System.Collections.Generic;
using ESBasic;
using SOLTADEX.Contracts;
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Passive.MultiChat;

namespace ChatGroups
{
    internal sealed class ChatGroup : IChatGroup
    {
        #region IChatGroup Members

        private string localUserID;
        private string groupID;
        private ChatType chatType;
        private SafeDictionary<string, IChatUnit> chatUnitDic;//here, key is memberID

        public string GroupID
        {
            get { return this.groupID; }
        }

        public ChatType ChatType
        {
            get { return this.chatType; }
        }

        private IChatUnit mySelf;
        public IChatUnit MyChatUnit
        {
            // Created on first access, so DisconnectAll has nothing to disconnect for the local
            // user until this property has been read.
            get { if (this.mySelf == null) { this.mySelf = new ChatMembers.ChatMember(this.localUserID, this.chatType); } return this.mySelf; }
        }


        public List<IChatUnit> GetOtherMembers()
        {
            return this.chatUnitDic.GetAllReadonly();
        }

        public IChatUnit GetMember(string memberID)
        {
            // The local user is resolved through MyChatUnit rather than the table, which never
            // holds it.
            if (memberID == this.localUserID)//I am the member
            {
                return this.MyChatUnit;
            }
            else
            {
                return this.chatUnitDic.Get(memberID);
            }
        }

        /// <summary>
        /// Disconnect all members, including the local one.
        /// </summary>
        public void DisconnectAll()
        {
            // Each entry is cast to ChatMember, relying on the table holding only units built by
            // this class; unlike RemoveMember, members stay in the table and keep Valid true.
            foreach (ChatMembers.ChatMember chatUnit  in this.chatUnitDic.GetAllReadonly())
            {
                chatUnit.DisconnectConnectors();
            }

            if (this.mySelf != null)
            {
                ((ChatMembers.ChatMember)this.mySelf).DisconnectConnectors();
            }
        }

        #region callback

        internal void AddMember(string memberID)
        {
            if (memberID == this.localUserID)
            {
                return;
            }

            // Duplicate joins are ignored so SomeoneJoin fires once per member.
            if (this.chatUnitDic.Contains(memberID))
            {
                return;
            }

            ChatMembers.ChatMember member = new ChatMembers.ChatMember(memberID, this.chatType);
            this.chatUnitDic.Add(memberID, member);
            if (this.SomeoneJoin != null)
            {
                this.SomeoneJoin(member);
            }
        }

        internal void RemoveMember(string memberID)
        {
            if (memberID == this.localUserID)
            {
                return;
            }

            ChatMembers.ChatMember chatUnit = (ChatMembers.ChatMember)this.chatUnitDic.Get(memberID);
            if (chatUnit == null)
            {
                return;
            }

            // Closing before removal marks the member invalid, so code still holding the unit
            // raised by SomeoneJoin can see it is gone.
            chatUnit.Close();
            this.chatUnitDic.Remove(memberID);
            if (this.SomeoneExit != null)
            {
                this.SomeoneExit(memberID);
            }
        }
        #endregion

        public event CbGeneric<IChatUnit> SomeoneJoin;
        public event CbGeneric<string> SomeoneExit;//string is memberID

        #endregion


        #region others

        internal ChatGroup(string localUserID, string groupID, ChatType chatType, List<string> memberIDList)
        {
            this.chatUnitDic = new SafeDictionary<string, IChatUnit>();

            this.localUserID = localUserID;
            this.groupID = groupID;
            this.chatType = chatType;

            // Initial members are added without raising SomeoneJoin, since no handler can be
            // attached before the constructor returns.
            foreach (string memberID in memberIDList)
            {
                if (memberID == this.localUserID)//local user is in the chat group, no need to add localUser here since self is responsible for this 'member'.
                {
                    continue;
                }

                ChatMembers.ChatMember member = new ChatMembers.ChatMember(memberID, this.chatType);
                this.chatUnitDic.Add(memberID, member);
            }
        }


        /// <summary>
        /// Example: table {A, B}, local user L, allMembers [A, C, L]. The first pass adds C and
        /// raises SomeoneJoin, and AddMember skips L. The second pass finds B missing from the list
        /// and removes it, raising SomeoneExit.
        /// </summary>
        public void UpdateMembers(List<string> allMembers)
        {
            foreach (string member in allMembers)
            {
                if (this.chatUnitDic.Contains(member))
                {
                    continue;
                }

                this.AddMember(member);
            }

            foreach (string needRemove in this.chatUnitDic.GetKeyList())
            {
                if (allMembers.Contains(needRemove))
                {
                    continue;
                }

                this.RemoveMember(needRemove);
            }
        }
        #endregion
    }
}
