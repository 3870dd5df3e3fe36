using ChannelRequests;
using Infrastructure;

namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// Builds messages whose bodies are contracts in the library's default serialization.
    /// </summary>
    internal class MessageBuilder : IMessageBuilder, IMessageBuilderExtensions
    {
        public IMessageHeaderBuilder CopyBackHeaderAndReArrangePacketType(MessageHeader header)
        {
            return new MessageHeader(header.MessageType, header.MessageID, header.DestUserID, header.UserID);
        }

        public Message BuildNotifySudpPacket<T>(string userID, int messageType, T contract, string destUserID)
        {
            return this.BuildPacketWithContract<T>(new MessageHeader(messageType, 0, userID, destUserID), contract);
        }

        public Message BuildPacketWithContract<T>(IMessageHeaderBuilder header, T contract)
        {
            byte[] body = contract == null ? null : ObjectSerializer.DefaultSerializer().Serialize<T>(contract);
            return new Message(new MessageHeader(header.MessageType, header.MessageID, header.UserID, header.DestUserID), body);
        }

        public T GetContractFromPacket<T>(Message message) where T : new()
        {
            return ObjectSerializer.DefaultSerializer().Deserialize<T>(message.Body, 0);
        }
    }
}
