using System;
using System.Net;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Server.UserManagement;

namespace App.Models
{
    /// <summary>
    /// Serializable covers every field. Anything stored in the object-typed fields, the tag
    /// included, must itself be serializable, or serialization throws.
    /// </summary>
    [Serializable]
    internal class PeerSession
    {
        private int port;
        private object userID;
        private object endPoint;
        private object address;
        private DateTime timestamp;
        private ClientType clientType;
        private object tag;

        public PeerSession() { }

        /// <summary>
        /// The port is passed apart from endPoint, so nothing here ties it to endPoint.Port.
        /// </summary>
        public PeerSession(string userID, IPEndPoint endPoint, int port, ClientType clientType, DateTime timestamp) { }

        public int GetPort() { return 0; }

        public void SetPort(int value) { }

        public string UserID
        {
            get { return null; }
            set { }
        }

        public IPEndPoint GetEndPoint() { return null; }

        public void SetEndPoint(IPEndPoint value) { }

        public P2PAddress GetAddress() { return null; }

        /// <summary>
        /// Inside the assembly the address can be written here. Outside callers can only use
        /// UpdateAddress.
        /// </summary>
        internal void SetAddress(P2PAddress value) { }

        public void UpdateAddress(P2PAddress value) { }

        public DateTime GetTimestamp() { return default(DateTime); }

        public void SetTimestamp(DateTime value) { }

        public ClientType GetClientType() { return default(ClientType); }

        public void SetClientType(ClientType value) { }

        public object GetTag() { return null; }

        /// <summary>
        /// Internal setter. Code outside the assembly goes through AttachTag.
        /// </summary>
        internal void SetTag(object value) { }

        public void AttachTag(object value) { }

        public override string ToString() { return null; }

        /// <summary>
        /// Runs once, before the first use of the type.
        /// </summary>
        static PeerSession()
        {
            InitializeDefaults();
        }

        internal static void ResetDefaults() { }

        internal static DateTime GetDefaultTimestamp() { return default(DateTime); }

        internal static void ValidateSession(object session) { }

        internal static bool IsExpired() { return true; }

        internal static bool IsConnected() { return true; }

        internal static void InitializeDefaults() { }
    }
}
