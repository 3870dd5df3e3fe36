/*
 * Receives framed messages over TCP. Each connection gets a StreamContext whose header buffer is
 * filled by an asynchronous read, then the rest of the header and the body are read synchronously,
 * and the parsed message is either queued or handled directly, after which the next header read is
 * posted. ReceiveFirstMessage starts this loop, ServeOverLap is its callback and re-arms it, and
 * ReadMessage does the framing and validation. The StreamContractHelper set through ContractHelper
 * supplies the header length, start token and header parsing, so it must be assigned before any
 * context is created. Closed connections are disposed as ClientClosed and malformed ones as
 * InvalidMessage.
 */
using System;
using System.Net.Sockets;
using System.Net;

namespace App.Streaming
{
    using crTnX5h40PtV09QHWY;
    using ESBasic;
    using ESBasic.Loggers;
    using HQDVFJFuUye3S1MjxKN;
    using k;
    using lL8t5HmL8Far9codiJe;
    using MZbPs1mu9wH4it6DpUk;
    using R6NY5Im4oyHuUAa6OgD;
    using WeohMUmFPDb1F9T0DeQ;
    using App.Streaming.Context;
    using xlpbmjmVr55nS2C4fK0;
    using y0ZBIYFxWgbKfguSTVa;
    using UgoZmSxLS7HUMJhC8L;

    internal class StreamTcpEngine:TcpServerEngine
    {
        /// <summary>
        /// Held as the concrete stream helper so the header length, start token and header parsing
        /// can be used without casts; it is assigned only through ContractHelper.
        /// </summary>
        private StreamContractHelper contractHelper;

        #region construct

        public StreamTcpEngine()
            : base()
        {
        }
        #endregion


       
        /// <summary>
        /// Tells the base engine that this engine uses stream-format contracts, which matches the
        /// StreamContractHelper required below.
        /// </summary>
        public override ContractFormat ContractFormatStyle
        {
            get { return ContractFormat.Stream; }
        }


        #region override implementation

        public override ContractSerializer ContractHelper
        {
            get { return this.contractHelper; }
            set 
            {
                // The as cast turns both null and helpers of any other type into null, so either
                // is rejected with ArgumentException and the previous helper stays in place.
                StreamContractHelper tmpHelper = value as StreamContractHelper;
                if (tmpHelper == null)
                {
                    throw new ArgumentException(TextCodec.Decode("VABoAGUAIAB0AHkAcABlACAAbwBmACAAdgBhAGwAdQBlACAAaQBzACAAbgBvAHQAIABJAFMAdAByAGUAYQBtAEMAbwBuAHQAcgBhAGMAdABIAGUAbABwAGUAcgAuAA=="));
                }
                this.contractHelper = tmpHelper;
            }
        }

        internal override ContextKey CreateContextKey(NetworkStream netStream, IPEndPoint endPoint)
        {
            // The header buffer is allocated once per context with the helper's
            // MessageHeaderLength at creation time, and OnContextDisposed is passed to the context
            // as its callback.
            return new StreamContext(netStream, endPoint, this.contractHelper.MessageHeaderLength, this.OnContextDisposed);           
        }

        internal override void ReceiveFirstMessage(ContextKey oneClient)
        {
            try
            {
                StreamContext streamContextKey = (StreamContext)oneClient;
                // Starts the receive loop with an asynchronous read of up to one header's worth of
                // bytes into the context's header buffer, using ServeOverLap as the callback and
                // the context as its state; the read may complete with fewer bytes, which
                // ReadMessage tops up.
                streamContextKey.NetStream.BeginRead(streamContextKey.GetHeaderBuffer(), 0, this.contractHelper.MessageHeaderLength, 
                    new AsyncCallback(this.ServeOverLap), oneClient);
            }
            catch (System.Exception ee)
            {
                // IOException or ObjectDisposedException means the stream can no longer be used,
                // so the context is disposed as ClientClosed instead of being logged.
                if ((ee is System.IO.IOException) || (ee is System.ObjectDisposedException)) //触发情况：客户端将通道主动关闭
                {
                    this.DisposeContext(oneClient, DisconnectReason.ClientClosed);
                }
                else
                {
                    // Any other failure is only logged at High level; the context is not disposed
                    // and no read is started for it.
                    Logger.Log(ee, TextCodec.Decode("TwBNAEMAUwAuAEMAbwBtAG0AdQBuAGkAYwBhAHQAaQBvAG4ALgBCAGEAcwBpAGMALgBFAG4AZwBpAG4AZQAuAFQAYwBwAC4AUwBlAHIAdgBlAHIALgBTAHQAcgBlAGEAbQBUAGMAcABFAG4AZwBpAG4AZQAuAFIAZQBjAGUAaQB2AGUARgBpAHIAcwB0AE0AZQBzAHMAYQBnAGUA"), ErrorLevel.High);
                }
            }
        }

