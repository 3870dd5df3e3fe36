/*
 * Callback for one received datagram, with the sender's endpoint and the bytes.
 */
using System.Net;

namespace UdpTransport
{
    internal delegate void DatagramReceivedHandler(IPEndPoint remoteIPE, byte[] buffer);
}
