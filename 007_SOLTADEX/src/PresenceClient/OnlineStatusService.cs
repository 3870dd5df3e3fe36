/*
 * Client-side presence and diagnostics service that builds requests through a transport and sends
 * them over a channel. Most calls are blocking queries whose replies are parsed into contracts:
 * online checks, endpoint lookups, logon and pre-login queries. The ping methods instead time the
 * round trip, and heartbeat and kick-out messages are sent without waiting for a reply. Three
 * callback lists for connection and status notifications are updated by lock-free compare-and-swap
 * loops and fired by the two Raise methods. Initialize and the three setters must run before any
 * request method, because each request dereferences transport, channel and messageTypes and stamps
 * userID as the sender.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using App.Localization;
using ESBasic;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application.Basic;
namespace PresenceClient
{
    /// <summary>
    /// None of the request methods take a lock, so concurrent callers share one transport and
    /// channel with no coordination from this class.
    /// </summary>
    internal class OnlineStatusService: ChannelTrafficMonitor
    {
        /// <summary>
        /// Multicast callback list, where null means no subscriber; only the Add/Remove pair below
        /// writes it.
        /// </summary>
        private CbGeneric connectionEstablished;
        private CbGeneric connectionLost;
        private CbGeneric statusChanged;
        /// <summary>
        /// Set only by Initialize; nothing in this class clears it again.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Sender ID stamped on every outgoing message; null until Initialize runs.
        /// </summary>
        private string userID;
        /// <summary>
        /// Table of message-type codes; each request uses one entry for its outgoing type and one
        /// for the reply type it waits on.
        /// </summary>
        private BasicMessageTypeRoom messageTypes;
        private ChannelBase transport;
        private Channel channel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddConnectionEstablished(CbGeneric a)
        {
            CbGeneric cbGeneric;
            // Snapshot of the current list; the loop retries until no other thread has swapped the
            // field between this read and the exchange.
            CbGeneric cbGeneric2 = this.connectionEstablished;
            do
            {
                cbGeneric = cbGeneric2;
                // Combine returns a on its own when the snapshot is null, so the first subscriber
                // needs no special case.
                CbGeneric cbGeneric3 = (CbGeneric)Delegate.Combine(cbGeneric, a);
                // CompareExchange stores the new list only if the field still holds the snapshot
                // and always returns the prior value. If another thread changed the field first,
                // the returned value differs and the loop retries with it.
                cbGeneric2 = Interlocked.CompareExchange<CbGeneric>(ref this.connectionEstablished, cbGeneric3, cbGeneric);
            }
            while (cbGeneric2 != cbGeneric);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveConnectionEstablished(CbGeneric a)
        {
            CbGeneric cbGeneric;
            CbGeneric cbGeneric2 = this.connectionEstablished;
            do
            {
                cbGeneric = cbGeneric2;
                // Remove returns the list unchanged when a is not subscribed, and null when a was
                // the last handler, which the Raise methods treat as no subscribers.
                CbGeneric cbGeneric3 = (CbGeneric)Delegate.Remove(cbGeneric, a);
                cbGeneric2 = Interlocked.CompareExchange<CbGeneric>(ref this.connectionEstablished, cbGeneric3, cbGeneric);
            }
            while (cbGeneric2 != cbGeneric);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddConnectionLost(CbGeneric a)
        {
            CbGeneric cbGeneric;
            CbGeneric cbGeneric3 = this.connectionLost;
            do
            {
                cbGeneric = cbGeneric3;
                CbGeneric cbGeneric2 = (CbGeneric)Delegate.Combine(cbGeneric, a);
                cbGeneric3 = Interlocked.CompareExchange<CbGeneric>(ref this.connectionLost, cbGeneric2, cbGeneric);
            }
            while (cbGeneric3 != cbGeneric);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveConnectionLost(CbGeneric a)
        {
            CbGeneric cbGeneric;
            CbGeneric cbGeneric3 = this.connectionLost;
            do
            {
                cbGeneric = cbGeneric3;
                CbGeneric cbGeneric2 = (CbGeneric)Delegate.Remove(cbGeneric, a);
                cbGeneric3 = Interlocked.CompareExchange<CbGeneric>(ref this.connectionLost, cbGeneric2, cbGeneric);
            }
            while (cbGeneric3 != cbGeneric);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStatusChanged(CbGeneric a)
        {
            CbGeneric cbGeneric;
            CbGeneric cbGeneric3 = this.statusChanged;
            do
            {
                cbGeneric = cbGeneric3;
                CbGeneric cbGeneric2 = (CbGeneric)Delegate.Combine(cbGeneric, a);
                cbGeneric3 = Interlocked.CompareExchange<CbGeneric>(ref this.statusChanged, cbGeneric2, cbGeneric);
            }
            while (cbGeneric3 != cbGeneric);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveStatusChanged(CbGeneric a)
        {
            CbGeneric cbGeneric;
            CbGeneric cbGeneric3 = this.statusChanged;
            do
            {
                cbGeneric = cbGeneric3;
                CbGeneric cbGeneric2 = (CbGeneric)Delegate.Remove(cbGeneric, a);
                cbGeneric3 = Interlocked.CompareExchange<CbGeneric>(ref this.statusChanged, cbGeneric2, cbGeneric);
            }
            while (cbGeneric3 != cbGeneric);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInitialized()
        {
            return this.initialized;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string a)
        {
            // Only records the ID; unlike the setters below, it also flips the initialized flag.
            this.userID = a;
            this.initialized = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BasicMessageTypeRoom GetMessageTypes()
        {
            return this.messageTypes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMessageTypes(BasicMessageTypeRoom a)
        {
            this.messageTypes = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTransport(ChannelBase a)
        {
            this.transport = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetChannel(Channel a)
        {
            this.channel = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int MeasureServerPing()
        {
            // Wall-clock time around a blocking query. For example, a start at 10:00:00.000 and a
            // reply at 10:00:00.0427 give 42.7 ms, which the cast truncates to 42.
            DateTime now = DateTime.Now;
            Message request = this.transport.CreateMessage<GroupListRequest>(this.userID, this.messageTypes.PingByServer, null);
            // Blocks until a reply of type PingAck arrives for this request.
            Message response = this.channel.Query(request, new int?(this.messageTypes.PingAck));
            TimeSpan timeSpan = DateTime.Now - now;
            int totalMilliseconds = (int)timeSpan.TotalMilliseconds;
            return totalMilliseconds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int MeasurePeerPing(string destUserID)
        {
            DateTime dateTime = DateTime.Now;
            // Same message type as the server ping, but addressed to destUserID; the wait goes
            // through a different channel method.
            Message request = this.transport.CreateMessage<GroupListRequest>(this.userID, this.messageTypes.PingByServer, null, destUserID);
            Message response = this.channel.zRo0LVF0ria(request, new int?(this.messageTypes.PingAck));
            TimeSpan timeSpan = DateTime.Now - dateTime;
            int totalMilliseconds = (int)timeSpan.TotalMilliseconds;
            return totalMilliseconds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int MeasureP2PPing(string a)
        {
            // A P2P ping needs an existing direct channel to that user. Otherwise an
            // InvalidOperationException is thrown with a localized message formatted with the user
            // ID.
            if (!this.channel.IsP2PChannelExist(a))
            {
                throw new InvalidOperationException(string.Format(ResourceStringLoader.LoadResourceString(38650), a));
            }
            DateTime now = DateTime.Now;
            Message request = this.transport.CreateMessage<GroupListRequest>(this.userID, this.messageTypes.PingByP2PChannel, null, a);
            // Sent over the P2P route rather than as a query, so the reply has to be collected
            // separately below.
            this.channel.SendWithContext(request, SendOption.P2P, false, a, ActionTypeOnChannelIsBusy.Continue);
            // The reply is matched by type and by this request's message ID, so the request must
            // be sent before the pickup call.
            Message response = this.channel.GetNotifier().PickupResponse(this.messageTypes.PingAck, request.Header.MessageID);
            TimeSpan timeSpan = DateTime.Now - now;
            int totalMilliseconds = (int)timeSpan.TotalMilliseconds;
            return totalMilliseconds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IPEndPoint GetMyIPEndPoint()
        {
            // The reply is awaited under the same type code as the request.
            Message transferPacket = this.transport.CreateMessage(this.userID, this.messageTypes.GetMyIPE);
            Message transferPacket2 = this.channel.Query(transferPacket, new int?(this.messageTypes.GetMyIPE));
            UserIpeResContract userIpeResContract = this.transport.ParseBody<UserIpeResContract>(transferPacket2);
            // The address text is trimmed before parsing. IPAddress.Parse throws FormatException
            // on text that is not an address, and the IPEndPoint constructor rejects ports outside
            // 0 to 65535.
            return new IPEndPoint(IPAddress.Parse(userIpeResContract.IP.Trim()), userIpeResContract.Port);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IPEndPoint GetUserIPEndPoint(string a)
        {
            Message transferPacket = this.transport.CreateMessage<QueryIPEContract>(this.userID, this.messageTypes.GetUserIPE, new QueryIPEContract(a));
            Message transferPacket2 = this.channel.Query(transferPacket, new int?(this.messageTypes.GetUserIPE));
            UserIpeResContract userIpeResContract = this.transport.ParseBody<UserIpeResContract>(transferPacket2);
            IPEndPoint ipendPoint = null;
            // A null IP in the reply means no endpoint is known for that user, so null is returned
            // and callers must check for it.
            if (userIpeResContract.IP != null)
            {
                ipendPoint = new IPEndPoint(IPAddress.Parse(userIpeResContract.IP.Trim()), userIpeResContract.Port);
            }
            return ipendPoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetOnlineUsers()
        {
            Message transferPacket = this.transport.CreateMessage(this.userID, this.messageTypes.GetAllOnlineUsers);
            Message transferPacket2 = this.channel.Query(transferPacket, new int?(this.messageTypes.GetAllOnlineUsers));
            // Returns the list object parsed from the reply body as is.
            return this.transport.ParseBody<ResUsersContract>(transferPacket2).UserList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsUserOnline(string userName)
        {
            QueryOnlineContract queryOnlineContract = new QueryOnlineContract(userName);
            Message transferPacket = this.transport.CreateMessage<QueryOnlineContract>(this.userID, this.messageTypes.QueryOnline, queryOnlineContract);
            Message transferPacket2 = this.channel.Query(transferPacket, new int?(this.messageTypes.QueryOnline));
            return this.transport.ParseBody<ResOnlineContract>(transferPacket2).Online;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, bool> IsUserOnline(List<string> userNames)
        {
            // Null or empty input returns an empty dictionary without any network round trip.
            if (userNames == null || userNames.Count == 0)
            {
                return new Dictionary<string, bool>();
            }
            Message transferPacket = this.transport.CreateMessage<List<string>>(this.userID, this.messageTypes.QueryOnlines, userNames);
            Message transferPacket2 = this.channel.Query(transferPacket, new int?(this.messageTypes.QueryOnlines));
            // The reply body is a map from user name to online flag, parsed directly.
            return this.transport.ParseBody<Dictionary<string, bool>>(transferPacket2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LogonFullResponse LogonUser(string password, string loginName)
        {
            // The parameters arrive as password, loginName but are passed to the contract as
            // loginName, password.
            ReqLogonContract reqLogonContract = new ReqLogonContract(loginName, password, ClientInfoProvider.AZTOJcZj7Qv().dahOJ3hHAJf);
            Message transferPacket = this.transport.CreateMessage<ReqLogonContract>(this.userID, this.messageTypes.Logon, reqLogonContract);
            Message transferPacket2 = this.channel.Query(transferPacket, new int?(this.messageTypes.Logon));
            ResLogonContract resLogonContract = this.transport.ParseBody<ResLogonContract>(transferPacket2);
            // The parsed ResLogonContract is returned as the declared LogonFullResponse type.
            return resLogonContract;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string QueryPreLogin(int queryType, string content)
        {
            // The query type code and content are passed through untouched; their meaning is
            // defined by the server.
            QueryBeforeLoginContract queryBeforeLoginContract = new QueryBeforeLoginContract
            {
                Content = content,
                QueryType = queryType
            };
            Message transferPacket = this.transport.CreateMessage<QueryBeforeLoginContract>(this.userID, this.messageTypes.QueryBeforeLogin, queryBeforeLoginContract);
            Message transferPacket2 = this.channel.Query(transferPacket, new int?(this.messageTypes.QueryBeforeLogin));
            ResQueryBeforeLoginContract resQueryBeforeLoginContract = this.transport.ParseBody<ResQueryBeforeLoginContract>(transferPacket2);
            string response = resQueryBeforeLoginContract.Response;
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendHeartBeat()
        {
            // A fire-and-forget send with no reply awaited; the loaded resource string and 0 are
            // extra message arguments.
            Message transferPacket = this.transport.CreateMessage<GroupListRequest>(this.userID, this.messageTypes.HeartBeat, null, ResourceStringLoader.LoadResourceString(31190), 0);
            this.channel.Send(transferPacket, false, ActionTypeOnChannelIsBusy.Continue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KickOutUser(string targetUserID)
        {
            // The kick-out request names the target user in its body and is sent without waiting
            // for any acknowledgement.
            Message transferPacket = this.transport.CreateMessage<KickOutContract>(this.userID, this.messageTypes.KickOut, new KickOutContract(targetUserID), ResourceStringLoader.LoadResourceString(31190));
            this.channel.Send(transferPacket, false, ActionTypeOnChannelIsBusy.Continue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RaiseConnectionEvents()
        {
            // Fires connection-established and then connection-lost, in that order; each null
            // check skips a list with no subscribers.
            if (this.connectionEstablished != null)
            {
                this.connectionEstablished();
            }
            if (this.connectionLost != null)
            {
                this.connectionLost();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RaiseStatusEvents()
        {
            // Fires connection-established and then status-changed; connection-lost is not raised
            // here.
            if (this.connectionEstablished != null)
            {
                this.connectionEstablished();
            }
            if (this.statusChanged != null)
            {
                this.statusChanged();
            }
        }
    }
}
