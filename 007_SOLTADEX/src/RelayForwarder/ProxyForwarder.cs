/*
 * Reads delimiter-separated text from the network stream and turns each complete line into a relay
 * message. StartForwarding sets up the shared textHelper and lineReader and posts the first
 * asynchronous read. Each OnDataRead callback handles every complete line and then posts the next
 * read, so reads form one chain per connection.
 */
namespace RelayForwarder
{
    class ProxyForwarder : RelayWorkerBase
    {
        ITextContractHelper textHelper;
        TextLineReader lineReader;

        public override ChannelHandle GetForwardMode()
        {
            return ChannelHandle.Text;
        }

        protected override void StartForwarding()
        {
            // The same helper object is later cast to ITextMessageHandler, so it must implement
            // both interfaces or an InvalidCastException is thrown.
            textHelper = (ITextContractHelper)GetContractHelper();
            TextStreamContext context = new TextStreamContext(NetStream, GetBufferSize(), textHelper.GetDelimiter(), (ITextMessageHandler)textHelper);
            lineReader = new TextLineReader(context, RemoteEndPoint, null, GetMaxMessageLength());
            NetStream.BeginRead(lineReader.GetBuffer(), lineReader.GetOffset(), lineReader.GetFreeCount(), new System.AsyncCallback(OnDataRead), NetStream);
        }

        void OnDataRead(System.IAsyncResult result)
        {
            System.Net.Sockets.NetworkStream stream = (System.Net.Sockets.NetworkStream)result.AsyncState;

            try
            {
                int readCount = stream.EndRead(result);
                // A zero-byte read means the remote side has closed the stream.
                bool closed = readCount == 0;

                if (closed == true)
                {
                    DisposeStream(stream, true);
                    return;
                }

                // Tells the reader how many new bytes arrived. ReadLine then yields complete lines
                // until it returns null, and any partial line stays buffered.
                lineReader.OnReceived(readCount);
                string line = lineReader.ReadLine();

                while (line != null)
                {
                    TextMessageHeader header = null;
                    ConnectionState state = ConnectionState.Normal;

                    if (textHelper.CanParse(line) == false)
                    {
                        state = ConnectionState.UnknownMessage;
                    }
                    else
                    {
                        header = textHelper.ParseHeader(line);

                        if (header == null)
                        {
                            state = ConnectionState.InvalidMessage;
                        }
                    }

                    // Either failure closes the connection and returns without posting another
                    // read, so later lines in the buffer are dropped.
                    if (state != ConnectionState.Normal)
                    {
                        CloseConnection(RemoteEndPoint, ConnectionState.InvalidMessage);
                        return;
                    }

                    Message message = new RelayMessages.RelayMessage(header, line, RemoteEndPoint);
                    // Messages are handled synchronously on this callback, so the next read waits
                    // until every line in this batch is handled.
                    HandleMessage(message);
                    line = lineReader.ReadLine();
                }

                // Reads into the reader's buffer at its current offset and free count, so bytes of
                // an unfinished line are kept for the next pass.
                stream.BeginRead(lineReader.GetBuffer(), lineReader.GetOffset(), lineReader.GetFreeCount(), new System.AsyncCallback(OnDataRead), stream);
            }
            catch (System.Exception ex)
            {
                // Stream errors dispose the stream, and any other exception is logged unless the
                // worker is stopped. No path here posts another read.
                if (ex is System.IO.IOException || ex is System.ObjectDisposedException)
                {
                    DisposeStream(stream, true);
                }
                else
                {
                    if (IsStopped() == false)
                    {
                        Logger.Log(ex, App.Localization.ResourceStringLoader.LoadResourceString(56132), ESBasic.Loggers.ErrorLevel.High);
                    }
                }
            }
        }
    }
}
