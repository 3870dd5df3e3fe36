/*
 * Reads text messages from a network stream in a loop of asynchronous reads, collecting bytes in a
 * PacketReader and taking out every complete message that is ready after each read. Each message
 * is checked and parsed by the message type provider, wrapped in a RelayMessage and passed to
 * LbAxHkZ3xih. Run must be called first, because it sets both fields that OnRead uses. Each OnRead
 * posts the next BeginRead with itself as the callback. The loop stops on a zero-byte read, on an
 * unrecognised or unparsable message, or on any exception.
 */
using System;
using System.IO;
using System.Net.Sockets;
using ESBasic.Loggers;

namespace ProxyRelay
{
    internal class ProxyRelayHandler : yAR4Y9vHHqaW79O3O1l.FlagStore
    {
        private MessageTypeProviders.IMessageTypeProvider messageTypeProvider;
        private Readers.PacketReader packetReader;
        
        public ProxyRelayHandler()
        {
        }

        /// <summary>
        /// Reports the Text kind, where RelayReader reports Stream for the same base class.
        /// </summary>
        public override NqOHajvzyb5AGggNJln.MessageKind Mode
        {
            get { return NqOHajvzyb5AGggNJln.MessageKind.Text; }
        }

        protected override void Run()
        {
            // The object from lbZxQbSgWWv is cast here to the provider interface and again to a
            // Decoder in the next statement, so it must implement both or the cast throws
            // InvalidCastException.
            messageTypeProvider = (MessageTypeProviders.IMessageTypeProvider)lbZxQbSgWWv();
            
            packetReader = new Readers.PacketReader(
                new Connections.ConnectionState(BSOxHlRZgmg, k4axQgFDorY(),
                    messageTypeProvider.YvTx6jlMBLV(), (tQCVklhRuOA4MgukYkr.Decoder)messageTypeProvider), MMrxHfpZZZ8, null, iL1x6mZQoll());
            
            // The read fills the buffer from the current buffered length into the remaining space,
            // so any bytes already held stay in front of the new data.
            BSOxHlRZgmg.BeginRead(packetReader.GetRawBuffer(), packetReader.GetBufferedLength(), packetReader.GetAvailableSpace(),
                OnRead, BSOxHlRZgmg);
        }

        private void OnRead(IAsyncResult ar)
        {
            var networkStream = (NetworkStream) ar.AsyncState;
            try
            {
                int bytesRead = networkStream.EndRead(ar);
                // EndRead returning zero means the peer closed the stream, and no further read is
                // posted.
                if (bytesRead == 0)
                {
                    SMhxHaWjKP2(networkStream, true);
                    return;
                }
                packetReader.AddBufferedBytes(bytesRead);
                // ReadMessage returns null once no complete message is left. For example, if two
                // messages and half of a third arrive together, two are handled and the half waits
                // for the next read.
                string text = packetReader.ReadMessage();
                while (text != null)
                {
                    uaquOnvZtINPCylYyIw.ParsedMessage parsedMessage = null;
                    HpyivmhMOd3SQ75oisi.ReadStatus status = HpyivmhMOd3SQ75oisi.ReadStatus.Success;
                    if (!messageTypeProvider.liIx6pfBYLF(text))
                    {
                        status = HpyivmhMOd3SQ75oisi.ReadStatus.UnrecognizedMessage;
                    }
                    else
                    {
                        parsedMessage = messageTypeProvider.fDdx612WIC7(text);
                        if (parsedMessage == null)
                        {
                            status = HpyivmhMOd3SQ75oisi.ReadStatus.InvalidMessage;
                        }
                    }
                    // Any failure ends the read loop, because returning here skips the BeginRead
                    // below.
                    if (status != HpyivmhMOd3SQ75oisi.ReadStatus.Success)
                    {
                        sexxHeX8iKq(MMrxHfpZZZ8, HpyivmhMOd3SQ75oisi.ReadStatus.InvalidMessage);
                        return;
                    }
                    var message = new RelayMessages.RelayMessage(parsedMessage, text, MMrxHfpZZZ8);
                    LbAxHkZ3xih(message);
                    text = packetReader.ReadMessage();
                }
                // The read is posted again only after the buffer is drained, so at most one read
                // is pending at a time.
                networkStream.BeginRead(packetReader.GetRawBuffer(), packetReader.GetBufferedLength(),
                    packetReader.GetAvailableSpace(), OnRead, networkStream);
            }
            catch (Exception ex)
            {
                // IO and disposed-stream errors are handled like a closed connection. Other
                // exceptions are logged only when B0dxQzit8yN returns false, and in no case is
                // another read posted.
                if (ex is IOException || ex is ObjectDisposedException)
                {
                    SMhxHaWjKP2(networkStream, true);
                }
                else
                {
                    if (!B0dxQzit8yN())
                    {
                        nZ9xHCpcv8L.Log(ex, Resources.ResourceDecoder.ReadEmbeddedString(32712), ErrorLevel.High);
                    }
                }
            }
        }
    }
}
