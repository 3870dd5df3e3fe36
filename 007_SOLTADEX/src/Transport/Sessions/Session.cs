/*
 * Holds the outcome of parsing one datagram: the sender endpoint, the parsed message on success,
 * and a connection state naming the failure otherwise. IsIdle only compares that state with Idle.
 */
using System.Net;

namespace Transport.Sessions
{
    class Session
    {
        IPEndPoint endpoint;
        Message packet;
        ConnectionState state;
        public IPEndPoint Endpoint
        {
            get { return endpoint; }
            set { endpoint = value; }
        }
        public Message Packet
        {
            get { return packet; }
            set { packet = value; }
        }
        public ConnectionState State
        {
            get { return state; }
            set { state = value; }
        }
        public bool IsIdle
        {
            get { return state == ConnectionState.Idle; }
        }
    }
}