        private ReceivedData ReadMessage(IAsyncResult ar)
        {
            StreamContext streamContextKey = (StreamContext)ar.AsyncState;
            
            // EndRead completes the header read posted by ReceiveFirstMessage or ServeOverLap; 0
            // bytes means the peer shut the connection, so the context is disposed and null tells
            // ServeOverLap to stop.
            int int_RecievedBytAmt = streamContextKey.NetStream.EndRead(ar);
            if (int_RecievedBytAmt == 0)
            {
                this.DisposeContext(streamContextKey, DisconnectReason.ClientClosed);
                return null;
            }

            int int_MessageLength = this.contractHelper.MessageHeaderLength;
            // BeginRead may deliver only part of the header; for example, with a 12-byte header
            // and 5 bytes received, 7 more are read synchronously into the buffer starting at
            // offset 5.
            int rmg_LeftAmt2Read = int_MessageLength - int_RecievedBytAmt;

            NetworkHelper.ReceiveData(streamContextKey.NetStream, streamContextKey.GetHeaderBuffer(), int_RecievedBytAmt, rmg_LeftAmt2Read);    //先收取前面的头标志.
            MessageHeader mmsgHeader = this.contractHelper.ParseMessageHeader(streamContextKey.GetHeaderBuffer(), 0);
            // Rejects a header that fails to parse, carries the wrong start token, or whose header
            // plus body length exceeds MaxMessageSize; for example, a 12-byte header with a
            // 1000-byte body against a limit of 1000 gives 1012 and is rejected.
            if ((mmsgHeader == null) || (mmsgHeader.StartToken != this.contractHelper.MessageStartToken) || (int_MessageLength + mmsgHeader.MessageBodyLength > this.MaxMessageSize))
            {
                InvalidMessageInfo messageInvalidType = InvalidMessageInfo.InvalidHeader;
                if (mmsgHeader != null)
                {
                    // A missing header gives InvalidHeader, a wrong start token gives
                    // InvalidStartToken, and a matching token can only have failed the size check,
                    // giving MessageSizeOverflow.
                    messageInvalidType = (mmsgHeader.StartToken == this.contractHelper.MessageStartToken) ? InvalidMessageInfo.MessageSizeOverflow : InvalidMessageInfo.InvalidStartToken;
                }

                // Disposal happens before the log entry and OnInvalidMessageReceived, so handlers
                // of that event see a connection that is already closed.
                this.DisposeContext(streamContextKey, DisconnectReason.InvalidMessage);
                Logger.Log(TextCodec.Decode("RQByAHIAbwByAE0AZQBzAHMAYQBnAGUA"), string.Format(TextCodec.Decode("UwBvAHUAcgBjAGUAIABBAGQAZAByAGUAcwBzADoAewAwAH0AIAAsAE0AZQBzAHMAYQBnAGUASQBuAHYAYQBsAGkAZABUAHkAcABlADoAewAxAH0A"), streamContextKey.UserAddress, messageInvalidType), TextCodec.Decode("TwBNAEMAUwAuAEMAbwBtAG0AdQBuAGkAYwBhAHQAaQBvAG4ALgBCAGEAcwBpAGMALgBFAG4AZwBpAG4AZQAuAFQAYwBwAC4AUwBlAHIAdgBlAHIALgBTAHQAcgBlAGEAbQBUAGMAcABFAG4AZwBpAG4AZQAuAEUAbgBkAFIAZQBhAGQATwBuAGUATQBlAHMAcwBhAGcAZQA="), ErrorLevel.Standard);
                this.OnInvalidMessageReceived(streamContextKey.UserAddress, messageInvalidType);

                return null;
            }

            byte[] byte_Message = null;
            // A zero body length leaves the body null rather than an empty array, so consumers of
            // ReceivedData must accept a null body.
            if (mmsgHeader.MessageBodyLength > 0)
            {
                byte_Message = NetworkHelper.ReceiveBytes(streamContextKey.NetStream, mmsgHeader.MessageBodyLength);
            }

            ReceivedData receiveRealData = new ReceivedData(mmsgHeader, byte_Message, 0, streamContextKey.UserAddress);

            return receiveRealData;
        }

