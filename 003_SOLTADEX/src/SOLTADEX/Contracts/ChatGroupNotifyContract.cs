/*
 * Ties one user to one room or group: a user ID, a group ID and the group's ChatType. Each
 * property wraps its private field directly, and the three-argument constructor sets all three in
 * the order user, group, type.
 */
namespace SOLTADEX.Contracts
{
    public class ChatGroupNotifyContract
    {
        /// <summary>
        /// 用户ID。
        /// </summary>
        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }
        private string userID;

        /// <summary>
        /// 房间或小组的ID。
        /// </summary>
        public string GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }
        private string groupID;


        /// <summary>
        /// 聊天类型：房间或小组。
        /// </summary>
        public ChatType ChatType
        {
            get { return chatType; }
            set { chatType = value; }
        }
        private ChatType chatType;

        public ChatGroupNotifyContract()
        {
        }
        /// <summary>
        /// User ID comes first, then group ID; both are strings, so swapping them still compiles.
        /// </summary>
        public ChatGroupNotifyContract(string _userID, string _groupID, ChatType _chatType)
        {
            this.userID = _userID;
            this.groupID = _groupID;
            this.chatType = _chatType;
        }

    }
}
