/*
 * Encrypts and decrypts packets, each call returning a packet rather than a raw buffer.
 */
namespace PacketCiphers;

using App.Networking;

internal interface IPacketCipher
{
    IIncomingPacket Encrypt(IIncomingPacket packet);

    IIncomingPacket Decrypt(IIncomingPacket packet);
}
