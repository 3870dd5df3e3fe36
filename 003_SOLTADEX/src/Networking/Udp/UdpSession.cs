/*
 * Holds UDP session sizing settings and its disconnect and data events.
 */
using ESBasic;

namespace Networking.Udp
{
    internal class UdpSession
    {
        public static int BufferSize = 200;
        /// <summary>
        /// Set once at type initialization: 200 / 4 = 50, not updated if BufferSize changes later.
        /// </summary>
        public static int ChunkSize = BufferSize / 4;
        private static int defaultInterval = 500;

        public event CbGeneric Disconnected;
        public event CbGeneric<SessionEventArgs> DataReceived;
    }
}
