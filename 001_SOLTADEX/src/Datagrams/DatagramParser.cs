/*
 * Turns one received datagram into a ReadResult for its sender. Oversized data is rejected, the
 * bytes are decoded to text through the type provider, and that text is checked. It is then
 * resolved to a parsed message, which is wrapped with the raw text and endpoint in a RelayMessage.
 */
using System.Net;
using U2VT0kQt47CiQtIrIwN;
using MessageTypeProviders;
using pWf6iKQpNY6BGKKX0mm;
using HpyivmhMOd3SQ75oisi;
using uaquOnvZtINPCylYyIw;
using RelayMessages;

namespace Datagrams
{
    internal class DatagramParser : IPacketParser
    {
        private IMessageTypeProvider typeProvider;
        private int maxLength;
        private string name;

        public ReadResult Parse(IPEndPoint remoteEndPoint, byte[] data)
        {
            // Null input yields null rather than a status result, so callers must check for null
            // as well as the status.
            if (data == null)
            {
                return null;
            }

            // The length check runs before any decoding, and a payload exactly maxLength bytes
            // long is accepted.
            if (data.Length > this.maxLength)
            {
                return new ReadResult(remoteEndPoint, ReadStatus.TooLong);
            }

            string text = this.typeProvider.GetString(data, 0, data.Length);
            if (!this.typeProvider.IsValid(text))
            {
                return new ReadResult(remoteEndPoint, ReadStatus.Invalid);
            }

            ParsedMessage parsed = this.typeProvider.GetMessage(text);
            if (parsed == null)
            {
                return new ReadResult(remoteEndPoint, ReadStatus.UnknownType);
            }

            RelayMessage message = new RelayMessage(parsed, text, remoteEndPoint);
            return new ReadResult(remoteEndPoint, message);
        }
    }
}
