/*
 * Receives text-framed protocol messages from a client network stream through chained asynchronous
 * reads. StartReceive sets up a FrameReader over a ReceiveState built from the protocol's start
 * and end tokens, then issues the first read. Each ReceiveCallback feeds the bytes to the reader,
 * parses every complete frame and passes it to HandleMessage, then issues the next read. A
 * zero-byte read, an I/O or disposal error, or a frame that fails validation ends the chain
 * through OnStreamClosed.
 */
using ESBasic.Loggers;
using System;
using System.IO;
using System.Net.Sockets;

internal class MessageReceiver : MessageReceiverBase
{
    private IProtocolContract protocolContract;
    private FrameReader frameReader;

    protected override void StartReceive()
    {
        // ContractHelper must implement IProtocolContract, otherwise this cast throws
        // InvalidCastException before any read starts.
        this.protocolContract = (IProtocolContract) base.ContractHelper;
        ReceiveState state = new ReceiveState(base.networkStream, base.MaxMessageSize, this.protocolContract.StartToken, this.protocolContract.EndToken, (IContractTokens) this.protocolContract);
        this.frameReader = new FrameReader(state, base.clientAddress, null);
        // The reader supplies the buffer, offset and count for the next bytes. The stream is
        // passed as the async state so the callback can end the read on it.
        base.networkStream.BeginRead(this.frameReader.GetBuffer(), this.frameReader.GetOffset(), this.frameReader.GetCount(), new AsyncCallback(this.ReceiveCallback), base.networkStream);
    }

    private void ReceiveCallback(IAsyncResult asyr)
    {
        NetworkStream asyncState = (NetworkStream) asyr.AsyncState;
        try
        {
            int num = asyncState.EndRead(asyr);
            // Zero bytes means the remote side closed the connection, so no further read is
            // issued.
            if (num == 0)
            {
                this.OnStreamClosed(asyncState, true);
            }
            else
            {
                this.frameReader.Advance(num);
                // One read can hold several frames, so frames are pulled until ReadMessage returns
                // null.
                for (string str = this.frameReader.ReadMessage(); str != null; str = this.frameReader.ReadMessage())
                {
                    ContractInfo contractInfo = null;
                    ParseResult result = ParseResult.Success;
                    if (!this.protocolContract.IsValid(str))
                    {
                        result = ParseResult.InvalidFormat;
                    }
                    else
                    {
                        contractInfo = this.protocolContract.ParseContractInfo(str);
                        if (contractInfo == null)
                        {
                            result = ParseResult.UnknownContract;
                        }
                    }
                    // The first bad frame closes the connection and returns without another
                    // BeginRead. Any frames after it in the same buffer are dropped.
                    if (result != ParseResult.Success)
                    {
                        this.ReportInvalidMessage(base.clientAddress, ParseResult.UnknownContract);
                        asyncState.Close();
                        this.OnStreamClosed(asyncState, false);
                        return;
                    }
                    NetMessage message = new ParsedMessage(contractInfo, str, base.clientAddress);
                    this.HandleMessage(message);
                }
                // The read is re-armed only after all frames are handled, so one callback at a
                // time uses frameReader.
                asyncState.BeginRead(this.frameReader.GetBuffer(), this.frameReader.GetOffset(), this.frameReader.GetCount(), new AsyncCallback(this.ReceiveCallback), asyncState);
            }
        }
        catch (Exception exception)
        {
            // I/O and disposed-object errors count as a closed stream. Any other error is logged
            // unless the receiver is already disposed. In every case no further read is issued.
            if ((exception is IOException) || (exception is ObjectDisposedException))
            {
                this.OnStreamClosed(asyncState, true);
            }
            else if (!base.Disposed)
            {
                Logger.Log(exception, StringDecoder.Decode("TwBNAEMAUwAuAEMAbwBtAG0AdQBuAGkAYwBhAHQAaQBvAG4ALgBCAGEAcwBpAGMALgBFAG4AZwBpAG4AZQAuAFQAYwBwAC4AUABhAHMAcwBpAHYAZQAuAFAAYQBzAHMAaQB2AGUAVABlAHgAdABUAGMAcABFAG4AZwBpAG4AZQAuAFIAZQBjAGUAaQB2AGUAQwBhAGwAbABiAGEAYwBrAA=="), ErrorLevel.High);
            }
        }
    }

    public override ContractFormat ContractFormatStyle
    {
        get
        {
            return ContractFormat.Text;
        }
    }
}
