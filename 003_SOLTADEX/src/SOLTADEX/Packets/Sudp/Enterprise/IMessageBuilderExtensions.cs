using ChannelRequests;

namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// Puts contracts into messages and takes them out.
    /// </summary>
    internal interface IMessageBuilderExtensions
    {
        Message BuildPacketWithContract<T>(IMessageHeaderBuilder header, T contract);

        T GetContractFromPacket<T>(Message message) where T : new();
    }
}
