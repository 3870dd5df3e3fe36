/*
 * Tells a user's friends when that user connects or disconnects, and answers requests for a user's
 * friend list. The user-manager events wired by SubscribeUserEvents either notify friends at once
 * or, when UseFriendNotifyThread is on, push the user ID onto an online or offline queue.
 * EngineAction then drains those queues one item per call on the cycle engine. Both paths end in
 * NotifyFriends, which builds a friend-notify message through the contract host and hands it to
 * the message channel. UserManager, ContractHost, MessageChannel and FriendsRoom must be set
 * before events arrive or messages are processed.
 */
using ESBasic.Threading.Engines;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application.Friends;
using System;
using System.Threading;

internal class FriendNotifyService : NotifyServiceBase, IFriendNotifyHost, IEngineActor
{
    private AgileCycleEngine cycleEngine;
    private IOnlineFilter onlineFilter;
    private bool needFilter = false;
    private FriendsMessageTypeRoom friendsRoom = null;
    private IUserManager userManager = null;
    private IContractHost contractHost = null;
    private IMessageChannel messageChannel = null;
    /// <summary>
    /// Starts as the default provider, and the setter falls back to it when given null, so the
    /// field is never null.
    /// </summary>
    private IFriendProvider friendProvider = new DefaultFriendProvider();
    private bool friendNotifyEnabled = true;
    private bool useFriendNotifyThread = false;
    /// <summary>
    /// User IDs of connections waiting for the worker; EngineAction serves this queue before
    /// offlineQueue.
    /// </summary>
    private ESBasic.ObjectManagement.CircleQueue<string> onlineQueue = new ESBasic.ObjectManagement.CircleQueue<string>(0x2710);
    /// <summary>
    /// User IDs of disconnections waiting for the worker, served only when onlineQueue is empty.
    /// </summary>
    private ESBasic.ObjectManagement.CircleQueue<string> offlineQueue = new ESBasic.ObjectManagement.CircleQueue<string>(0x2710);

    public FriendNotifyService()
    {
        // The engine calls back into EngineAction on this instance. Only the UseFriendNotifyThread
        // setter starts and stops it.
        this.cycleEngine = new AgileCycleEngine(this);
        this.cycleEngine.DetectSpanInSecs = 0;
    }

    public FriendsMessageTypeRoom FriendsRoom
    {
        get
        {
            return this.friendsRoom;
        }
        set
        {
            this.friendsRoom = value;
        }
    }

    public IUserManager UserManager
    {
        set
        {
            this.userManager = value;
        }
    }

    public IContractHost ContractHost
    {
        set
        {
            this.contractHost = value;
        }
    }

    public IMessageChannel MessageChannel
    {
        get
        {
            return this.messageChannel;
        }
        set
        {
            this.messageChannel = value;
        }
    }

    public IFriendProvider FriendProvider
    {
        set
        {
            this.friendProvider = value ?? new DefaultFriendProvider();
        }
    }

    public IOnlineFilter OnlineFilter
    {
        set
        {
            this.onlineFilter = value;
            // Filtering in NotifyFriends is turned on for any value that is not a
            // NullOnlineFilter. Until this setter runs, needFilter stays false and friends are
            // notified unfiltered.
            this.needFilter = !(this.onlineFilter is NullOnlineFilter);
        }
    }

    public bool FriendNotifyEnabled
    {
        get
        {
            return this.friendNotifyEnabled;
        }
        set
        {
            this.friendNotifyEnabled = value;
        }
    }

    public bool UseFriendNotifyThread
    {
        get
        {
            return this.useFriendNotifyThread;
        }
        set
        {
            // Setting the current value again does nothing, so this setter never starts or stops
            // the engine twice.
            if (this.useFriendNotifyThread != value)
            {
                // The worker can only be switched on while notifications are enabled; switching it
                // off is always allowed.
                if (value && !this.friendNotifyEnabled)
                {
                    throw new InvalidOperationException(StringDecoder.Decode("QwBhAG4AJwB0ACAAVQBzAGUAIABGAHIAaQBlAG4AZAAgAE4AbwB0AGkAZgB5ACAAVABoAHIAZQBhAGQAIABiAGUAYwBhAHUAcwBlACAARgByAGkAZQBuAGQATgBvAHQAaQBmAHkARQBuAGEAYgBsAGUAZAAgAGkAcwAgAGYAYQBsAHMAZQAuAA=="));
                }
                this.useFriendNotifyThread = value;
                if (this.useFriendNotifyThread)
                {
                    this.cycleEngine.Start();
                }
                else
                {
                    this.cycleEngine.Stop();
                }
            }
        }
    }

