/*
 * Per-connection receive state for the stream TCP engine. It extends the base network context with
 * one byte buffer, sized to the header length when the context is built, which every asynchronous
 * header read on that connection fills.
 */
using System.Net.Sockets;
using System.Net;

namespace App.Streaming.Context
{
    using ax;
    using ESBasic;
    using MZbPs1mu9wH4it6DpUk;

    /// <summary>
    /// 收取缓冲区针对每一个StreamContextKey
    /// </summary>
    internal sealed class StreamContext : jVfroYmTV0QU5eAySDx.NetworkContextKey
    {
        #region member

        private byte[] headerBuffer;

        #endregion

        #region construct

        public StreamContext(NetworkStream net_Stream, IPEndPoint address, int headerLength, CbGeneric<ContextKey, Message> pointer) :
             base(net_Stream, address, pointer)
        {
            this.headerBuffer = new byte[headerLength];
        }

        #endregion

        public byte[] GetHeaderBuffer()
        {
            return this.headerBuffer;
        }
    }
}