        protected override void ServeOverLap(IAsyncResult ar)
        {
            StreamContext streamContextKey = (StreamContext)ar.AsyncState;

            // A callback can still arrive after the context was disposed elsewhere; returning here
            // avoids calling EndRead on a disposed stream.
            if (streamContextKey.NetStreamDisposed)
            {
                return;
            }

            try
            {
                ReceivedData receiveMessage = this.ReadMessage(ar);
                // Null means ReadMessage has already disposed the context, either because the peer
                // closed or because the header was invalid, so no further read is posted.
                if (receiveMessage == null)
                {
                    //收取头信息期间即发现不是自己管理的信息.关闭连接.
                    return;
                }

                if (this.AsynMessageQueueEnabled)
                {
                    // In queued mode WaitOnFull is called before the next read is posted, so
                    // receiving on this connection waits for it to return; the next read is then
                    // started before enqueueing, letting the following header arrive while this
                    // message waits to be processed.
                    streamContextKey.AsynMessageExecutor.WaitOnFull();
                    // No read is posted once the engine is stopped or the stream is disposed,
                    // which ends the loop for this connection.
                    if (!this.Stopped)
                    {
                        if (!streamContextKey.NetStreamDisposed)
                        {
                            streamContextKey.NetStream.BeginRead(streamContextKey.GetHeaderBuffer(), 0, this.contractHelper.MessageHeaderLength,
                                new AsyncCallback(this.ServeOverLap), streamContextKey);
                        }
                    }
                    streamContextKey.AsynMessageExecutor.Enqueue(receiveMessage);
                }
                else
                {
                    // Without the queue, the message is handled on this callback before the next
                    // read is posted, so messages from one connection are handled one at a time in
                    // arrival order, and a slow handler delays further receiving.
                    this.HandleMessage(streamContextKey, receiveMessage);
                    if (!this.Stopped)
                    {
                        if (!streamContextKey.NetStreamDisposed)
                        {
                            streamContextKey.NetStream.BeginRead(streamContextKey.GetHeaderBuffer(), 0, this.contractHelper.MessageHeaderLength,
                                new AsyncCallback(this.ServeOverLap), streamContextKey);
                        }
                    }

                }
            }
            catch (Exception ee)
            {
                // Only these two exception types dispose the context; other exceptions are just
                // logged, and if one is thrown before the next BeginRead, no further read is
                // posted for this connection.
                if ((ee is System.IO.IOException) || (ee is System.ObjectDisposedException)) //触发情况：客户端将通道主动关闭.
                {
                    this.DisposeContext(streamContextKey, DisconnectReason.ClientClosed);
                }
                else
                {
                    Logger.Log(ee, TextCodec.Decode("TwBNAEMAUwAuAEMAbwBtAG0AdQBuAGkAYwBhAHQAaQBvAG4ALgBCAGEAcwBpAGMALgBFAG4AZwBpAG4AZQAuAFQAYwBwAC4AUwBlAHIAdgBlAHIALgBTAHQAcgBlAGEAbQBUAGMAcABFAG4AZwBpAG4AZQAuAFMAZQByAHYAZQBPAHYAZQByAEwAYQBwAA=="), ErrorLevel.High);
                }
            }
        }

        #endregion

    }
}
