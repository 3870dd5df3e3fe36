/*
 * A plain data contract that pairs an integer information type with a raw byte payload; both
 * properties simply read and write their fields.
 */
namespace SOLTADEX.Communication.Plus.Application.CustomizeInfo
{
    /// <summary>
    /// 简单契约：二元信息
    /// </summary>
    public class BinaryInformationContract
    {
        //消息类型
        private int informationType;
        /// <summary>
        /// 消息类型
        /// </summary>
        public int InformationType
        {
            get { return informationType; }
            set { informationType = value; }
        }

        //内容
        private byte[] content;
        public byte[] Content
        {
            get { return content; }
            set { content = value; }
        }
    }
}
