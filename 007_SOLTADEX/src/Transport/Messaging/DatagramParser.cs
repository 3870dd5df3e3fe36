/*
 * Turns one received datagram into a Session. Size, header and token checks run in order, and the
 * first failed check returns a Session that holds only the endpoint and a failure state. A
 * datagram that passes every check yields a Session carrying a MessagePacket built from the header
 * and a copied body.
 */
using System.Net;
using Transport.Sessions;

namespace Transport.Messaging
{
    class DatagramParser : ParserBase
    {
        IMessageFramer framer;
        int maxMessageLength;
        string label;
        public Session Parse(IPEndPoint endpoint, byte[] data)
        {
            if (data == null) {
                return null;
            }
            if (data.Length > maxMessageLength) {
                return new Session { Endpoint = endpoint, State = ConnectionState.MessageTooLong };
            }
            // This runs before ParseHeader, so the framer is never handed fewer bytes than a
            // header needs.
            if (data.Length < framer.MessageHeaderLength) {
                return new Session { Endpoint = endpoint, State = ConnectionState.MessageIncomplete };
            }
            ByteStreamSource header = framer.ParseHeader(data, 0);
            if (header == null) {
                return new Session { Endpoint = endpoint, State = ConnectionState.InvalidHeader };
            }
            if (header.GetToken() != framer.GetToken()) {
                return new Session { Endpoint = endpoint, State = ConnectionState.TokenMismatch };
            }
            //消息头正确
            long totalLength = (long)framer.MessageHeaderLength + header.GetBodyLength();
            if (header.GetBodyLength() < 0) {
                //长度错误
                return new Session { Endpoint = endpoint, State = ConnectionState.InvalidHeader };
            }
            // Bytes beyond header plus body length are ignored. For example, an 8-byte header
            // declaring a 20-byte body needs 28 bytes, so a 30-byte datagram parses and a 25-byte
            // one is incomplete.
            if (totalLength > data.Length) {
                return new Session { Endpoint = endpoint, State = ConnectionState.MessageIncomplete };
            }
            // The body stays null when the header declares a zero length.
            byte[] body = null;
            if (header.GetBodyLength() > 0) {
                body = new byte[header.GetBodyLength()];
                System.Buffer.BlockCopy(data, framer.MessageHeaderLength, body, 0, header.GetBodyLength());
            }
            MessagePacket packet = new MessagePacket(header, body, 0, endpoint);
            Session session = new Session { Endpoint = endpoint, Packet = packet };
            return session;
        }
    }
}
