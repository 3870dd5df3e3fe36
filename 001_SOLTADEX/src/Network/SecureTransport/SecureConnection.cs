/*
 * Serves accepted clients over either a TLS stream or the raw network stream, then reads and
 * dispatches their frames in an asynchronous loop. With a certificate set, TLS is used for every
 * client when forceSsl is true; otherwise only for addresses held in secureClientAddresses. In the
 * non-forced mode, a plain client whose first byte is not ClientConnection.StartByte has its
 * address tracked and is kicked, so its next connection goes through the TLS path in
 * CreateConnection. StartReading issues the first BeginRead, and OnReadCompleted keeps re-issuing
 * it until the client is kicked, closed or blocked. SetSession must be given a ConnectionState
 * before clients connect, because CreateConnection and OnReadCompleted both read it.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

using ESBasic.Loggers;
using Licensing.Core;
using Resources;
using WebSockets.Connections;

namespace Network.SecureTransport
{
    internal class SecureConnection : ServerConnectionBase
    {
        #region Variables

        /// <summary>
        /// Holds the addresses that should get TLS. OnReadCompleted fills it when a first byte does
        /// not match, and CreateConnection checks it.
        /// </summary>
        private ExpiringKeyDetector secureClientAddresses;
        private ConnectionState session;
        /// <summary>
        /// While this is null, TLS is never negotiated and first-byte sniffing is skipped.
        /// </summary>
        private System.Security.Cryptography.X509Certificates.X509Certificate2 serverCertificate = null;
        private SslProtocols sslProtocols;
        /// <summary>
        /// When true and a certificate is set, every client is authenticated with TLS and no
        /// sniffing happens.
        /// </summary>
        private bool forceSsl = false;

        #endregion

        #region Properties

        public override MessageKind GetSecurityMode()
        {
            return MessageKind.Default;
        }

        public override void SetSession(ISessionState value)
        {
            // Anything other than a ConnectionState, including null, is rejected with an
            // ArgumentException.
            ConnectionState state = value as ConnectionState;
            if (state == null)
                throw new ArgumentException(ResourceDecoder.ReadEmbeddedString(29350));
            this.session = state;
        }

        public override ISessionState GetSession()
        {
            return this.session;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the connection object for a newly accepted client.
        /// </summary>
        internal override ClientSession CreateConnection(NetworkStream networkStream, IPEndPoint ipAddress)
        {
            Stream stream = networkStream;
            // Example: a certificate is set, forceSsl is false and the address is tracked, so TLS
            // is used; an untracked address keeps the plain stream.
            if (this.serverCertificate != null && (this.forceSsl || this.secureClientAddresses.IsTracked(ipAddress.Address.ToString())))
            {
                SslStream ssl = new SslStream(networkStream, false);
                try
                {
                    while (true)
                    {
                        // Authenticates as server only: no client certificate is required and no
                        // revocation check is made.
                        ssl.AuthenticateAsServer(this.serverCertificate, false, sslProtocols, false);
                        break;
                    }
                    stream = ssl;
                }
                catch (Exception)
                {
                    // leaveInnerStreamOpen was false, so disposing also closes the network stream
                    // before the exception reaches the caller.
                    ssl.Dispose();
                    throw;
                }
            }

            // The session's key is read here, so a session must already be set.
            ClientSession peer = new ProtocolSniffingConnection(stream, this.GetKeyBytes(), this.session.GetRegistKey(),
                ipAddress, this.MessageDispatcher, this.GetObjectProcessor());
            return peer;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            string error = null;
            // The license status is only consulted when checking is enabled. A non-null message
            // aborts before base initialization.
            if (this.LicenseCheckEnabled)
                error = LicenseValidator.GetInstance().GetStatusMessage();

            if (error != null)
                throw new Exception(string.Format(ResourceDecoder.ReadEmbeddedString(29448), error));

            base.Initialize();
        }

        #region StartReading/OnReadCompleted

        internal override void StartReading(ClientSession clientSession)
        {
            try
            {
                ProtocolSniffingConnection client = (ProtocolSniffingConnection)clientSession;
                // Reads into the free space after bytes already buffered, so a partial frame
                // carries over to the next read.
                client.GetStream().BeginRead(client.Buffer, client.BytesBuffered,
                    client.BytesRemaining, new AsyncCallback(OnReadCompleted), client);
            }
            catch (Exception ec)
            {
                // I/O and disposal errors mean the peer is gone and it is kicked; other errors are
                // only logged.
                if (ec is System.IO.IOException || ec is ObjectDisposedException)
                {
                    this.Kick(clientSession, AuditDetail.PassiveClosed);
                }
                else
                {
                    Logger.Log(ec, ResourceDecoder.ReadEmbeddedString(30776), ErrorLevel.High);
                }
            }
        }

        /// <summary>
        /// EndRead completed. 
        /// </summary>
        /// <param name="ar"></param>
        protected override void OnReadCompleted(IAsyncResult ar)
        {
            ProtocolSniffingConnection client = (ProtocolSniffingConnection)ar.AsyncState;
            // The callback can arrive after a kick, so a closed client is dropped without calling
            // EndRead.
            if (client.IsClosed())
                return;

            try
            {
                int num = client.GetStream().EndRead(ar);
                // A zero-byte read means the remote side closed the connection.
                if (num <= 0)
                {
                    this.Kick(client, AuditDetail.PassiveClosed);
                    return;
                }

                if (this.serverCertificate != null && !this.forceSsl && !client.HasReceivedData())
                {
                    // Example: a TLS handshake sent to a plain connection starts with a byte other
                    // than StartByte, so the address is tracked and the client kicked. If the
                    // address is already tracked, the data is processed as is.
                    if (client.Buffer[0] != ClientConnection.StartByte)
                    {
                        string address = client.GetRemoteEndPoint().Address.ToString();
                        if (!this.secureClientAddresses.IsTracked(address))
                        {
                            this.secureClientAddresses.Track(address);
                            this.Kick(client, AuditDetail.InvalidData);
                            return;
                        }
                    }
                }

                // The buffered count must advance before ReadFrame can see the new bytes.
                client.ConsumeBytes(num);
                this.OnDataReceived(client, client.Buffer);

                // Drains every complete frame in the buffer; ReadFrame returns null once no whole
                // frame remains.
                FramePacket frame = client.ReadFrame();
                while (frame != null)
                {
                    // The first frame of the wrong kind ends the connection, and any frames after
                    // it are left unhandled.
                    if (frame.GetHeader().GetMessageKind() != this.session.GetMessageKind())
                    {
                        ReadStatus status = ReadStatus.MessageKindMismatch;
                        this.Kick(client, AuditDetail.InvalidData);
                        Logger.Log(ResourceDecoder.ReadEmbeddedString(25746), string.Format(ResourceDecoder.ReadEmbeddedString(25774), client.GetRemoteEndPoint(), status), ResourceDecoder.ReadEmbeddedString(30936), ErrorLevel.Standard);
                        this.ReportReadFailure(client.GetRemoteEndPoint(), status);
                        return;
                    }

                    // In async mode, frames are posted to the client's own dispatcher; otherwise
                    // they are handled inline on this callback thread.
                    if (this.IsAsyncDispatch())
                    {
                        client.GetDispatcher().Touch();
                        client.GetDispatcher().Post(frame);
                    }
                    else
                    {
                        this.HandleFrame(client, frame);
                    }

                    frame = client.ReadFrame();
                }

                // Checked only after all buffered frames have been dispatched.
                if (client.Completed)
                {
                    this.Kick(client, AuditDetail.PassiveClosed);
                    return;
                }

                if (this.IsStopped || client.IsClosed())
                    return;

                // A full buffer that yields no complete frame can never progress, so it is treated
                // as overflow.
                if (client.IsBufferFull())
                {
                    this.Kick(client, AuditDetail.InvalidData);
                    Logger.Log(ResourceDecoder.ReadEmbeddedString(25746), string.Format(ResourceDecoder.ReadEmbeddedString(25774), client.GetRemoteEndPoint(), ReadStatus.BufferOverflow), ResourceDecoder.ReadEmbeddedString(30996), ErrorLevel.Standard);
                    this.ReportReadFailure(client.GetRemoteEndPoint(), ReadStatus.BufferOverflow);
                    return;
                }

                // When receiving is not allowed, no new read is issued, and the loop stops for
                // this client.
                if (!this.CanReceive(client))
                    return;

                client.GetStream().BeginRead(client.Buffer, client.BytesBuffered,
                    client.BytesRemaining, new AsyncCallback(OnReadCompleted), client);
            }
            catch (Exception ec)
            {
                if (ec is System.IO.IOException || ec is ObjectDisposedException)
                {
                    this.Kick(client, AuditDetail.PassiveClosed);
                }
                else
                {
                    Logger.Log(ec, ResourceDecoder.ReadEmbeddedString(30996), ErrorLevel.High);
                }
            }
        }
        #endregion

        #endregion
    }
}
