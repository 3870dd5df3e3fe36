/*
 * Exposes a received packet's sender endpoint, parsed header, payload length and payload bytes.
 */
namespace App.Networking;

using System.Net;
using App.Packets;

internal interface IIncomingPacket
{
    [System.Runtime.CompilerServices.SpecialName]
    IPEndPoint RemoteEndPoint();

    PacketHeader Header { get; }

    int PayloadLength();

    byte[] GetPayload();
}
