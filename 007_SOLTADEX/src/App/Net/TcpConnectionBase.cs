using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using ESBasic;
using ESBasic.Loggers;
using Licensing.Core;

namespace App.Net
{
    /// <summary>
    /// How a listener reads its connections.
    /// </summary>
    internal enum ChannelHandle
    {
        Text
    }

    /// <summary>
    /// One accepted connection: its stream and the client's endpoint.
    /// </summary>
    internal abstract class ConnectionContext
    {
        private NetworkStream stream;
        private IPEndPoint remoteEndPoint;
        private bool closed;

        protected ConnectionContext(NetworkStream stream, IPEndPoint remoteEndPoint)
        {
            this.stream = stream;
            this.remoteEndPoint = remoteEndPoint;
        }

        public NetworkStream GetStream() { return this.stream; }

        public IPEndPoint GetRemoteEndPoint() { return this.remoteEndPoint; }

        public bool IsClosed() { return this.closed; }

        /// <summary>
        /// True only for the first call, which closes the stream.
        /// </summary>
        internal bool Close()
        {
            lock (this)
            {
                if (this.closed)
                {
                    return false;
                }
                this.closed = true;
            }
            this.stream.Close();
            return true;
        }
    }

    /// <summary>
    /// A TCP listener: accepts clients on its port, keeps them by endpoint, sends to them, closes
    /// them, and tells of connections, disconnections and the messages its subclass reads.
    /// </summary>
    internal abstract class TcpConnectionBase
    {
        private int port;
        private bool localOnly;
        private int maxMessageSize = 1024 * 1024;
        private TcpListener listener;
        private Dictionary<IPEndPoint, ConnectionContext> connections = new Dictionary<IPEndPoint, ConnectionContext>();

        public event CbGeneric<int> ClientCountChanged;
        public event CbGeneric<IPEndPoint> ClientConnected;
        public event CbGeneric<IPEndPoint> ClientDisconnected;
        public event CbGeneric<IPEndPoint, byte[]> MessageReceived;

        protected TcpConnectionBase(int port)
        {
            this.port = port;
            this.Stopped = true;
            this.ReceiveBufferSize = 4096;
            this.Logger = new EmptyAgileLogger();
        }

        public IAgileLogger Logger { get; set; }

        public int ReceiveBufferSize { get; set; }

        public bool Stopped { get; private set; }

        public abstract ChannelHandle GetReadMode();

        /// <summary>
        /// With true, only clients on this machine can connect: the listener takes the loopback address.
        /// </summary>
        public void SetLocalOnly(bool value) { this.localOnly = value; }

        public void SetMaxMessageSize(int size) { this.maxMessageSize = size; }

        public int GetMaxMessageSize() { return this.maxMessageSize; }

        /// <summary>
        /// Seconds a connection may stay silent; 0: no limit.
        /// </summary>
        public int GetIdleTimeout() { return 0; }

        /// <summary>
        /// The listener's licence: what this machine has.
        /// </summary>
        public bool IsAuthorized() { return LicenseState.IsValid; }

        /// <summary>
        /// Starts listening and accepting.
        /// </summary>
        public virtual void Initialize()
        {
            this.listener = new TcpListener(this.localOnly ? IPAddress.Loopback : IPAddress.Any, this.port);
            this.listener.Start();
            this.Stopped = false;
            this.listener.BeginAcceptTcpClient(new AsyncCallback(this.OnAccepted), null);
        }

        internal abstract ConnectionContext CreateConnection(NetworkStream networkStream, IPEndPoint remoteIPEP);

        internal abstract void BeginReceive(ConnectionContext connection);

        protected abstract void OnReceiveCompleted(IAsyncResult asyncResult);

        private void OnAccepted(IAsyncResult asyncResult)
        {
            TcpClient client;
            try
            {
                client = this.listener.EndAcceptTcpClient(asyncResult);
            }
            catch (Exception)
            {
                // The listener was stopped.
                return;
            }
            if (!this.Stopped)
            {
                this.listener.BeginAcceptTcpClient(new AsyncCallback(this.OnAccepted), null);
            }
            IPEndPoint endPoint = (IPEndPoint)client.Client.RemoteEndPoint;
            ConnectionContext connection = this.CreateConnection(client.GetStream(), endPoint);
            int count;
            lock (this.connections)
            {
                this.connections[endPoint] = connection;
                count = this.connections.Count;
            }
            this.ClientConnected?.Invoke(endPoint);
            this.ClientCountChanged?.Invoke(count);
            this.BeginReceive(connection);
        }

        /// <summary>
        /// Hands a message read from a connection to MessageReceived.
        /// </summary>
        protected void HandleMessage(ConnectionContext connection, byte[] message)
        {
            this.MessageReceived?.Invoke(connection.GetRemoteEndPoint(), message);
        }

        internal void CloseConnection(ConnectionContext connection)
        {
            if (!connection.Close())
            {
                return;
            }
            int count;
            lock (this.connections)
            {
                this.connections.Remove(connection.GetRemoteEndPoint());
                count = this.connections.Count;
            }
            this.ClientDisconnected?.Invoke(connection.GetRemoteEndPoint());
            this.ClientCountChanged?.Invoke(count);
        }

        /// <summary>
        /// Sends the bytes to the client before returning; a client not connected is skipped.
        /// </summary>
        public void SendMessage(IPEndPoint endPoint, byte[] data)
        {
            ConnectionContext connection = this.GetConnection(endPoint);
            if (connection != null)
            {
                lock (connection)
                {
                    connection.GetStream().Write(data, 0, data.Length);
                }
            }
        }

        public List<IPEndPoint> GetClients()
        {
            lock (this.connections)
            {
                return new List<IPEndPoint>(this.connections.Keys);
            }
        }

        public void CloseClient(IPEndPoint endPoint)
        {
            ConnectionContext connection = this.GetConnection(endPoint);
            if (connection != null)
            {
                this.CloseConnection(connection);
            }
        }

        public void CloseAllClients()
        {
            foreach (IPEndPoint endPoint in this.GetClients())
            {
                this.CloseClient(endPoint);
            }
        }

        /// <summary>
        /// Stops accepting; connected clients stay until closed.
        /// </summary>
        public void Stop()
        {
            this.Stopped = true;
            if (this.listener != null)
            {
                this.listener.Stop();
            }
        }

        private ConnectionContext GetConnection(IPEndPoint endPoint)
        {
            lock (this.connections)
            {
                ConnectionContext connection;
                this.connections.TryGetValue(endPoint, out connection);
                return connection;
            }
        }
    }
}
