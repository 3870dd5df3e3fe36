using System;
using System.Net;
using Resources;

namespace RelayMessages
{
    /// <summary>
    /// 以字符串形式承载的消息。
    /// A message carried as a string.
    /// </summary>
    [Serializable]
    internal class RelayMessage : ChannelRequests.Message
    {
        private string payload;
        private uaquOnvZtINPCylYyIw.ParsedMessage header;
        private IPEndPoint remoteEndPoint;

        /// <summary>
        /// 消息字符串
        /// The message string.
        /// </summary>
        public string Payload
        {
            get { return payload; }
            set { payload = value; }
        }

        /// <summary>
        /// 返回消息字符串的长度。
        /// Returns the length of the message string.
        /// </summary>
        /// <returns></returns>
        public int GetPayloadLength()
        {
            return payload.Length;
        }

        /// <summary>
        /// 获取消息字符串编码后的字节数组。
        /// Get the encoded bytes of the message string.
        /// </summary>
        /// <returns></returns>
        public byte[] GetPayloadBytes()
        {
            return header.P7Bx62EGfHC().onOx6ZKM3Zl(payload);
        }

        /// <summary>
        /// 获取消息头
        /// Get the header info.
        /// </summary>
        public b8Ltj4hEos4xmj8Whob.ContractContext Header
        {
            get 
            {
                return header;
            }
        }

        /// <summary>
        /// 消息的远程地址
        /// Remote endpoint of the message.
        /// </summary>
        public IPEndPoint RemoteEndPoint
        {
            get { return remoteEndPoint; }
        }

        public override string ToString()
        {
            return string.Format(ResourceDecoder.ReadEmbeddedString(33098), header.MessageType, header.UserID, header.DestUserID);
        }

        public object ShallowCopy()
        {
            return MemberwiseClone();
        }
    }
}
