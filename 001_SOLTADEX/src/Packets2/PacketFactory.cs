/*
 * Picks the parser for a message kind: Stream gets a StreamParser and any other kind a
 * DatagramParser. The session is cast to the type each parser needs, so a mismatched session
 * throws InvalidCastException.
 */
using NqOHajvzyb5AGggNJln;
using aVngQGhCEZ8nH0HnGt4;
using MessageTypeProviders;
using NSRwXFv604UX2lwQ7XT;
using U2VT0kQt47CiQtIrIwN;
using zuenJJQUpdZrSHZlnQe;
using Datagrams;

namespace Packets2
{
    internal static class PacketFactory
    {
        public static IPacketParser CreatePacket(MessageKind kind, ISessionState session, int maxLength, string name)
        {
            if (kind == MessageKind.Stream)
            {
                return new StreamParser((ConnectionState)session, maxLength, name);
            }

            return new DatagramParser((IMessageTypeProvider)session, maxLength, name);
        }
    }
}
