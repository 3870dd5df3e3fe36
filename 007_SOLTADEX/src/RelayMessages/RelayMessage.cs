/*
 * Carries one relay text message: the raw content string, its parsed text header and the sender's
 * endpoint. The class is marked serializable.
 */
using System;
using System.Net;

namespace RelayMessages
{
    [Serializable]
    class RelayMessage : Message
    {
        string content;

        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }

        TextMessageHeader header;

        public Messaging3.MessageHeader Header
        {
            get
            {
                return header;
            }
        }

        IPEndPoint remoteEndPoint;

        public IPEndPoint RemoteEndPoint
        {
            get
            {
                return remoteEndPoint;
            }
        }

        /// <summary>
        /// Counts characters, not encoded bytes, which come from GetContentBytes.
        /// </summary>
        public int GetContentLength()
        {
            return content.Length;
        }

        public byte[] GetContentBytes()
        {
            // Encodes through the text helper that the header supplies, so a null header makes
            // this throw.
            return header.GetTextHelper().GetBytes(content);
        }

        public object CloneMessage()
        {
            // Makes a shallow copy, so the clone shares the same header and endpoint objects.
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format(App.Localization.ResourceStringLoader.LoadResourceString(56518), header.MessageType, header.UserID, header.DestUserID);
        }
    }
}
