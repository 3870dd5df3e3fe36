/*
 * Wraps client-side requests to a server in typed methods: pinging the server or a peer, looking
 * up endpoints and online users, logging on, pre-login queries, heartbeats and kick-outs. Each
 * request is built by the transport from the stored session id and a message type from
 * MessageTypes, then handed to the channel. Replies are parsed by the transport into contracts.
 * Transport, Channel and MessageTypes share no setup logic, so all three must be assigned before
 * any request method runs, or the first dereference throws NullReferenceException.
 */
namespace Plus.Client
{
  using ChannelRequests;
  using Channels2;
  using ESBasic;
  using gTPX5aTPU44IdsuP4j5;
  using Licensing.Core;
  using SOLTADEX.Communication.Basic;
  using SOLTADEX.Communication.Plus.Application.Basic;
  using Payloads2;
  using Peers;
  using Resources;
  using System;
  using System.Collections.Generic;
  using System.Net;
  using Transport5;

  internal class ChatClient : ChannelStatistics
  {
    /// <summary>
    /// True only after SetSessionId has run, even if it was given null; until then every request
    /// carries a null session id.
    /// </summary>
    private bool sessionIdSet;
    private string sessionId;
    private BasicMessageTypeRoom messageTypes;
    private ContractDispatcher transport;
    private ChannelSender channel;

    internal event CbGeneric Opened;

    public event CbGeneric Closed;

    public event CbGeneric Failed;

    public bool IsSessionIdSet => this.sessionIdSet;

    public void SetSessionId(string sessionId)
    {
      this.sessionId = sessionId;
      this.sessionIdSet = true;
    }

    public BasicMessageTypeRoom MessageTypes
    {
      get => this.messageTypes;
      set => this.messageTypes = value;
    }

    public ContractDispatcher Transport
    {
      set => this.transport = value;
    }

    public ChannelSender Channel
    {
      set => this.channel = value;
    }

    /// <summary>
    /// The result is the wall-clock time spent in the channel call, truncated to whole
    /// milliseconds, so 12.7 ms reports 12; the reply message itself is discarded.
    /// </summary>
    public int PingServer()
    {
      DateTime now1 = DateTime.Now;
      Message testMsg;
      testMsg = this.transport.CreateMessage<EmptyBody>(this.sessionId, this.messageTypes.PingByServer, null);
      this.channel.OvqxQL4lM4H(testMsg, new int?(this.messageTypes.PingAck));
      return (int) (DateTime.Now - now1).TotalMilliseconds;
    }

    /// <summary>
    /// Uses the PingByServer type plus the target userId, and a different channel call from
    /// PingServer; the result is timed the same way.
    /// </summary>
    public int PingPeer(string userId)
    {
      DateTime now = DateTime.Now;
      Message testMsg;
      testMsg = this.transport.CreateMessage<EmptyBody>(this.sessionId, this.messageTypes.PingByServer, null, userId);
      this.channel.CG0xQh7jolo(testMsg, new int?(this.messageTypes.PingAck));
      return (int) (DateTime.Now - now).TotalMilliseconds;
    }

    public int PingPeerViaP2P(string userId)
    {
      // Fails fast with InvalidOperationException when no P2P channel to this user exists, before
      // any timing starts.
      if (!this.channel.IsP2PChannelExist(userId))
        throw new InvalidOperationException(string.Format(ResourceDecoder.ReadEmbeddedString(17102), userId));
      DateTime now = DateTime.Now;
      Message testMsg;
      testMsg = this.transport.CreateMessage<EmptyBody>(this.sessionId, this.messageTypes.PingByP2PChannel, null, userId);
      // Sending and collecting the reply are separate steps here: PickupResponse is matched on the
      // PingAck type and this message's MessageID, and the timed span covers both steps.
      this.channel.SendWithContext(testMsg, ChannelPriority.P2PFirst, false, userId, ActionTypeOnChannelIsBusy.Continue);
      this.channel.GetNotifier().PickupResponse(this.messageTypes.PingAck, testMsg.Header.MessageID);
      TimeSpan timeSpan = DateTime.Now - now;
      return (int) timeSpan.TotalMilliseconds;
    }

    public IPEndPoint GetMyIpEndPoint()
    {
      Message testMsg;
      testMsg = this.transport.CreateMessage(this.sessionId, this.messageTypes.GetMyIPE);
      // The expected reply type equals the request type, unlike the ping methods, which expect
      // PingAck.
      Message msgRetrun = this.channel.OvqxQL4lM4H(testMsg, new int?(this.messageTypes.GetMyIPE));
      UserIpeResContract ipeResContract = this.transport.ParseBody<UserIpeResContract>(msgRetrun);
      // Trim strips surrounding whitespace before parsing; a null or malformed IP makes this
      // throw, because unlike GetUserIpEndPoint there is no null check.
      return new IPEndPoint(IPAddress.Parse(ipeResContract.IP.Trim()), ipeResContract.Port);
    }

