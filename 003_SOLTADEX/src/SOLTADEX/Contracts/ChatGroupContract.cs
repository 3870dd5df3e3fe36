/*
 * Carries a group ID together with a ChatType that says whether it is a room or a group, as plain
 * get/set pairs over private fields.
 */
namespace SOLTADEX.Contracts
{
    public class ChatGroupContract
    {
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

        /// <summary>
        /// Leaves GroupID null and ChatType at its default enum value; the second constructor sets
        /// both.
        /// </summary>
        public ChatGroupContract()
        {
        }
        public ChatGroupContract(string _groupID, ChatType _chatType)
        {
            this.groupID = _groupID;
            this.chatType = _chatType;
        }
    }
}
