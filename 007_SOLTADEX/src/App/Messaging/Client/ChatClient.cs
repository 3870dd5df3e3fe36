/*
 * Client-side wrapper that builds request envelopes with a MessageSerializer, sends them through a
 * MessageSender and turns the replies into plain values such as round-trip times, endpoints,
 * online flags and logon results. Three delegate chains for login, logout and message callbacks
 * are updated lock-free by the Add and Remove methods and fired by the Raise methods.
 * SetTransport, SetChannel and SetMessageTypes must run before any request method, because each
 * one dereferences serializer, sender and messageTypes. The userName stored by SetUserName is
 * passed as the sender on every envelope, and it stays null until that call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SOLTADEX.Communication.Plus.Application.Basic;
using SOLTADEX.Communication.Basic;
using static ResourceStrings;
using ESBasic;
using System.Net;

namespace App.Messaging.Client
{
    internal class ChatClient : ChannelSpeedMonitor
    {
        /// <summary>
        /// Multicast delegate chains that change only through the matching Add and Remove methods;
        /// each one is null while it has no handlers.
        /// </summary>
        private CbGeneric loginHandlers;
        private CbGeneric logoutHandlers;
        private CbGeneric messageHandlers;
        /// <summary>
        /// Set to true only in SetUserName and never cleared in this class, so IsReady reports
        /// whether a user name has been supplied.
        /// </summary>
        private bool isReady;
        private string userName;
        private BasicMessageTypeRoom messageTypes;
        private MessageSerializer serializer;
        private MessageSender sender;

        internal void AddLoginHandler(CbGeneric handler)
        {
            // Lock-free update: read the chain, build a new combined delegate, then publish it
            // with CompareExchange only if the field still holds the value that was read.
            var current = loginHandlers;
            CbGeneric previous;
            do
            {
                previous = current;
                var combined = (CbGeneric)Delegate.Combine(previous, handler);
                // CompareExchange returns the value it found in the field, so a mismatch means
                // another thread changed the chain. For example, threads A and B both read null,
                // and A installs h1. B's exchange then returns h1, which is not null, so B retries
                // and combines h1 with h2 and keeps both. The casts to object force a reference
                // comparison instead of delegate value equality.
                current = Interlocked.CompareExchange(ref loginHandlers, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        internal void RemoveLoginHandler(CbGeneric handler)
        {
            var current = loginHandlers;
            CbGeneric previous;
            do
            {
                previous = current;
                // Delegate.Remove returns the chain unchanged if the handler is absent, and null
                // when the last handler is removed, so the field can go back to null.
                var remaining = (CbGeneric)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref loginHandlers, remaining,
                    previous);
            }
            while ((object)current != (object)previous);
        }
        /// <summary>
        /// Same compare-and-swap retry loop as AddLoginHandler, applied to logoutHandlers.
        /// </summary>
        public void AddLogoutHandler(CbGeneric handler)
        {

            var current = logoutHandlers;
            CbGeneric previous;
            do
            {
                previous = current;
                var combined = (CbGeneric)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref logoutHandlers, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        /// <summary>
        /// Same retry loop as RemoveLoginHandler, applied to logoutHandlers.
        /// </summary>
        public void RemoveLogoutHandler(CbGeneric handler)
        {

            var current = logoutHandlers;
            CbGeneric previous;
            do
            {
                previous = current;
                var remaining = (CbGeneric)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref logoutHandlers, remaining,
                    previous);
            }
            while ((object)current != (object)previous);
        }
        /// <summary>
        /// Same retry loop as AddLoginHandler, applied to messageHandlers.
        /// </summary>
        public void AddMessageHandler(CbGeneric handler)
        {

            var current = messageHandlers;
            CbGeneric previous;
            do
            {
                previous = current;
                var combined = (CbGeneric)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref messageHandlers, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        /// <summary>
        /// Same retry loop as RemoveLoginHandler, applied to messageHandlers.
        /// </summary>
        public void RemoveMessageHandler(CbGeneric handler)
        {

            var current = messageHandlers;
            CbGeneric previous;
            do
            {
                previous = current;
                var remaining = (CbGeneric)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref messageHandlers, remaining,
                    previous);
            }
            while ((object)current != (object)previous);
        }
        /// <summary>
        /// The handlers run synchronously on the calling thread, in the order they were added. If
        /// one handler throws, the rest of that chain does not run.
        /// </summary>
        internal void RaiseMessageHandlers()
        {
            if(loginHandlers!=null) loginHandlers();
            if(messageHandlers!=null) messageHandlers();
        }
        internal void RaiseLoginHandlers()
        {
            if(loginHandlers!=null) loginHandlers();
            if(logoutHandlers!=null) logoutHandlers();
        }
        public bool IsReady()
        {
            return isReady;
        }
        /// <summary>
        /// Storing the name is what marks the client ready; no other member sets isReady.
        /// </summary>
        public void SetUserName(string aa)
        {
            userName = aa;
            isReady = true;
        }
        public BasicMessageTypeRoom MessageTypes()
        {
            return messageTypes;
        }
        public void SetMessageTypes(BasicMessageTypeRoom types)
        {
            messageTypes = types;
        }
        public void SetTransport(MessageSerializer messageSerializer)
        {
            serializer = messageSerializer;
        }
        public void SetChannel(MessageSender messageSender)
        {
            sender = messageSender;
        }
        /// <summary>
        /// Measures wall-clock time from just before the envelope is built until Query returns the
        /// PingAck reply, so the time to serialize the request is included. The cast to int
        /// truncates the fraction, so 12.7 ms becomes 12.
        /// </summary>
        public int PingServer()
        {
            Envelope request;
            DateTime start = DateTime.Now;
            request = serializer.CreateMessage<InviteRequest>
                (userName, messageTypes.PingByServer, null);
            Envelope response = sender.Query
            (request, messageTypes.PingAck);
            TimeSpan elapsed = DateTime.Now - start;
            return (int)elapsed.TotalMilliseconds;
        }
        /// <summary>
        /// Same timing as PingServer, but the envelope is addressed to peerID and sent through
        /// TgxRk0rDlAN, which waits for a PingAck.
        /// </summary>
        public int PingPeer(string peerID)
        {
            DateTime start = DateTime.Now;
            Envelope request = serializer.CreateMessage<InviteRequest>(userName, messageTypes.PingByServer, null, peerID);
            Envelope response = sender.TgxRk0rDlAN(request, messageTypes.PingAck);
            TimeSpan elapsed = DateTime.Now - start;
            return (int)elapsed.TotalMilliseconds;
        }
        public int WaitForP2PChannel(string peerID)
        {
            // Fails fast when no P2P channel to the peer exists yet, instead of sending and
            // waiting for a reply that cannot arrive.
            bool channelMissing = !sender.IsP2PChannelExist(peerID);
            if (channelMissing)
            {
                throw new InvalidOperationException(string.Format(StringTable.jocHkRfkPeS(35524), peerID));
            }
            DateTime start = DateTime.Now;
            Envelope request = serializer.CreateMessage<InviteRequest>
                (userName, messageTypes.PingByP2PChannel, null, peerID);
            // Sent only over the P2P channel, without waiting in Send. The reply is collected
            // separately on the next step.
            sender.SendWithContext(request, ChannelMode.P2P, false, peerID, ActionTypeOnChannelIsBusy.Continue);
            // The reply is matched by both the PingAck type and the request's MessageID, so an
            // acknowledgment for a different ping is not taken as this one.
            Envelope response = sender.GetNotifier
            ().PickupResponse(messageTypes.PingAck, request.Header.MessageID);
            TimeSpan elapsed = DateTime.Now - start;
            return (int)elapsed.TotalMilliseconds;
        }
        public IPEndPoint GetMyIPEndPoint()
        {
            Envelope request;
            request = serializer.CreateMessage(userName, messageTypes.GetMyIPE);
            Envelope response = sender.Query(request, messageTypes.GetMyIPE);
            UserIpeResContract result = serializer.ParseBody<UserIpeResContract>
            (response);
            // Whitespace around the address text is trimmed before parsing, and the port is used
            // as returned.
            return new IPEndPoint(IPAddress.Parse(result.IP.Trim()), result.Port);
        }
        public IPEndPoint GetUserIPEndPoint(string userID)
        {
            Envelope request =
                serializer.CreateMessage<QueryIPEContract>(userName, messageTypes.GetUserIPE, new QueryIPEContract(userID));
            Envelope response = sender.Query(request, messageTypes.GetUserIPE);
            UserIpeResContract result = serializer.ParseBody<UserIpeResContract>(response);
            IPEndPoint endPoint = null;
            // A null IP in the reply yields a null endpoint, so callers get null rather than an
            // exception when the server reports no address.
            if (result.IP != null)
            {
                endPoint = new IPEndPoint(IPAddress.Parse(result.IP.Trim()), result.Port);
            }
            return endPoint;
        }
        public List<string> GetAllOnlineUsers()
        {
            Envelope request = serializer.CreateMessage
            (userName, messageTypes.GetAllOnlineUsers);
            Envelope response = sender.Query(request, messageTypes.GetAllOnlineUsers);
            ResUsersContract result = serializer.ParseBody<ResUsersContract>(response);
            return result.UserList;
        }
        public bool IsUserOnline(string userID)
        {
            Envelope request =
                serializer.CreateMessage<QueryOnlineContract>(userName, messageTypes.QueryOnline, new QueryOnlineContract(userID));
            Envelope response = sender.Query(request, messageTypes.QueryOnline);
            ResOnlineContract result = serializer.ParseBody<ResOnlineContract>(response);
            return result.Online;
        }
        public Dictionary<string, bool> IsUserOnline(List<string> userIDs)
        {
            // A null or empty list returns an empty dictionary without any server round trip.
            if (userIDs == null || userIDs.Count == 0)
            {
                return new Dictionary<string, bool>();
            }
            Envelope request = serializer.CreateMessage<List<string>>(userName,
                messageTypes.QueryOnlines
                , userIDs);
            Envelope response = sender.Query(request, messageTypes.QueryOnlines);
            Dictionary<string, bool> result = serializer.ParseBody<Dictionary<string, bool>>(response);
            return result;
        }
        public LogonFullResponse Logon(string userID, string password)
        {
            // The credentials are packed together with a value read from ClientIdentity, and
            // userName is still passed as the sender even though it may not be set yet.
            ReqLogonContract logonRequest = new ReqLogonContract(password, userID, ClientIdentity.VZRHOlSQwsy().ROTHON6oIyi);
            Envelope request = serializer.CreateMessage<ReqLogonContract>(userName, messageTypes.Logon, logonRequest);
            Envelope response = sender.Query(request, messageTypes.Logon);
            ResLogonContract result = serializer.ParseBody<ResLogonContract>(response);
            // This relies on ResLogonContract being assignable to LogonFullResponse; no fields are
            // copied here.
            LogonFullResponse fullResponse = result;
            return fullResponse;
        }
        public string QueryBeforeLogin(int queryType, string content)
        {
            QueryBeforeLoginContract query = new QueryBeforeLoginContract(){Content = content, QueryType = queryType};
            Envelope request = serializer.CreateMessage<QueryBeforeLoginContract>(userName, messageTypes.QueryBeforeLogin, query);
            Envelope response = sender.Query(request, messageTypes.QueryBeforeLogin);
            ResQueryBeforeLoginContract result = serializer.ParseBody<ResQueryBeforeLoginContract>(response);
            string answer = result.Response;
            return answer;
        }
        public void SendHeartBeat()
        {
            // The heartbeat is sent without waiting for a reply, and with Continue as the
            // busy-channel action.
            Envelope request = serializer.CreateMessage
            <InviteRequest>(userName,messageTypes.HeartBeat, null, StringTable.jocHkRfkPeS(28072), 0);
            sender.Send(request, false, ActionTypeOnChannelIsBusy.Continue);
        }
        public void KickOut(string targetUserID)
        {
            // A fire-and-forget message naming the target user; the method does not wait for or
            // check any response.
            Envelope request = serializer.CreateMessage<KickOutContract>(userName,
                messageTypes.KickOut
                , new KickOutContract(targetUserID), StringTable.jocHkRfkPeS(28072));
            sender.Send(request, false, ActionTypeOnChannelIsBusy.Continue);
        }
    }
}
