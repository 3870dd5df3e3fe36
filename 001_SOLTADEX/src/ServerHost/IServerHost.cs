namespace ServerHost
{
    using Authentication;
    using ESBasic;
    using jlDMPk57OJCqQH7ekK6;
    using SOLTADEX.Communication.Basic;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using xMHbRA5ZajjxXAOXBXT;
    using yOMOSVQ8mbMRAQnMtMW;

    /// <summary>
    /// A server host that is also a channel handler and a channel connection, and must be disposed.
    /// </summary>
    internal interface IServerHost : vw9S055q1lxGcX74Jgd.IChannelHandler, PeerSessions2.IChannelConnection, IDisposable
    {
        /// <summary>
        /// Write-only: the authenticator can be replaced but cannot be read back through this
        /// interface.
        /// </summary>
        IAuthenticator Authenticator { set; }

        int Port { get; set; }

        int MaxConnections { get; }

        int Timeout { get; set; }

        bool IsEncrypted { get; set; }

        int Priority { get; }

        int Capacity { get; set; }

        bool AutoReconnect { get; set; }

        int ThreadCount { get; set; }

        bool IsLogging { get; set; }

        bool IsRunning { get; }

        bool IsListening { get; set; }

        bool CheckDuplicateNames { get; set; }

        bool IsVerbose { get; set; }

        /// <summary>
        /// Also write-only, like Authenticator.
        /// </summary>
        D92WOm5deXJxs7hRLVL Mode { set; }

        void RegisterClient(IPEndPoint endPoint, AuditDetail detail);

        void Start();

        void DisconnectClient(IPEndPoint endPoint);

        void SetClientName(IPEndPoint endPoint, string name);

        /// <summary>
        /// The result is nullable, so callers must handle the case with no value.
        /// </summary>
        Nullable<ccskMSQ2dCbS0oPTqL5> GetClientType(IPEndPoint endPoint);

        IList<IPEndPoint> GetClientEndPoints();

        NetworkState.ConnectionState GetConnectionState();

        ResponseModels.Message ProcessMessage(ResponseModels.Message message);

        event CbGeneric<IPEndPoint, string, ClientType> ConnectionBound;

        event CbGeneric<IPEndPoint, AuditDetail> SomeOneDisconnected;

        event CbGeneric<IPEndPoint> SomeOneConnected;

        event CbGeneric<int> ConnectionCountChanged;

        event CbGeneric<ccskMSQ2dCbS0oPTqL5, ResponseModels.Message> MessageReceived2;

        /// <summary>
        /// Message handlers are added and removed through explicit methods rather than an event.
        /// </summary>
        void AddMessageHandler(CbGeneric<ResponseModels.Message> handler);

        void RemoveMessageHandler(CbGeneric<ResponseModels.Message> handler);
    }
}
