using SOLTADEX.Packets.Sudp.Enterprise;

namespace ChannelRequests
{
    /// <summary>
    /// The header of a message: its type, its ID, the sender and the user it goes to (empty for
    /// the server).
    /// </summary>
    internal class MessageHeader : IMessageHeaderBuilder
    {
        public MessageHeader(int messageType, int messageID, string userID, string destUserID)
        {
            this.MessageType = messageType;
            this.MessageID = messageID;
            this.UserID = userID;
            this.DestUserID = destUserID;
        }

        public int MessageType { get; set; }

        public int MessageID { get; set; }

        public string UserID { get; set; }

        public string DestUserID { get; set; }
    }
}
