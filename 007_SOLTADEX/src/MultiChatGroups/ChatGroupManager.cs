using System.Collections.Generic;
using System.Net;
using ESBasic;
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using SOLTADEX.Passive.MultiChat;
using SOLTADEX.Service4Web;
using Messaging;
using ChatGroupContract = SOLTADEX.Service4Web.ChatGroupContract;

namespace MultiChatGroups
{
    /// <summary>
    /// Relays chat group membership to one connected client endpoint; Initialize must run before
    /// any join so the sender and endpoint are set.
    /// </summary>
    internal class ChatGroupManager
    {
        private IPEndPoint clientEndPoint;
        private MessageSender messageSender;
        private ObjectManager<string, IChatGroup> groupManager = new ObjectManager<string, IChatGroup>();

        private static ChatGroupManager singleton;
        /// <summary>
        /// Lazily created and not locked, so concurrent first calls could each construct an
        /// instance.
        /// </summary>
        public static ChatGroupManager GetInstance()
        {
            if (singleton == null)
            {
                singleton = new ChatGroupManager();
            }

            return singleton;
        }

        public void Initialize(MessageSender sender, IPEndPoint endPoint)
        {
            messageSender = sender;
            clientEndPoint = endPoint;
        }

        public void ClearGroups()
        {
            groupManager.Clear();
        }

        public void JoinGroup(string groupID, ChatType chatType)
        {
            IChatGroup group = MultimediaManagerFactory.GetSingleton().ChatGroupEntrance.Join(chatType, groupID);
            // The group is stored under the ID the group reports, which LeaveGroup later uses to
            // remove it.
            groupManager.Add(group.GroupID, group);
            group.SomeoneJoin += new CbGeneric<IChatUnit>(OnSomeoneJoin);
            group.SomeoneExit += new CbGeneric<string>(OnSomeoneExit);

            // The client receives the current other members once on joining (message 107); after
            // that, joins and exits arrive as messages 105 and 106.
            List<string> otherMemberIDs = new List<string>();
            foreach (IChatUnit unit in group.GetOtherMembers())
            {
                otherMemberIDs.Add(unit.MemberID);
            }

            ChatGroupContract contract = new ChatGroupContract() { GroupID = group.GroupID, CurrentMemberID = group.MyChatUnit.MemberID, OtherMemberIDs = otherMemberIDs };
            messageSender.SendContract(clientEndPoint, 107, contract);
        }

        public void LeaveGroup(string groupID, ChatType chatType)
        {
            MultimediaManagerFactory.GetSingleton().ChatGroupEntrance.Exit(chatType, groupID);
            // Removal from the local table follows the exit, so join and exit handlers on the
            // group object are not detached here.
            groupManager.Remove(groupID);
        }

        private void OnSomeoneExit(string memberID)
        {
            messageSender.SendToClient(clientEndPoint, 106, memberID);
        }

        private void OnSomeoneJoin(IChatUnit unit)
        {
            messageSender.SendToClient(clientEndPoint, 105, unit.MemberID);
        }
    }
}