    public bool CanProcess(int messageType)
    {
        // Requires FriendsRoom to be set; its Contains decides which message types this service
        // claims.
        return this.friendsRoom.Contains(messageType);
    }

    private void OnSomeOneConnected(UserSessionArgs session)
    {
        if (this.friendNotifyEnabled)
        {
            // With the worker on, the event thread only queues the ID. Otherwise friends are
            // notified on the event thread with post set to true.
            if (this.useFriendNotifyThread)
            {
                this.onlineQueue.Enqueue(session.GetUserID());
            }
            else
            {
                this.NotifyFriends(true, session.GetUserID(), true);
            }
        }
    }

    public void SubscribeUserEvents()
    {
        // Requires UserManager to be set first. Calling this twice would attach each handler twice
        // and notify friends twice per event.
        this.userManager.SomeOneConnected += new ESBasic.CbGeneric<UserSessionArgs>(this.OnSomeOneConnected);
        this.userManager.SomeOneDisconnected += new ESBasic.CbGeneric<UserSessionArgs, DisconnectReason>(this.OnSomeOneDisconnected);
    }

    public bool EngineAction()
    {
        // Any exception from a notification is swallowed, so the method still returns true after a
        // failing user.
        try
        {
            string str;
            // Each call handles at most one user, connections first. When both queues are empty it
            // sleeps 10 ms so an idle engine does not spin.
            if (this.onlineQueue.Count > 0)
            {
                str = this.onlineQueue.Dequeue();
                // Queued notifications pass post as false, unlike the in-line path.
                this.NotifyFriends(false, str, true);
            }
            else if (this.offlineQueue.Count > 0)
            {
                str = this.offlineQueue.Dequeue();
                this.NotifyFriends(false, str, false);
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

    public NetMessage ProcessMessage(NetMessage normalReq)
    {
        // Only the get-friends message type is answered; any other type yields null.
        if (normalReq.Header.MessageType == this.friendsRoom.GetFriends)
        {
            ReqFriendsContract req = this.contractHost.ParseContract<ReqFriendsContract>(normalReq);
            System.Collections.Generic.List<string> users = null;
            // JustOnline narrows the provider's list through the online filter. The request's Tag
            // is passed to the provider either way.
            if (req.JustOnline)
            {
                users = this.onlineFilter.FilterOnline(this.friendProvider.GetFriends(normalReq.Header.UserID, req.Tag));
            }
            else
            {
                users = this.friendProvider.GetFriends(normalReq.Header.UserID, req.Tag);
            }
            ResFriendsContract contractBody = new ResFriendsContract(users);
            ResponseTarget resInfo = this.contractHost.CreateResponseTarget(normalReq.Header);
            return this.contractHost.CreateMessage<ResFriendsContract>(resInfo, contractBody);
        }
        return null;
    }

    private void OnSomeOneDisconnected(UserSessionArgs session, DisconnectReason reason)
    {
        if (this.friendNotifyEnabled)
        {
            if (this.useFriendNotifyThread)
            {
                this.offlineQueue.Enqueue(session.GetUserID());
            }
            else
            {
                this.NotifyFriends(true, session.GetUserID(), false);
            }
        }
    }

    private void NotifyFriends(bool post, string userID, bool online)
    {
        // Skips the notice when the user's current state no longer matches the event. For example,
        // a queued connect for a user who has since disconnected is dropped.
        if (this.userManager.IsUserOnLine(userID) == online)
        {
            System.Collections.Generic.List<string> friends = this.friendProvider.GetFriends(userID, null);
            System.Collections.Generic.List<string> notifyUsers = friends;
            // Only the recipient list is filtered; the friend list itself is fetched with a null
            // tag.
            if (this.needFilter)
            {
                notifyUsers = this.onlineFilter.FilterOnline(friends);
            }
            NetMessage body = this.contractHost.CreateMessage<FriendNotifyContract>(StringDecoder.Decode("XwAwAA=="), this.friendsRoom.FriendNotify, new FriendNotifyContract(userID, online), StringDecoder.Decode("KgA="));
            // The in-line event path arrives here with post true and the worker with post false.
            if (post)
            {
                this.messageChannel.PostMessage(body, notifyUsers, ActionTypeOnChannelIsBusy.Continue);
            }
            else
            {
                this.messageChannel.SendMessage(body, notifyUsers, ActionTypeOnChannelIsBusy.Continue);
            }
        }
    }
}
