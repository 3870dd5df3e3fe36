/*
 * Tells a user's friends when that user connects or disconnects, and answers requests for friend
 * lists. SubscribeRoomEvents hooks the user manager's events. Each event either calls Notify
 * immediately with posting, or queues the user ID. When queued, the cycle engine drains the queue
 * in EngineAction and sends the notice. Notify checks that the user's online state still matches
 * the event, then looks up the friends and sends them a FriendNotify message. The message types,
 * user manager, message builder, channel and friend filter start unset, so their setters must run
 * before events or messages arrive.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ESBasic;
using ESBasic.ObjectManagement;
using ESBasic.Threading.Engines;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Server;
using SOLTADEX.Communication.Plus.Application.Friends;

namespace FriendNotify
{
  internal class FriendNotifier : IEngineActor, IFriendMessageHandler, IMessageProcessor
  {
    private AgileCycleEngine notifyEngine;
    private FriendFilter friendFilter;
    /// <summary>
    /// This stays false until SetFriendFilter receives a filter that is not a NullFriendFilter.
    /// Notify then sends to everyone the directory returns.
    /// </summary>
    private bool filterFriends = false;
    private FriendsMessageTypeRoom messageTypes = null;
    private IUserManager userManager = null;
    private IMessageBuilder messageBuilder = null;
    private IMessageSender channel = null;
    /// <summary>
    /// This is never null, because SetFriendDirectory replaces a null argument with a new
    /// DefaultFriendDirectory.
    /// </summary>
    private IFriendDirectory friendDirectory = new DefaultFriendDirectory();
    private bool friendNotifyEnabled = true;
    private bool useFriendNotifyThread = false;
    /// <summary>
    /// Each queue holds user IDs waiting for the notify thread and has a capacity of 10000.
    /// </summary>
    private CircleQueue<string> connectedQueue = new CircleQueue<string>(10000);
    private CircleQueue<string> disconnectedQueue = new CircleQueue<string>(10000);

    public FriendNotifier()
    {
      this.notifyEngine = new AgileCycleEngine(this);
      this.notifyEngine.DetectSpanInSecs = 0;
    }

    public FriendsMessageTypeRoom MessageTypes() => this.messageTypes;

    public void SetMessageTypes(FriendsMessageTypeRoom value) => this.messageTypes = value;

    public void SetRoomMembership(IUserManager value) => this.userManager = value;

    public void SetRouter(IMessageBuilder value) => this.messageBuilder = value;

    public IMessageSender Channel() => this.channel;

    public void SetChannel(IMessageSender value) => this.channel = value;

    public void SetFriendDirectory(IFriendDirectory value) => this.friendDirectory = value ?? new DefaultFriendDirectory();

    public void SetFriendFilter(FriendFilter value)
    {
      this.friendFilter = value;
      // A NullFriendFilter counts as no filter, so Notify skips the Filter call for it.
      this.filterFriends = !(this.friendFilter is NullFriendFilter);
    }

    public bool FriendNotifyEnabled
    {
      get => this.friendNotifyEnabled;
      set => this.friendNotifyEnabled = value;
    }

    public bool UseFriendNotifyThread
    {
      get => this.useFriendNotifyThread;
      set
      {
        // Setting the same value returns early, so the engine is never started or stopped twice in
        // a row.
        if (this.useFriendNotifyThread == value)
          return;
        // The queued mode can only be turned on while notifications are enabled; otherwise an
        // InvalidOperationException is thrown.
        if (value && !this.friendNotifyEnabled)
          throw new InvalidOperationException(TextDecoder.Decode("QwBhAG4AJwB0ACAAVQBzAGUAIABGAHIAaQBlAG4AZAAgAE4AbwB0AGkAZgB5ACAAVABoAHIAZQBhAGQAIABiAGUAYwBhAHUAcwBlACAARgByAGkAZQBuAGQATgBvAHQAaQBmAHkARQBuAGEAYgBsAGUAZAAgAGkAcwAgAGYAYQBsAHMAZQAuAA=="));
        this.useFriendNotifyThread = value;
        if (this.useFriendNotifyThread)
          this.notifyEngine.Start();
        else
          this.notifyEngine.Stop();
      }
    }

    /// <summary>
    /// Each call handles at most one user ID, and queued connections go before queued
    /// disconnections. When both queues are empty it sleeps 10 ms. Any exception is discarded and
    /// the method always returns true.
    /// </summary>
    public bool EngineAction()
    {
      try
      {
        string userID;
        if (this.connectedQueue.Count > 0)
        {
          userID = this.connectedQueue.Dequeue();
          this.Notify(false, userID, true);
        }
        else if (this.disconnectedQueue.Count > 0)
        {
          userID = this.disconnectedQueue.Dequeue();
          this.Notify(false, userID, false);
        }
        else
        {
          Thread.Sleep(10);
        }
      }
      catch
      {
      }
      return true;
    }

    private void Notify(bool post, string userID, bool online)
    {
      // Stale events are dropped. Example: a user connects and disconnects before the queue
      // drains, so by then the connect notice no longer matches IsUserOnline and is skipped.
      if (this.userManager.IsUserOnline(userID) != online)
        return;
      List<string> friends = this.friendDirectory.GetFriends(userID, null);
      List<string> receivers = friends;
      if (this.filterFriends)
        receivers = this.friendFilter.Filter(friends);
      ChannelMessage message = this.messageBuilder.CreateMessage<FriendNotifyContract>(TextDecoder.Decode("XwAwAA=="), this.messageTypes.FriendNotify, new FriendNotifyContract(userID, online), TextDecoder.Decode("KgA="));
      // post is true on the direct event path and false on the engine path, which uses
      // SendMessage.
      if (post)
        this.channel.PostMessage(message, (IEnumerable<string>) receivers, ActionTypeOnChannelIsBusy.Continue);
      else
        this.channel.SendMessage(message, (IEnumerable<string>) receivers, ActionTypeOnChannelIsBusy.Continue);
    }

    public void SubscribeRoomEvents()
    {
      this.userManager.SomeOneConnected += new CbGeneric<UserModel.UserInfo>(this.OnSomeOneConnected);
      this.userManager.SomeOneDisconnected += new CbGeneric<UserModel.UserInfo, DisconnectedType>(this.OnSomeOneDisconnected);
    }

    private void OnSomeOneDisconnected(UserModel.UserInfo user, DisconnectedType disconnectedType)
    {
      if (!this.friendNotifyEnabled)
        return;
      if (this.useFriendNotifyThread)
        this.disconnectedQueue.Enqueue(user.GetUserID());
      else
        this.Notify(true, user.GetUserID(), false);
    }

    private void OnSomeOneConnected(UserModel.UserInfo user)
    {
      if (!this.friendNotifyEnabled)
        return;
      if (this.useFriendNotifyThread)
        this.connectedQueue.Enqueue(user.GetUserID());
      else
        this.Notify(true, user.GetUserID(), true);
    }

    /// <summary>
    /// This claims every type in the message-type set, but ProcessMessage answers only GetFriends.
    /// </summary>
    public bool CanProcess(int messageType) => this.messageTypes.Contains(messageType);

    public ChannelMessage ProcessMessage(ChannelMessage message)
    {
      if (message.Header.MessageType != this.messageTypes.GetFriends)
        return null;
      ReqFriendsContract request = ((IMessageBuilderExtensions) this.messageBuilder).ParseContract<ReqFriendsContract>(message);
      List<string> friends = null;
      // JustOnline runs the friend list through friendFilter directly, even when filterFriends is
      // false.
      if (request.JustOnline)
        friends = this.friendFilter.Filter(this.friendDirectory.GetFriends(message.Header.UserID, request.Tag));
      else
        friends = this.friendDirectory.GetFriends(message.Header.UserID, request.Tag);
      ResFriendsContract response = new ResFriendsContract(friends);
      // The reply header is built from the request's header, pairing the response with the
      // request.
      IMessageHeaderBuilder header = this.messageBuilder.CreateResponseHeader(message.Header);
      return ((IMessageBuilderExtensions) this.messageBuilder).CreateMessage<ResFriendsContract>(header, response);
    }
  }
}
