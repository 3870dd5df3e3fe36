using SOLTADEX.Communication.Plus.Core;

namespace SOLTADEX.Communication.Plus.Application.Group
{
    /// <summary>
    /// 组的消息类型。
    /// Initialize之前每种类型的值是它在本范围内的序号，Initialize之后加上StartKey。
    /// </summary>
    public class GroupMessageTypeRoom : BaseMessageTypeRoom
    {
        public GroupMessageTypeRoom()
        {
            this.StartKey = 500;
        }

        public int GetGroupMembers { get; set; } = 1;

        public int BroadcastByServer { get; set; } = 2;
    }
}
