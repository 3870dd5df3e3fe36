/*
 * Reads fixed-length binary headers and optional bodies from the network stream and hands each one
 * to HandleMessage as a MessagePacket. Only the header read is asynchronous. The rest of the
 * header and the body are read synchronously inside the callback, and the next header read is
 * posted after that.
 */
namespace RelayReceiver
{
    class MessageReceiver : RelayWorkerBase
    {
        IMessageFramer messageFramer;

        byte[] headerBuffer;

        public override ChannelHandle GetRelayMode()
        {
            return ChannelHandle.Stream;
        }

        protected override void StartReceiving()
        {
            messageFramer = (IMessageFramer)GetContractHelper();
            // One buffer, sized to the header length, is reused for every message.
            headerBuffer = new byte[messageFramer.MessageHeaderLength];
            NetStream.BeginRead(headerBuffer, 0, headerBuffer.Length, new System.AsyncCallback(OnHeaderRead), NetStream);
        }

        void OnHeaderRead(System.IAsyncResult result)
        {
            System.Net.Sockets.NetworkStream stream = (System.Net.Sockets.NetworkStream)result.AsyncState;

            try
            {
                int readCount = stream.EndRead(result);

                if (readCount == 0)
                {
                    DisposeStream(stream, true);
                    return;
                }

                int headerLength = messageFramer.MessageHeaderLength;
                // BeginRead may return fewer bytes than asked, so this fills the rest. For
                // example, with a 16-byte header and a first read of 10, it reads 6 more starting
                // at offset 10.
                SocketHelper.ReadFully(stream, headerBuffer, readCount, headerLength - readCount);

                ByteStreamSource header = messageFramer.ParseHeader(headerBuffer, 0);
                byte[] body = null;

                // An unparseable header closes the connection, and no further read is posted.
                if (header == null)
                {
                    CloseConnection(RemoteEndPoint, ConnectionState.InvalidMessage);
                    return;
                }

                bool hasBody = header.GetBodyLength() > 0;

                if (hasBody)
                {
                    // The body stays null when its length is zero.
                    body = SocketHelper.ReadBytes(stream, header.GetBodyLength());
                }

                MessagePacket packet = new MessagePacket(header, body, 0, RemoteEndPoint);
                HandleMessage(packet);
                // Posted only after HandleMessage returns, so headerBuffer is not refilled while
                // the packet is handled.
                stream.BeginRead(headerBuffer, 0, headerBuffer.Length, new System.AsyncCallback(OnHeaderRead), stream);
            }
            catch (System.Exception ex)
            {
                if (ex is System.IO.IOException || ex is System.ObjectDisposedException)
                {
                    DisposeStream(stream, true);
                }
                else
                {
                    if (IsStopped() == false)
                    {
                        Logger.Log(ex, App.Localization.ResourceStringLoader.LoadResourceString(55964), ESBasic.Loggers.ErrorLevel.High);
                    }
                }
            }
        }
    }
}
