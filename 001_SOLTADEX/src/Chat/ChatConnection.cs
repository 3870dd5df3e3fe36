using Auditing;
using DeviceSettings;
using ESBasic;
using Errors.Messages;
using FileTransfer;
using Formatting;
using GroupChannels;
using Groups;
using InformationHandling;
using Messaging.Sending;
using Registries;
using Security.UserVerification;
using SecurityLogging;
using System.Runtime.CompilerServices;
using TextSinks;
using UserList;

namespace Chat
{
    /// <summary>
    /// Extends ISecurityLogger, so every implementation must also meet that contract.
    /// </summary>
    internal interface ChatConnection : ISecurityLogger
    {
        [SpecialName]
        KeyFormatterBase GetConnectionState();

        /// <summary>
        /// The event's four arguments match the first SendMessage overload: string, int, byte[],
        /// string.
        /// </summary>
        event CbGeneric<string, int, byte[], string> MessageReceived;

        IDeviceSettings Advanced { get; }

        [SpecialName]
        void SetAdvancedSettings(IFileCatalog p0);

        [SpecialName]
        MessageFormat GetMessageFormat();

        [SpecialName]
        void SetMessageFormat(MessageFormat p0);

        [SpecialName]
        string GetHost();

        [SpecialName]
        void SetHost(string p0);

        [SpecialName]
        int GetTimeout();

        [SpecialName]
        void SetTimeout(int p0);

        [SpecialName]
        int GetRetryCount();

        [SpecialName]
        void SetRetryCount(int p0);

        [SpecialName]
        bool GetUseEncryption();

        [SpecialName]
        void SetUseEncryption(bool p0);

        [SpecialName]
        int GetBufferSize();

        [SpecialName]
        void SetBufferSize(int p0);

        [SpecialName]
        bool GetCompression();

        [SpecialName]
        void SetCompression(bool p0);

        [SpecialName]
        bool GetKeepAlive();

        [SpecialName]
        void SetKeepAlive(bool p0);

        /// <summary>
        /// MaxConnections and Priority can be read but not set through this contract.
        /// </summary>
        [SpecialName]
        int GetMaxConnections();

        [SpecialName]
        int GetPriority();

        /// <summary>
        /// Port is a plain read-only property, unlike the SpecialName Get/Set pairs around it.
        /// </summary>
        int Port { get; }

        [SpecialName]
        string GetLocalName();

        [SpecialName]
        AuditSink GetStatus();

        [SpecialName]
        ConnectionManager GetSessionInfo();

        [SpecialName]
        IStringSink GetProfile();

        [SpecialName]
        ResponseSender GetCredentials();

        [SpecialName]
        Registry GetRegistry();

        [SpecialName]
        IMessageProcessor GetDirectory();

        void SendMessage(string p0, int p1, byte[] p2, string p3);

        /// <summary>
        /// Same as the overload above plus a trailing int; change both together so they stay
        /// aligned with MessageReceived.
        /// </summary>
        void SendMessage(string p0, int p1, byte[] p2, string p3, int p4);

        [SpecialName]
        IUdpFileSender GetEventQueue();

        void Initialize(int p0, IInformationHandler p1);

        /// <summary>
        /// Adds an IUserVerifier to the two-argument form; both overloads take the same
        /// IInformationHandler.
        /// </summary>
        void Initialize(int p0, IInformationHandler p1, IUserVerifier p2);

        void Close();
    }
}
