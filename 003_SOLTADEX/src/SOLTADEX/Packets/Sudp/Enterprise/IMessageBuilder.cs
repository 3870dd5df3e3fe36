using ChannelRequests;

namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// Builds the server's messages.
    /// </summary>
    internal interface IMessageBuilder
    {
        /// <summary>
        /// The header of the answer to a message: same type and ID, sender and receiver swapped.
        /// </summary>
        IMessageHeaderBuilder CopyBackHeaderAndReArrangePacketType(MessageHeader header);

        /// <summary>
        /// A notification of the given type from userID to destUserID; a null contract gives an
        /// empty body.
        /// </summary>
        Message BuildNotifySudpPacket<T>(string userID, int messageType, T contract, string destUserID);
    }
}