    public IPEndPoint GetUserIpEndPoint(string userId)
    {
      Message testMsg;
      testMsg = this.transport.CreateMessage<QueryIPEContract>(this.sessionId, this.messageTypes.GetUserIPE, new QueryIPEContract(userId));
      Message msgRetrun = this.channel.OvqxQL4lM4H(testMsg, new int?(this.messageTypes.GetUserIPE));
      UserIpeResContract ipeResContract = this.transport.ParseBody<UserIpeResContract>(msgRetrun);
      // A null IP in the reply is returned as a null endpoint instead of an exception.
      if (ipeResContract.IP == null)
        return null;
      return new IPEndPoint(IPAddress.Parse(ipeResContract.IP.Trim()), ipeResContract.Port);
    }

    public List<string> GetAllOnlineUsers()
    {
      Message testMsg;
      testMsg = this.transport.CreateMessage(this.sessionId, this.messageTypes.GetAllOnlineUsers);
      Message msgRetrun = this.channel.OvqxQL4lM4H(testMsg, new int?(this.messageTypes.GetAllOnlineUsers));
      ResUsersContract resUsersContract = this.transport.ParseBody<ResUsersContract>(msgRetrun);
      return resUsersContract.UserList;
    }

    /// <summary>
    /// Sends one user id and returns only the Online flag of the parsed reply.
    /// </summary>
    public bool IsUserOnline(string str)
    {
      Message testMsg;
      testMsg = this.transport.CreateMessage<QueryOnlineContract>(this.sessionId, this.messageTypes.QueryOnline, new QueryOnlineContract(str));
      Message msgRetrun = this.channel.OvqxQL4lM4H(testMsg, new int?(this.messageTypes.QueryOnline));
      return this.transport.ParseBody<ResOnlineContract>(msgRetrun).Online;
    }

    public Dictionary<string, bool> IsUserOnline(List<string> userIds)
    {
      // Null or empty input returns an empty dictionary without sending anything.
      if (userIds == null || userIds.Count == 0)
        return new Dictionary<string, bool>();
      Message msgOut = this.transport.CreateMessage<List<string>>(this.sessionId, this.messageTypes.QueryOnlines, userIds);
      Message msgRetrun = this.channel.OvqxQL4lM4H(msgOut, new int?(this.messageTypes.QueryOnlines));
      // The reply body is parsed directly as the user-to-online map, so the returned keys come
      // from the server rather than from the input list.
      return this.transport.ParseBody<Dictionary<string, bool>>(msgRetrun);
    }

    public LogonFullResponse Logon(string userId, string password)
    {
      Message testMsg;
      // The request carries the password, the user id and the license code from LicenseValidator;
      // the parsed ResLogonContract is returned as the LogonFullResponse.
      testMsg = this.transport.CreateMessage<ReqLogonContract>(this.sessionId, this.messageTypes.Logon, new ReqLogonContract(password, userId, LicenseValidator.GetInstance().LicenseCode));
      Message msgRetrun = this.channel.OvqxQL4lM4H(testMsg, new int?(this.messageTypes.Logon));
      ResLogonContract resLogonContract = this.transport.ParseBody<ResLogonContract>(msgRetrun);
      return resLogonContract;
    }

    public string QueryBeforeLogin(
      int queryType,
      string content)
    {
      Message testMsg;
      testMsg = this.transport.CreateMessage<QueryBeforeLoginContract>(this.sessionId, this.messageTypes.QueryBeforeLogin, new QueryBeforeLoginContract()
      {
        Content = content,
        QueryType = queryType
      });
      // The reply is expected under the same QueryBeforeLogin type, and only its Response string
      // is returned.
      Message msgRetrun = this.channel.OvqxQL4lM4H(testMsg, new int?(this.messageTypes.QueryBeforeLogin));
      ResQueryBeforeLoginContract queryBeforeLoginContract = this.transport.ParseBody<ResQueryBeforeLoginContract>(msgRetrun);
      return queryBeforeLoginContract.Response;
    }

    public void SendHeartBeat()
    {
      Message testMsg;
      // Passes the embedded string 10772 and 0 as extra CreateMessage arguments; nothing is read
      // back after Send.
      testMsg = this.transport.CreateMessage<EmptyBody>(this.sessionId, this.messageTypes.HeartBeat, null, ResourceDecoder.ReadEmbeddedString(10772), 0);
      this.channel.Send(testMsg, false, ActionTypeOnChannelIsBusy.Continue);
    }

    public void KickOut(string userId)
    {
      Message testMsg;
      // Uses the same embedded string 10772 as SendHeartBeat; it is sent the same way, with no
      // reply parsed.
      testMsg = this.transport.CreateMessage<KickOutContract>(this.sessionId, this.messageTypes.KickOut, new KickOutContract(userId), ResourceDecoder.ReadEmbeddedString(10772));
      this.channel.Send(testMsg, false, ActionTypeOnChannelIsBusy.Continue);
    }

    /// <summary>
    /// Raises Opened before Closed; each is skipped when it has no subscribers, so the other still
    /// fires alone.
    /// </summary>
    internal void RaiseOpenedAndClosed()
    {
      if (this.Opened != null)
        this.Opened();
      if (this.Closed != null)
        this.Closed();
    }

    /// <summary>
    /// Same order as RaiseOpenedAndClosed, but ends with Failed instead of Closed.
    /// </summary>
    internal void RaiseOpenedAndFailed()
    {
      if (this.Opened != null)
        this.Opened();
      if (this.Failed != null)
        this.Failed();
    }
  }
}
