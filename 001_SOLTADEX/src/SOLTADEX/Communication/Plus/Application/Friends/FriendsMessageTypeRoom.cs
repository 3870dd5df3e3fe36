using SOLTADEX.Communication.Plus.Core;

namespace SOLTADEX.Communication.Plus.Application.Friends
{
    /// <summary>
    /// 好友的消息类型。
    /// Initialize之前每种类型的值是它在本范围内的序号，Initialize之后加上StartKey。
    /// </summary>
    public class FriendsMessageTypeRoom : BaseMessageTypeRoom
    {
        public FriendsMessageTypeRoom()
        {
            this.StartKey = 400;
        }

        public int GetFriends { get; set; } = 1;

        public int FriendNotify { get; set; } = 2;
    }
}
