/*
 * Reads binary frames from a network stream, each a header of fixed length followed by a body
 * whose length the header gives. The first header bytes come from an asynchronous read, and the
 * rest of the header and the body are then read synchronously. The header is decoded by the
 * connection state, and the frame is built as a FramePacket and passed to LbAxHkZ3xih before the
 * next read is posted. Run must come before OnRead, since it sets connectionState and
 * headerBuffer.
 */
using System;
using System.IO;
using System.Net.Sockets;
using ESBasic.Loggers;

namespace RelayReaders
{
    internal class RelayReader : yAR4Y9vHHqaW79O3O1l.FlagStore
    {
        private NSRwXFv604UX2lwQ7XT.ConnectionState connectionState;
        private byte[] headerBuffer;

        public RelayReader()
        {
        }

        public override NqOHajvzyb5AGggNJln.MessageKind Mode
        {
            get { return NqOHajvzyb5AGggNJln.MessageKind.Stream; }
        }

        protected override void Run()
        {
            connectionState = (NSRwXFv604UX2lwQ7XT.ConnectionState)lbZxQbSgWWv();
            headerBuffer = new byte[connectionState.lWSx6XwRGar()];
            // An asynchronous read may return only part of the header, and OnRead reads the rest.
            BSOxHlRZgmg.BeginRead(headerBuffer, 0, headerBuffer.Length, OnRead, BSOxHlRZgmg);
        }

        private void OnRead(IAsyncResult ar)
        {
            var networkStream = (NetworkStream) ar.AsyncState;
            try
            {
                int bytesRead = networkStream.EndRead(ar);
                if (bytesRead == 0)
                {
                    SMhxHaWjKP2(networkStream, true);
                    return;
                }
                int headerLength = connectionState.lWSx6XwRGar();
                // Fills the rest of the header from offset bytesRead. With a 28-byte header and 10
                // bytes read, 18 more bytes go into offsets 10 to 27.
                NetworkTools.NetworkHelper.ReadExactly(networkStream, headerBuffer, bytesRead, headerLength - bytesRead);
                VSSJrNvKqvWQlpTVuiT.TransportKind header = connectionState.fDdx612WIC7(headerBuffer, 0);
                // A header that cannot be decoded stops the loop without posting another read.
                if (header == null)
                {
                    sexxHeX8iKq(MMrxHfpZZZ8, HpyivmhMOd3SQ75oisi.ReadStatus.InvalidMessage);
                    return;
                }
                byte[] body = null;
                // A body length of zero leaves body null, and the packet is built with no body.
                if (header.SV3x6lZqkrN() > 0)
                {
                    body = NetworkTools.NetworkHelper.VCOTRlICUG(networkStream, header.SV3x6lZqkrN());
                }
                var packet = new O94cTGvi7VgUPEG6nGC.FramePacket(header, body, 0, MMrxHfpZZZ8);
                LbAxHkZ3xih(packet);
                // The next header is read into the same buffer from offset 0, because the previous
                // header has already been decoded.
                networkStream.BeginRead(headerBuffer, 0, headerBuffer.Length, OnRead, networkStream);
            }
            catch (Exception ex)
            {
                // Behaves the same as the text handler: IO and disposed errors close the stream,
                // and other errors are logged unless B0dxQzit8yN returns true.
                if (ex is IOException || ex is ObjectDisposedException)
                {
                    SMhxHaWjKP2(networkStream, true);
                }
                else
                {
                    if (!B0dxQzit8yN())
                    {
                        nZ9xHCpcv8L.Log(ex, Resources.ResourceDecoder.ReadEmbeddedString(32544), ErrorLevel.High);
                    }
                }
            }
        }
    }
}
