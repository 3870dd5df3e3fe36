using SOLTADEX.Communication.Plus.Core;

namespace SOLTADEX.Communication.Plus.Application.DynamicGroup
{
    /// <summary>
    /// 动态组的消息类型：加入、退出、拉人、踢出、广播及其通知。
    /// Initialize之前每种类型的值是它在本范围内的序号，Initialize之后加上StartKey。
    /// </summary>
    public class DynamicGroupMessageTypeRoom : BaseMessageTypeRoom
    {
        public DynamicGroupMessageTypeRoom()
        {
            this.StartKey = 600;
        }

        public int JoinGroup { get; set; } = 1;

        public int QuitGroup { get; set; } = 2;

        public int PullIntoGroup { get; set; } = 3;

        public int RemoveFromGroup { get; set; } = 4;

        public int InviteJoinGroup { get; set; } = 5;

        public int GetGroupInfomation { get; set; } = 6;

        public int GetMyGroups { get; set; } = 7;

        public int GetOnlineGroupmates { get; set; } = 8;

        public int SetGroupTag { get; set; } = 9;

        public int Broadcast { get; set; } = 10;

        public int GroupmateOnlineNotify { get; set; } = 11;

        public int GroupmateOfflineNotify { get; set; } = 12;

        public int SomeoneJoinGroupNotify { get; set; } = 13;

        public int SomeoneQuitGroupNotify { get; set; } = 14;

        public int InvitedJoinGroupNotify { get; set; } = 15;

        public int GroupTagChangedNotify { get; set; } = 16;

        public int PullIntoGroupNotify { get; set; } = 17;

        public int SomeonePullIntoGroupNotify { get; set; } = 18;

        public int RemoveFromGroupNotify { get; set; } = 19;

        public int SomeoneRemoveFromGroupNotify { get; set; } = 20;
    }
}
