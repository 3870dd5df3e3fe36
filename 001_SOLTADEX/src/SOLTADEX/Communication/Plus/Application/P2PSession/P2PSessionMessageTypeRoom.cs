using SOLTADEX.Communication.Plus.Core;

namespace SOLTADEX.Communication.Plus.Application.P2PSession
{
    /// <summary>
    /// P2P通道的消息类型：打洞、登录、地址查询。
    /// Initialize之前每种类型的值是它在本范围内的序号，Initialize之后加上StartKey。
    /// </summary>
    public class P2PSessionMessageTypeRoom : BaseMessageTypeRoom
    {
        public P2PSessionMessageTypeRoom()
        {
            this.StartKey = 300;
        }

        public int InviteTcpP2P { get; set; } = 1;

        public int InviteUdpP2P { get; set; } = 2;

        public int P2PLogon { get; set; } = 3;

        public int ReqUserData { get; set; } = 4;

        public int GetMyPublicIPE { get; set; } = 5;

        public int TcpP2PChannelTest { get; set; } = 6;

        public int Help4UDP_FeedbackVacancy { get; set; } = 7;

        public int Help4UDP_SynAck { get; set; } = 8;

        public int Help4UDP_PMTUTestAck { get; set; } = 9;

        public int Help4UDP_Exit { get; set; } = 10;
    }
}
