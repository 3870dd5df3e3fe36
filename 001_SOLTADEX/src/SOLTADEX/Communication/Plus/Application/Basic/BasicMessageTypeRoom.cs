using SOLTADEX.Communication.Plus.Core;

namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 基础的消息类型：登录、心跳、在线查询、踢人、Ping等。
    /// Initialize之前每种类型的值是它在本范围内的序号，Initialize之后加上StartKey。
    /// </summary>
    public class BasicMessageTypeRoom : BaseMessageTypeRoom
    {
        public BasicMessageTypeRoom()
        {
            this.StartKey = 0;
        }

        public int Logon { get; set; } = 1;

        public int HeartBeat { get; set; } = 2;

        public int KickOut { get; set; } = 3;

        public int BeingKickedOutNotify { get; set; } = 4;

        public int BeingPushedOutNotify { get; set; } = 5;

        public int QueryBeforeLogin { get; set; } = 6;

        public int QueryOnline { get; set; } = 7;

        public int QueryOnlines { get; set; } = 8;

        public int GetAllOnlineUsers { get; set; } = 9;

        public int GetMyIPE { get; set; } = 10;

        public int GetUserIPE { get; set; } = 11;

        public int PingByServer { get; set; } = 12;

        public int PingByP2PChannel { get; set; } = 13;

        public int PingAck { get; set; } = 14;
    }
}
