using SOLTADEX.Communication.Plus.Core;

namespace SOLTADEX.Communication.Plus.Application.FileTransfering
{
    /// <summary>
    /// 文件传送的消息类型。
    /// Initialize之前每种类型的值是它在本范围内的序号，Initialize之后加上StartKey。
    /// </summary>
    public class FileMessageTypeRoom : BaseMessageTypeRoom
    {
        public FileMessageTypeRoom()
        {
            this.StartKey = 200;
        }

        public int BeginSendFile { get; set; } = 1;

        public int RejectOrAcceptFile { get; set; } = 2;

        public int FilePackageData { get; set; } = 3;

        public int CancelFileSending { get; set; } = 4;

        public int CancelFileReceiving { get; set; } = 5;

        public int SingleFileRevFinishedNotify { get; set; } = 6;
    }
}
