using SOLTADEX.Communication.Plus.Core;

namespace SOLTADEX.Communication.Plus.Application.CustomizeInfo
{
    /// <summary>
    /// 自定义信息的消息类型：发送、投递、需回复的信息、请求与应答、大数据块。
    /// Initialize之前每种类型的值是它在本范围内的序号，Initialize之后加上StartKey。
    /// </summary>
    public class CustomizeMessageTypeRoom : BaseMessageTypeRoom
    {
        public CustomizeMessageTypeRoom()
        {
            this.StartKey = 100;
        }

        public int InformationBySend { get; set; } = 1;

        public int InformationByPost { get; set; } = 2;

        public int InformationNeedAck { get; set; } = 3;

        public int Ack { get; set; } = 4;

        public int Request { get; set; } = 5;

        public int Response { get; set; } = 6;

        public int BlobInformation { get; set; } = 7;

        public int BlobByRapidEngine { get; set; } = 8;

        public int BlobQuery { get; set; } = 9;

        public int BlobQueryResult { get; set; } = 10;

        public int GetClientTimeRequest { get; set; } = 11;

        public int GetClientTimeResponse { get; set; } = 12;
    }
}
