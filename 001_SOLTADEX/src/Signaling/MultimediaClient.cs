/*
 * Wraps one logged-on channel connection as a multimedia client that sends video, audio, device
 * commands, queries and notifies to users and groups, and dispatches what arrives to callbacks or
 * to the device command router. Any outgoing call aimed at the current user skips the network and
 * goes straight to a local callback or to the router. Traffic to another user goes directly when a
 * P2P channel exists, and otherwise goes with no destination user as a blob tagged with the real
 * target. Group traffic goes either through the group chat client or through the server. Incoming
 * data enters through HandleInformation and HandleQuery on the channel, and through
 * OnP2PInformationReceived and OnAudioFrameReceived on the group chat client. Configuration and
 * authorization are fetched once, at the end of the constructor.
 */
namespace Signaling
{
    using System;
    using Handling;
    using DeviceRouting;
    using ESBasic.Loggers;
    using InformationHandling;
    using Infrastructure;
    using SOLTADEX.Communication.Basic;
    using Resources;

    /// <summary>
    /// The ChannelClient receives this object as its information handler. The class bridges
    /// callers, the channel, the group chat client and the device command router, and the same info
    /// type numbers are used on the sending and the receiving side.
    /// </summary>
    internal class MultimediaClient :
        ClientBase,
        IInformationHandler
    {
        /// <summary>
        /// Read only by BroadcastVideoFrame and BroadcastAudioFrame. SendNotify always goes through
        /// the group chat client, whatever this flag holds.
        /// </summary>
        private bool broadcastViaServer;
        /// <summary>
        /// Gates every log line this class writes, including the exception log in ConnectDevice.
        /// Events and callbacks still fire when it is off.
        /// </summary>
        private bool loggingEnabled;
        private ESBasic.Loggers.IAgileLogger logger;
        /// <summary>
        /// Holds the information type numbers for every message this client sends or matches on.
        /// CanHandle answers from the same set.
        /// </summary>
        private SOLTADEX.Contracts.SOLTADEXInfoTypes infoTypes;
        /// <summary>
        /// Raises the disconnect, friend-offline and connection events, each under a name string.
        /// The frame, notify and message callbacks are instead invoked directly as delegates.
        /// </summary>
        private ESBasic.Helpers.EventSafeTrigger eventSafeTrigger;
        private Networking3.ChannelClient channelClient;
        private SOLTADEX.SOLTADEXConfiguration configuration;
        /// <summary>
        /// Takes the local side of device work: connects, commands, queries and disconnects aimed
        /// at the current user, those arriving from other users, chat group notifies and custom
        /// messages.
        /// </summary>
        private DeviceCommandRouter deviceCommandRouter;
        /// <summary>
        /// Each callback list from here down to friendOffline and the connection lists is changed
        /// through an add/remove pair that swaps the delegate atomically. whiteBoardWorkReceived
        /// uses plain += and -= instead.
        /// </summary>
        private ESBasic.CbGeneric<string, SOLTADEX.MultimediaDeviceType, short, byte, byte[]> videoFrameReceived;
        /// <summary>
        /// Filled by AddCustomMessageHandler. It is called with the sender ID and the raw audio
        /// frame bytes from self sends, direct AudioFrameData and group audio broadcasts.
        /// </summary>
        private ESBasic.CbGeneric<string, byte[]> audioFrameReceived;
        private ESBasic.CbGeneric<string, SOLTADEX.MultimediaDeviceType> disconnectNotified;
        /// <summary>
        /// Called for device notifies, both those broadcast by other group members and those raised
        /// locally by SendNotify with notifySelf set.
        /// </summary>
        private ESBasic.CbGeneric<string, SOLTADEX.MultimediaDeviceType, int, byte[]> notifyReceived;
        private ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> audioMessageReceived;
        /// <summary>
        /// Called with the group ID, total user count and completed user count taken from a
        /// CoursewareLoadedNotify broadcast.
        /// </summary>
        private ESBasic.CbGeneric<string, int, int> coursewareLoadedNotified;
        /// <summary>
        /// Filled by AddWhiteBoardWorkHandler. It receives the raw, undeserialized payload of a
        /// GetWhiteboardWork message together with its type number.
        /// </summary>
        private ESBasic.CbGeneric<string, int, byte[]> whiteBoardWorkReceived;
        private ESBasic.CbGeneric<MultimediaClient, string> friendOffline;
        private ESBasic.CbGeneric<MultimediaClient> connectionInterrupted;
        private ESBasic.CbGeneric<MultimediaClient> connectionRebuildSucceed;
        /// <summary>
        /// Set once in the constructor from the server's answer. No code here refreshes it after a
        /// reconnect.
        /// </summary>
        private SOLTADEX.Authorization authorization;
        /// <summary>
        /// Conference mode turns off the P2P attempt in ConnectDevice. GetChannelMode returns it
        /// unchanged.
        /// </summary>
        private SOLTADEX.Passive.ChannelMode channelMode;
        /// <summary>
        /// This flag is only stored: SetDisposed writes it and IsDisposed reads it. Close and
        /// CloseConnection leave it as it is.
        /// </summary>
        private bool disposed;
        private GroupMessaging.GroupChatClient groupChatClient;
        /// <summary>
        /// HandleInformation offers each incoming information message to this listener before any
        /// other check.
        /// </summary>
        private CoursewareTransferListeners.CoursewareTransferListener channelContext;
        /// <summary>
        /// Maps a device type to the sorted user IDs tracked for it. Inner sets are created on
        /// first touch by AddDeviceUser, RemoveDeviceUser or HasDeviceUser.
        /// </summary>
        private ESBasic.Collections.SortedArray<SOLTADEX.MultimediaDeviceType, ESBasic.Collections.SortedArray<System.String>> deviceUsers;

        /// <summary>
        /// Connects to the server and logs on (a refused logon throws), then asks the server for
        /// its configuration and this user's authorization. Broadcasts go through the server when
        /// broadcastViaServer is set, else through the group chat client.
        /// </summary>
        public MultimediaClient(bool broadcastViaServer, string userID, string password, string serverIP, int serverPort, DeviceCommandRouter deviceCommandRouter, SOLTADEX.Passive.ChannelMode channelMode, ESBasic.Loggers.IAgileLogger logger, bool loggingEnabled, bool autoReconnect, bool allowDiscardFrameWhenBroadcast, SOLTADEX.Passive.AdvancedOptions advanced)
        {
            this.broadcastViaServer = broadcastViaServer;
            this.deviceCommandRouter = deviceCommandRouter;
            this.channelMode = channelMode;
            this.logger = logger;
            this.loggingEnabled = loggingEnabled;
            this.infoTypes = new SOLTADEX.Contracts.SOLTADEXInfoTypes(SOLTADEX.Contracts.SOLTADEXInfoTypes.StartKey);
            this.eventSafeTrigger = new ESBasic.Helpers.EventSafeTrigger(logger, typeof(MultimediaClient).FullName);
            // Starts empty. Only the Add/Remove device user methods change it; connect and
            // disconnect traffic does not touch it.
            this.deviceUsers = new ESBasic.Collections.SortedArray<SOLTADEX.MultimediaDeviceType, ESBasic.Collections.SortedArray<string>>();
            // This object is passed as the information handler, so messages the channel delivers
            // reach HandleInformation and HandleQuery. The server endpoint is built from the given
            // IP and port.
            this.channelClient = new Networking3.ChannelClient(userID, password, new SOLTADEX.Communication.Basic.AgileIPE { IPAddress = serverIP, Port = serverPort }, autoReconnect, this, logger);
            // These are subscribed before Initialize, so connection events raised during start-up
            // or afterwards are forwarded to this class's own events.
            this.channelClient.ConnectionInterrupted += this.OnConnectionInterrupted;
            this.channelClient.ConnectionRebuildSucceed += this.OnConnectionRebuildSucceed;
            this.channelClient.FriendOffline += this.OnFriendOffline;
            // The group chat client shares this same channel. It is then set as the channel's
            // group information handler, so group traffic reaches it rather than
            // HandleInformation.
            this.groupChatClient = new GroupMessaging.GroupChatClient();
            this.groupChatClient.ChannelClient = this.channelClient;
            this.groupChatClient.GroupInfoTypes = new SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupInfoTypes(SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupInfoTypes.StartKey);
            this.channelClient.GroupInformationHandler = this.groupChatClient;
            this.channelContext = new CoursewareTransferListeners.CoursewareTransferListener();
            this.channelContext.SetTypes(new SOLTADEX.CoursewareTransfer.CoursewareTransferTypes());
            // Group broadcasts and group audio come back through these two handlers, which unwrap
            // them into the same callbacks that direct traffic uses.
            this.groupChatClient.BroadcastReceived += this.OnP2PInformationReceived;
            this.groupChatClient.AudioBroadcastReceived += this.OnAudioFrameReceived;
            // Initialization runs only after all the wiring above. The group chat client is
            // initialized after the channel it depends on, with this user's ID.
            this.channelClient.Initialize();
            this.groupChatClient.Initialize(userID);
            // Both queries run last, over the channel initialized just above, and block until the
            // answer arrives. An exception from either one escapes the constructor.
            this.configuration = this.RequestConfiguration();
            this.authorization = this.RequestAuthorization();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddVideoFrameReceived(ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]> value)
        {
            // Reads the current list, builds a combined copy and writes it back only if the field
            // still holds what was read. If another thread changed the field in between, the loop
            // retries with the newer value, so no subscription is lost.
            ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]> cbGeneric = this.videoFrameReceived;
            ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]> cbGeneric2 = (ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]>)System.Delegate.Combine(d, value);
                // CompareExchange returns the value it found in the field. The loop ends when that
                // value equals d, which means the swap took place.
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]>>(ref this.videoFrameReceived, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveVideoFrameReceived(ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]> value)
        {
            // Same retry loop as the add, using Delegate.Remove. Removing a handler that is not in
            // the list leaves the list unchanged, and removing the last handler leaves the field
            // null.
            ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]> cbGeneric = this.videoFrameReceived;
            ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]> cbGeneric2 = (ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]>)System.Delegate.Remove(d, value);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int16, System.Byte, System.Byte[]>>(ref this.videoFrameReceived, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        /// <summary>
        /// Subscribes to audio frames. The handler gets the sender's user ID and the frame bytes;
        /// the tag carried by group audio is dropped before this point.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddCustomMessageHandler(ESBasic.CbGeneric<System.String, System.Byte[]> value)
        {
            // Same compare-and-retry loop as the video add, applied to the audio frame list.
            ESBasic.CbGeneric<System.String, System.Byte[]> cbGeneric = this.audioFrameReceived;
            ESBasic.CbGeneric<System.String, System.Byte[]> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<System.String, System.Byte[]> cbGeneric2 = (ESBasic.CbGeneric<System.String, System.Byte[]>)System.Delegate.Combine(d, value);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, System.Byte[]>>(ref this.audioFrameReceived, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveCustomMessageHandler(ESBasic.CbGeneric<System.String, System.Byte[]> value)
        {
            // Same retry loop with Delegate.Remove. A handler that was never added leaves the list
            // as it is.
            ESBasic.CbGeneric<System.String, System.Byte[]> cbGeneric = this.audioFrameReceived;
            ESBasic.CbGeneric<System.String, System.Byte[]> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<System.String, System.Byte[]> cbGeneric2 = (ESBasic.CbGeneric<System.String, System.Byte[]>)System.Delegate.Remove(d, value);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, System.Byte[]>>(ref this.audioFrameReceived, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        /// <summary>
        /// Raised through the event trigger when another user's DisconnectNotify arrives, or when
        /// NotifyDeviceDisconnected targets the current user.
        /// </summary>
        public event ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType> DisconnectNotified
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                // The add and remove accessors below use the same lock-free retry loop as the
                // explicit Add/Remove methods.
                ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType> cbGeneric = this.disconnectNotified;
                ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType> d;
                do
                {
                    d = cbGeneric;
                    ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType> cbGeneric2 = (ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType>)System.Delegate.Combine(d, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType>>(ref this.disconnectNotified, cbGeneric2, d);
                }
                while ((object)cbGeneric != d);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType> cbGeneric = this.disconnectNotified;
                ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType> d;
                do
                {
                    d = cbGeneric;
                    ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType> cbGeneric2 = (ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType>)System.Delegate.Remove(d, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType>>(ref this.disconnectNotified, cbGeneric2, d);
                }
                while ((object)cbGeneric != d);
            }

        }

        /// <summary>
        /// Handlers get device notifies, with the sender, device type, notify type and content.
        /// Device commands do not come here; they go to the device command router.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddDeviceCommandHandler(ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]> value)
        {
            // Same compare-and-retry combine as the other callback lists.
            ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]> cbGeneric = this.notifyReceived;
            ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]> cbGeneric2 = (ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]>)System.Delegate.Combine(d, value);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]>>(ref this.notifyReceived, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveDeviceCommandHandler(ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]> value)
        {
            ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]> cbGeneric = this.notifyReceived;
            ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]> cbGeneric2 = (ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]>)System.Delegate.Remove(d, value);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, SOLTADEX.MultimediaDeviceType, System.Int32, System.Byte[]>>(ref this.notifyReceived, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        /// <summary>
        /// Handlers get AudioMessage objects. These are either deserialized from incoming
        /// AudioMessage traffic or passed straight through when SendAudioMessage targets the
        /// current user.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddAudioMessageHandler(ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> value)
        {
            ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> cbGeneric = this.audioMessageReceived;
            ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> cbGeneric2 = (ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage>)System.Delegate.Combine(d, value);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage>>(ref this.audioMessageReceived, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveAudioMessageHandler(ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> value)
        {
            ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> cbGeneric = this.audioMessageReceived;
            ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage> cbGeneric2 = (ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage>)System.Delegate.Remove(d, value);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<SOLTADEX.Passive.ShortMessages.AudioMessage>>(ref this.audioMessageReceived, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        /// <summary>
        /// Handlers get the group ID, total user count and completed user count from a
        /// CoursewareLoadedNotify received through the group chat client.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AddCoursewareProgressHandler(ESBasic.CbGeneric<System.String, System.Int32, System.Int32> value)
        {
            ESBasic.CbGeneric<System.String, System.Int32, System.Int32> cbGeneric = this.coursewareLoadedNotified;
            ESBasic.CbGeneric<System.String, System.Int32, System.Int32> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<System.String, System.Int32, System.Int32> cbGeneric2 = (ESBasic.CbGeneric<System.String, System.Int32, System.Int32>)System.Delegate.Combine(d, value);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, System.Int32, System.Int32>>(ref this.coursewareLoadedNotified, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveCoursewareProgressHandler(ESBasic.CbGeneric<System.String, System.Int32, System.Int32> value)
        {
            ESBasic.CbGeneric<System.String, System.Int32, System.Int32> cbGeneric = this.coursewareLoadedNotified;
            ESBasic.CbGeneric<System.String, System.Int32, System.Int32> d;
            do
            {
                d = cbGeneric;
                ESBasic.CbGeneric<System.String, System.Int32, System.Int32> cbGeneric2 = (ESBasic.CbGeneric<System.String, System.Int32, System.Int32>)System.Delegate.Remove(d, value);
                cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<System.String, System.Int32, System.Int32>>(ref this.coursewareLoadedNotified, cbGeneric2, d);
            }
            while ((object)cbGeneric != d);
        }

        /// <summary>
        /// Raised when the channel reports that a friend went offline. The arguments are this
        /// client and the friend's ID.
        /// </summary>
        public event ESBasic.CbGeneric<MultimediaClient, System.String> FriendOffline
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                ESBasic.CbGeneric<MultimediaClient, System.String> cbGeneric = this.friendOffline;
                ESBasic.CbGeneric<MultimediaClient, System.String> d;
                do
                {
                    d = cbGeneric;
                    ESBasic.CbGeneric<MultimediaClient, System.String> cbGeneric2 = (ESBasic.CbGeneric<MultimediaClient, System.String>)System.Delegate.Combine(d, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<MultimediaClient, System.String>>(ref this.friendOffline, cbGeneric2, d);
                }
                while ((object)cbGeneric != d);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                ESBasic.CbGeneric<MultimediaClient, System.String> cbGeneric = this.friendOffline;
                ESBasic.CbGeneric<MultimediaClient, System.String> d;
                do
                {
                    d = cbGeneric;
                    ESBasic.CbGeneric<MultimediaClient, System.String> cbGeneric2 = (ESBasic.CbGeneric<MultimediaClient, System.String>)System.Delegate.Remove(d, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<MultimediaClient, System.String>>(ref this.friendOffline, cbGeneric2, d);
                }
                while ((object)cbGeneric != d);
            }

        }

        /// <summary>
        /// Raised through the trigger when the channel reports that the connection dropped. It
        /// fires before the matching log line is written.
        /// </summary>
        public event ESBasic.CbGeneric<MultimediaClient> ConnectionInterrupted
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                ESBasic.CbGeneric<MultimediaClient> cbGeneric = this.connectionInterrupted;
                ESBasic.CbGeneric<MultimediaClient> d;
                do
                {
                    d = cbGeneric;
                    ESBasic.CbGeneric<MultimediaClient> cbGeneric2 = (ESBasic.CbGeneric<MultimediaClient>)System.Delegate.Combine(d, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<MultimediaClient>>(ref this.connectionInterrupted, cbGeneric2, d);
                }
                while ((object)cbGeneric != d);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                ESBasic.CbGeneric<MultimediaClient> cbGeneric = this.connectionInterrupted;
                ESBasic.CbGeneric<MultimediaClient> d;
                do
                {
                    d = cbGeneric;
                    ESBasic.CbGeneric<MultimediaClient> cbGeneric2 = (ESBasic.CbGeneric<MultimediaClient>)System.Delegate.Remove(d, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<MultimediaClient>>(ref this.connectionInterrupted, cbGeneric2, d);
                }
                while ((object)cbGeneric != d);
            }

        }

        /// <summary>
        /// Raised after the channel rebuilds the connection. The logon response is not passed on to
        /// handlers.
        /// </summary>
        public event ESBasic.CbGeneric<MultimediaClient> ConnectionRebuildSucceed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                ESBasic.CbGeneric<MultimediaClient> cbGeneric = this.connectionRebuildSucceed;
                ESBasic.CbGeneric<MultimediaClient> d;
                do
                {
                    d = cbGeneric;
                    ESBasic.CbGeneric<MultimediaClient> cbGeneric2 = (ESBasic.CbGeneric<MultimediaClient>)System.Delegate.Combine(d, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<MultimediaClient>>(ref this.connectionRebuildSucceed, cbGeneric2, d);
                }
                while ((object)cbGeneric != d);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                ESBasic.CbGeneric<MultimediaClient> cbGeneric = this.connectionRebuildSucceed;
                ESBasic.CbGeneric<MultimediaClient> d;
                do
                {
                    d = cbGeneric;
                    ESBasic.CbGeneric<MultimediaClient> cbGeneric2 = (ESBasic.CbGeneric<MultimediaClient>)System.Delegate.Remove(d, value);
                    cbGeneric = System.Threading.Interlocked.CompareExchange<ESBasic.CbGeneric<MultimediaClient>>(ref this.connectionRebuildSucceed, cbGeneric2, d);
                }
                while ((object)cbGeneric != d);
            }

        }

        /// <summary>
        /// Reads the channel's state live on every call. IsServerConnected returns the same value.
        /// </summary>
        public bool Connected
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.channelClient.Connected;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public SOLTADEX.Authorization GetAuthorization()
        {
            // Returns the value fetched once during construction. It is not refreshed after a
            // reconnect.
            return this.authorization;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public System.String GetCurrentUserID()
        {
            return this.channelClient.CurrentUserID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public Networking3.ChannelClient GetChannelClient()
        {
            return this.channelClient;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public SOLTADEX.Contracts.SOLTADEXInfoTypes GetInfoTypes()
        {
            return this.infoTypes;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public SOLTADEX.Communication.Basic.AgileIPE GetIpEndPoint()
        {
            // Asks the channel for its endpoint on each call. The connection log lines use the
            // same value.
            return this.channelClient.GetServerEndPoint();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public SOLTADEX.Passive.ChannelMode GetChannelMode()
        {
            return this.channelMode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public System.Boolean IsDisposed()
        {
            return this.disposed;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetDisposed(bool value)
        {
            this.disposed = value;
        }

        /// <summary>
        /// Hears the courseware transfer information the server sends (a file it does not have).
        /// </summary>
        internal CoursewareTransferListeners.CoursewareTransferListener GetChannelContext()
        {
            return this.channelContext;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        internal ClientFramework.BroadcasterBase GetBroadcaster()
        {
            // Hands out the group chat client, typed as its broadcaster base.
            return this.groupChatClient;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsSystemTokenValid(System.String token)
        {
            // Compares with ordinal string equality against the token in the configuration fetched
            // at construction. A null token matches only a null configured token.
            return this.configuration.SystemToken == token;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LogChannelOpened(ChannelModel.ChannelInfo channel)
        {
            if (this.loggingEnabled)
            {
                // The third format argument picks one of two labels, depending on whether the
                // channel's mode is zero. The first two arguments are the destination user and the
                // channel address.
                System.String log = System.String.Format(ResourceDecoder.ReadEmbeddedString(0xd14), channel.DestUserID, channel.GetAddress(), channel.GetMode() == 0 ? ResourceDecoder.ReadEmbeddedString(0xdbe) : ResourceDecoder.ReadEmbeddedString(0xdb4));
                this.logger.LogWithTime(log);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LogChannelClosed(ChannelModel.ChannelInfo channel)
        {
            if (this.loggingEnabled)
            {
                // Takes the same format arguments as the opened log, using a different format
                // string.
                var log = System.String.Format(ResourceDecoder.ReadEmbeddedString(0xdc8), channel.DestUserID, channel.GetAddress(), channel.GetMode() == 0 ? ResourceDecoder.ReadEmbeddedString(0xdbe) : ResourceDecoder.ReadEmbeddedString(0xdb4));
                this.logger.LogWithTime(log);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAudioFrameReceived(string sourceUserID, string tag, byte[] data)
        {
            // Group audio arrives here with a tag. Handlers see only the sender and the frame
            // bytes, which matches what direct audio gives them.
            if (this.audioFrameReceived != null)
            {
                this.audioFrameReceived(sourceUserID, data);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnP2PInformationReceived(string sourceUserID, string tag, int informationType, byte[] info)
        {
            // Only a BroadcastNotify with a listener is deserialized. Without a listener it falls
            // through to the later checks, which do not match it, and it is dropped.
            if (informationType == this.infoTypes.BroadcastNotify && this.notifyReceived != null)
            {
                SOLTADEX.Contracts.NotifyContract notify = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.NotifyContract>(info, 0);
                this.notifyReceived(sourceUserID, notify.MultimediaDeviceType, notify.NotifyType, notify.Content);
                return;
            }

            // Group-broadcast video uses the same VideoFrameData type and contract as direct P2P
            // video, so both reach videoFrameReceived in the same shape.
            if (informationType == this.infoTypes.VideoFrameData)
            {
                if (this.videoFrameReceived != null)
                {
                    SOLTADEX.Contracts.VideoFrameContract frame = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.VideoFrameContract>(info, 0);
                    this.videoFrameReceived(sourceUserID, frame.MultimediaDeviceType, frame.FrameIndex, frame.VideoQuality, frame.FrameData);
                }

                return;
            }

            // Any other information type from a group broadcast matches none of these checks and
            // is ignored.
            if (informationType == this.infoTypes.CoursewareLoadedNotify)
            {
                // This payload is deserialized even when no handler is attached, so a malformed
                // payload still throws here.
                SOLTADEX.Contracts.CoursewareLoadedNotifyContract cw = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.CoursewareLoadedNotifyContract>(info, 0);
                if (this.coursewareLoadedNotified != null)
                {
                    this.coursewareLoadedNotified(cw.GroupID, cw.TotalUserCount, cw.CompletedUserCount);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnConnectionRebuildSucceed(SOLTADEX.Communication.Plus.Application.Basic.LogonResponse response)
        {
            // The event is raised first, and the log line with the endpoint and user ID is written
            // after it.
            this.eventSafeTrigger.Action<MultimediaClient>(ResourceDecoder.ReadEmbeddedString(0xe68), this.connectionRebuildSucceed, this);
            if (this.loggingEnabled)
            {
                string log = System.String.Format(ResourceDecoder.ReadEmbeddedString(0xe9c), this.GetIpEndPoint().ToString(), this.GetCurrentUserID());
                this.logger.LogWithTime(log);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnConnectionInterrupted()
        {
            // Same order as a rebuild: the event is raised, then the log line is written when
            // logging is on.
            this.eventSafeTrigger.Action<MultimediaClient>(ResourceDecoder.ReadEmbeddedString(0xf3c), this.connectionInterrupted, this);
            if (this.loggingEnabled)
            {
                var log = System.String.Format(ResourceDecoder.ReadEmbeddedString(0xf6a), this.GetIpEndPoint().ToString(), this.GetCurrentUserID());
                this.logger.LogWithTime(log);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFriendOffline(System.String friendID)
        {
            // Forwards the friend's ID with this client as the sender. No log line is written for
            // it.
            this.eventSafeTrigger.Action<MultimediaClient, System.String>(ResourceDecoder.ReadEmbeddedString(0x1002), this.friendOffline, this, friendID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanHandle(int informationType)
        {
            // Answers from this client's info type set alone.
            return this.infoTypes.Contains(informationType);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SOLTADEX.Authorization RequestAuthorization()
        {
            // Sends a query with no payload and blocks for the answer. The reply is read as an
            // AuthorizationContract, and only its Authorization is kept.
            byte[] response = this.channelClient.GetMessenger().Query(this.infoTypes.GetAuthorization, null);
            SOLTADEX.Contracts.AuthorizationContract contract = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.AuthorizationContract>(response, 0);
            var result = contract.Authorization;
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SOLTADEX.SOLTADEXConfiguration RequestConfiguration()
        {
            // The configuration contract is returned as SOLTADEXConfiguration. The cast relies on the
            // contract type deriving from or converting to the configuration type.
            byte[] response = this.channelClient.GetMessenger().Query(this.infoTypes.GetConfiguration, null);
            return ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.SOLTADEXConfigurationContract>(response, 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CloseConnection(System.Boolean value)
        {
            // Passes the flag through to the channel unchanged. The disposed flag is not touched.
            this.channelClient.CloseConnection(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Close()
        {
            this.channelClient.Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Boolean IsServerConnected()
        {
            return this.channelClient.Connected;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Boolean IsUserOnline2(System.String userID)
        {
            // Asks the channel's user status service on each call; nothing is cached here.
            return this.channelClient.GetUserStatusService().IsUserOnline(userID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.List<System.String> GetDeviceUsers(SOLTADEX.MultimediaDeviceType deviceType)
        {
            // An unknown device type yields a new empty list. Unlike the other device-user
            // methods, this one adds no map entry.
            if (!this.deviceUsers.ContainsKey(deviceType))
            {
                return new System.Collections.Generic.List<System.String>();
            }

            System.Collections.Generic.List<System.String> list = this.deviceUsers[deviceType].GetAll();
            return list;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddDeviceUser(SOLTADEX.MultimediaDeviceType deviceType, System.String userID)
        {
            if (!this.deviceUsers.ContainsKey(deviceType))
            {
                // The inner set for a device type is created on first use.
                this.deviceUsers.Add(deviceType, new ESBasic.Collections.SortedArray<string>());
            }

            this.deviceUsers[deviceType].Add(userID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveDeviceUser(SOLTADEX.MultimediaDeviceType deviceType, System.String userID)
        {
            // An empty set is also created for an unknown type before removing. Removing from a
            // device type never touched before therefore leaves an empty entry behind.
            if (!this.deviceUsers.ContainsKey(deviceType))
            {
                this.deviceUsers.Add(deviceType, new ESBasic.Collections.SortedArray<string>());
            }

            this.deviceUsers[deviceType].Remove(userID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasDeviceUser(SOLTADEX.MultimediaDeviceType deviceType, System.String userID)
        {
            // Even a read creates an empty set for an unseen device type. Queries thus grow the
            // map by at most one entry per new type.
            if (!this.deviceUsers.ContainsKey(deviceType))
            {
                this.deviceUsers.Add(deviceType, new ESBasic.Collections.SortedArray<string>());
            }

            return this.deviceUsers[deviceType].Contains(userID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsAnyDeviceUser(System.String userID)
        {
            // Checks Camera, Desktop, Microphone and WhiteBoard in that order and stops at the
            // first hit. Each check can create an empty entry for its type, and no other device
            // type is looked at.
            if (this.HasDeviceUser(SOLTADEX.MultimediaDeviceType.Camera, userID))
            {
                return true;
            }

            if (this.HasDeviceUser(SOLTADEX.MultimediaDeviceType.Desktop, userID))
            {
                return true;
            }

            if (this.HasDeviceUser(SOLTADEX.MultimediaDeviceType.Microphone, userID))
            {
                return true;
            }

            if (this.HasDeviceUser(SOLTADEX.MultimediaDeviceType.WhiteBoard, userID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks destUserID to open deviceType for this user and returns the outcome. Every failure
        /// is turned into a ConnectResult rather than thrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SOLTADEX.Passive.ConnectResult ConnectDevice(string destUserID, SOLTADEX.MultimediaDeviceType deviceType, int timeoutInSecs)
        {
            SOLTADEX.Passive.ConnectResult result;
            try
            {
                // A connect to one's own device goes straight to the local router. It skips the
                // online wait, the P2P attempt and the SessionBuilt message.
                if (destUserID == this.GetCurrentUserID())
                {
                    return this.deviceCommandRouter.RequestDeviceConnect(this.GetCurrentUserID(), deviceType);
                }

                bool online = true;
                if (destUserID != this.GetCurrentUserID())
                {
                    online = this.channelClient.GetUserStatusService().IsUserOnline(destUserID);
                }

                // Polls presence every 500 ms. A timeoutInSecs of 5 gives 5*1000/500 = 10 polls,
                // about 5 seconds. With 0 or a negative value, an offline user returns
                // TargetUserOffline at once. Above about 2147483 seconds the product overflows
                // int.
                int interval = 500;
                int remaining = timeoutInSecs * 1000 / interval;
                while (!online)
                {
                    if (remaining <= 0)
                    {
                        return SOLTADEX.Passive.ConnectResult.TargetUserOffline;
                    }

                    remaining--;
                    System.Threading.Thread.Sleep(interval);
                    online = this.channelClient.GetUserStatusService().IsUserOnline(destUserID);
                }

                // P2P is tried only outside Conference mode and never for WhiteBoard. The request
                // below goes out whether or not a P2P channel was set up.
                if (destUserID != this.GetCurrentUserID() && this.channelMode != SOLTADEX.Passive.ChannelMode.Conference && deviceType != SOLTADEX.MultimediaDeviceType.WhiteBoard)
                {
                    this.channelClient.GetP2PController().TryP2PConnect(destUserID);
                }

                byte[] request = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.DeviceTypeContract>(new SOLTADEX.Contracts.DeviceTypeContract(deviceType));
                // Blocks for the target's answer. On that side, HandleQuery produces it from its
                // router's RequestDeviceConnect, naming this user as the requester.
                byte[] response = this.channelClient.GetMessenger().Query(destUserID, this.infoTypes.Connect, request);
                SOLTADEX.Passive.ConnectResult connectResult = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Passive.ConnectResult>(response, 0);
                // Only a successful connect is followed by a SessionBuilt message, which names the
                // target and is sent with no destination user.
                if (connectResult == SOLTADEX.Passive.ConnectResult.Succeed)
                {
                    SOLTADEX.Contracts.SessionBuiltContract sessionBuilt = new SOLTADEX.Contracts.SessionBuiltContract(destUserID);
                    this.channelClient.GetMessenger().Send(this.infoTypes.SessionBuilt, ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.SessionBuiltContract>(sessionBuilt));
                }

                result = connectResult;
            }
            catch (System.Exception e)
            {
                if (this.loggingEnabled)
                {
                    this.logger.Log(e, string.Format(ResourceDecoder.ReadEmbeddedString(0x1020), destUserID, deviceType), ErrorLevel.Standard);
                }

                // A TimeoutException maps to Timeout, whether it comes from the query or the self
                // path. Every other exception maps to ExceptionOccured. Both are logged first when
                // logging is enabled.
                if (e is TimeoutException)
                {
                    return SOLTADEX.Passive.ConnectResult.Timeout;
                }

                result = SOLTADEX.Passive.ConnectResult.ExceptionOccured;
            }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DisconnectDevice(string destUserID, SOLTADEX.MultimediaDeviceType deviceType)
        {
            // A self target is handled by the local router. Other users get a Disconnect message,
            // which their HandleInformation routes to DisconnectGuestFromDevice with this user as
            // the guest.
            if (destUserID == this.GetCurrentUserID())
            {
                this.deviceCommandRouter.DisconnectGuestFromDevice(this.GetCurrentUserID(), deviceType);
                return;
            }

            byte[] request = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.DeviceTypeContract>(new SOLTADEX.Contracts.DeviceTypeContract(deviceType));
            // Sent without waiting for a reply, so nothing tells the caller whether the remote
            // side acted on it.
            this.channelClient.GetMessenger().Send(destUserID, this.infoTypes.Disconnect, request, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendCommand(string destUserID, SOLTADEX.MultimediaDeviceType deviceType, int commandType, byte[] command)
        {
            // A self command goes straight to the router's SendMediaData. A remote one arrives in
            // the target's HandleInformation as Command2Device and reaches the same router call
            // there, with this user as the source.
            if (destUserID == this.GetCurrentUserID())
            {
                this.deviceCommandRouter.SendMediaData(this.GetCurrentUserID(), deviceType, commandType, command);
                return;
            }

            SOLTADEX.Contracts.CommandOrQueryContract contract = new SOLTADEX.Contracts.CommandOrQueryContract(deviceType, commandType, command);
            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.CommandOrQueryContract>(contract);
            this.channelClient.GetMessenger().Send(destUserID, this.infoTypes.Command2Device, data, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] QueryDevice(string destUserID, SOLTADEX.MultimediaDeviceType deviceType, int queryType, byte[] query)
        {
            byte[] result;
            // A self query returns the router's answer directly. A remote one blocks on a query
            // that the target's HandleQuery answers through ReceiveMediaData.
            if (destUserID == this.GetCurrentUserID())
            {
                result = this.deviceCommandRouter.ReceiveMediaData(this.GetCurrentUserID(), deviceType, queryType, query);
                return result;
            }

            SOLTADEX.Contracts.CommandOrQueryContract contract = new SOLTADEX.Contracts.CommandOrQueryContract(deviceType, queryType, query);
            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.CommandOrQueryContract>(contract);
            result = this.channelClient.GetMessenger().Query(destUserID, this.infoTypes.QueryDeviceInfo, data);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendNotify(string groupID, SOLTADEX.MultimediaDeviceType deviceType, int notifyType, byte[] content, bool notifySelf)
        {
            // Always broadcasts through the group chat client, whatever broadcastViaServer holds.
            // Receivers get it in OnP2PInformationReceived as BroadcastNotify.
            SOLTADEX.Contracts.NotifyContract contract = new SOLTADEX.Contracts.NotifyContract(deviceType, notifyType, content);
            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.NotifyContract>(contract);
            this.groupChatClient.Broadcast(groupID, this.infoTypes.BroadcastNotify, data, ActionTypeOnChannelIsBusy.Continue);
            // With notifySelf set, local handlers are also called, with the current user as sender
            // and the original content bytes. This happens after the broadcast has been handed
            // off.
            bool raiseLocally = notifySelf && this.notifyReceived != null;
            if (raiseLocally)
            {
                this.notifyReceived(this.GetCurrentUserID(), deviceType, notifyType, content);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendVideoFrame(SOLTADEX.MultimediaDeviceType deviceType, System.String destUserID, System.Int16 frameIndex, System.Byte videoQuality, System.Byte[] frameData)
        {
            // A frame to oneself goes to the local callback. With no callback attached it goes on
            // to the network path below, addressed to the current user.
            if (destUserID == this.GetCurrentUserID() && this.videoFrameReceived != null)
            {
                this.videoFrameReceived(this.GetCurrentUserID(), deviceType, frameIndex, videoQuality, frameData);
                return;
            }

            SOLTADEX.Contracts.VideoFrameContract frame = new SOLTADEX.Contracts.VideoFrameContract(deviceType, frameIndex, videoQuality, frameData);
            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.VideoFrameContract>(frame);
            // With a direct P2P channel, the frame goes straight to the target as VideoFrameData,
            // which the target's HandleInformation unpacks.
            bool p2pExists = this.channelClient.GetP2PController().IsP2PChannelExist(destUserID);
            if (p2pExists)
            {
                this.channelClient.GetMessenger().Send(destUserID, this.infoTypes.VideoFrameData, data, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
                return;
            }

            int informationType;
            // Without P2P, the serialized frame is wrapped with the target ID as its tag and sent
            // with no destination user. The device type picks the info type: Camera uses
            // VideoFrameData2, and every other device uses VideoFrameData3.
            if (deviceType == SOLTADEX.MultimediaDeviceType.Camera)
            {
                informationType = this.infoTypes.VideoFrameData2;
            }
            else
            {
                informationType = this.infoTypes.VideoFrameData3;
            }

            SOLTADEX.Communication.Plus.Application.BlobAndTagContract blob = new SOLTADEX.Communication.Plus.Application.BlobAndTagContract(data, destUserID);
            byte[] blobData = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Communication.Plus.Application.BlobAndTagContract>(blob);
            this.channelClient.GetMessenger().Send(null, informationType, blobData, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendAudioFrame(string destUserID, byte[] frame)
        {
            // Follows the same self and P2P rules as SendVideoFrame. Audio bytes go over P2P as
            // they are, with no contract around them.
            if (destUserID == this.GetCurrentUserID() && this.audioFrameReceived != null)
            {
                this.audioFrameReceived(this.GetCurrentUserID(), frame);
                return;
            }

            bool p2pExists = this.channelClient.GetP2PController().IsP2PChannelExist(destUserID);
            if (p2pExists)
            {
                this.channelClient.GetMessenger().Send(destUserID, this.infoTypes.AudioFrameData, frame, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
            }
            else
            {
                // Without P2P, the raw frame is tagged with the target ID and sent as
                // AudioFrameData2 with no destination user.
                SOLTADEX.Communication.Plus.Application.BlobAndTagContract blob = new SOLTADEX.Communication.Plus.Application.BlobAndTagContract(frame, destUserID);
                byte[] blobData = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Communication.Plus.Application.BlobAndTagContract>(blob);
                this.channelClient.GetMessenger().Send(null, this.infoTypes.AudioFrameData2, blobData, true, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BroadcastVideoFrame(SOLTADEX.MultimediaDeviceType deviceType, string groupID, short frameIndex, byte videoQuality, byte[] frameData)
        {
            // Group path: receivers unpack this in OnP2PInformationReceived under VideoFrameData.
            // The device type travels inside the contract.
            if (!this.broadcastViaServer)
            {
                SOLTADEX.Contracts.VideoFrameContract frame = new SOLTADEX.Contracts.VideoFrameContract(deviceType, frameIndex, videoQuality, frameData);
                byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.VideoFrameContract>(frame);
                this.groupChatClient.Broadcast(groupID, this.infoTypes.VideoFrameData, data, ActionTypeOnChannelIsBusy.Continue);
                return;
            }

            // The server-path contract carries the group ID but no device type. Only the info type
            // number separates Camera frames (VideoFrameData2Broadcast) from all others
            // (VideoFrameData3Broadcast).
            SOLTADEX.Contracts.BroadcastVideoFrameContract broadcastFrame = new SOLTADEX.Contracts.BroadcastVideoFrameContract(groupID, frameIndex, videoQuality, frameData);
            byte[] broadcastData = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.BroadcastVideoFrameContract>(broadcastFrame);
            int informationType;
            if (deviceType == SOLTADEX.MultimediaDeviceType.Camera)
            {
                informationType = this.infoTypes.VideoFrameData2Broadcast;
            }
            else
            {
                informationType = this.infoTypes.VideoFrameData3Broadcast;
            }

            this.channelClient.GetMessenger().Send(null, informationType, broadcastData, true, ActionTypeOnChannelIsBusy.Continue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BroadcastAudioFrame(string groupID, byte[] frame)
        {
            if (this.broadcastViaServer)
            {
                // The server path tags the raw frame with the group ID and sends it with no
                // destination user.
                SOLTADEX.Communication.Plus.Application.BlobAndTagContract blob = new SOLTADEX.Communication.Plus.Application.BlobAndTagContract(frame, groupID);
                byte[] blobData = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Communication.Plus.Application.BlobAndTagContract>(blob);
                this.channelClient.GetMessenger()
                    .Send(null, this.infoTypes.AudioFrameData2Broadcast, blobData, true, ActionTypeOnChannelIsBusy.Continue);
                return;
            }

            // The group path hands the frame to BroadcastAudio. Receivers get those frames back
            // through OnAudioFrameReceived.
            this.groupChatClient.BroadcastAudio(groupID, frame);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void NotifyDeviceDisconnected(string destUserID, SOLTADEX.MultimediaDeviceType deviceType)
        {
            // For the current user the event is raised locally, under the same name string
            // HandleInformation uses for an incoming DisconnectNotify.
            if (destUserID == this.GetCurrentUserID())
            {
                this.eventSafeTrigger.Action<System.String, SOLTADEX.MultimediaDeviceType>(ResourceDecoder.ReadEmbeddedString(0x10be), this.disconnectNotified, destUserID, deviceType);
                return;
            }

            // A remote user gets a DisconnectNotify and raises DisconnectNotified with this user
            // as the source.
            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.DeviceTypeContract>(new SOLTADEX.Contracts.DeviceTypeContract(deviceType));
            this.channelClient.GetMessenger().Send(destUserID, this.infoTypes.DisconnectNotify, data, true, ActionTypeOnChannelIsBusy.Continue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendAudioMessage(string destUserID, SOLTADEX.Passive.ShortMessages.AudioMessage message)
        {
            // A self message with no handler attached falls through and is sent over the channel,
            // addressed to the current user.
            if (destUserID == this.GetCurrentUserID() && this.audioMessageReceived != null)
            {
                this.audioMessageReceived(message);
                return;
            }

            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Passive.ShortMessages.AudioMessage>(message);
            this.channelClient.GetMessenger().Send(destUserID, this.infoTypes.AudioMessage, data, true, ActionTypeOnChannelIsBusy.Continue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.List<System.String> JoinChatGroup(string groupID, SOLTADEX.Contracts.ChatType chatType)
        {
            // Blocks on a query with no destination user and returns the member list it gets back.
            SOLTADEX.Contracts.ChatGroupContract contract = new SOLTADEX.Contracts.ChatGroupContract(groupID, chatType);
            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.ChatGroupContract>(contract);
            byte[] response = this.channelClient.GetMessenger().Query(null, this.infoTypes.RequestJoinChatGroup, data);
            System.Collections.Generic.List<string> members = ObjectSerializer.DefaultSerializer().Deserialize<System.Collections.Generic.List<string>>(response, 0);

            return members;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExitChatGroup(string groupID, SOLTADEX.Contracts.ChatType chatType)
        {
            // Sent without waiting for a reply, so no member list comes back, unlike
            // JoinChatGroup.
            var contract = new SOLTADEX.Contracts.ChatGroupContract(groupID, chatType);
            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.ChatGroupContract>(contract);
            this.channelClient.GetMessenger().Send(this.infoTypes.ExitChatGroup, data);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.List<System.String> GetChatGroupMembers(string groupID, SOLTADEX.Contracts.ChatType chatType)
        {
            SOLTADEX.Contracts.ChatGroupContract contract = new SOLTADEX.Contracts.ChatGroupContract(groupID, chatType);
            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.ChatGroupContract>(contract);
            // Same query shape as JoinChatGroup but with the GetChatGroupMembers type, so it reads
            // the members without joining.
            byte[] response = this.channelClient.GetMessenger().Query(null, this.infoTypes.GetChatGroupMembers, data);
            System.Collections.Generic.List<string> members = ObjectSerializer.DefaultSerializer().Deserialize<System.Collections.Generic.List<string>>(response, 0);

            return members;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendCoursewareLoaded(string groupID, string coursewareID)
        {
            SOLTADEX.Contracts.CoursewareLoadedContract contract = new SOLTADEX.Contracts.CoursewareLoadedContract(groupID, coursewareID);
            byte[] data = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Contracts.CoursewareLoadedContract>(contract);
            // Sent with no destination user and without a reply, carrying the group and courseware
            // IDs.
            this.channelClient.GetMessenger().Send(this.infoTypes.CoursewareLoaded, data);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendCustomMessage(string destUserID, string message)
        {
            // A self message is raised on the router at once. Others are UTF-8 encoded here and
            // decoded the same way in the receiver's HandleInformation.
            if (destUserID == this.GetCurrentUserID())
            {
                this.deviceCommandRouter.RaiseChatMessage(destUserID, message);
                return;
            }

            byte[] data = System.Text.Encoding.UTF8.GetBytes(message);
            this.channelClient.GetMessenger().Send(destUserID, this.infoTypes.CumtomMessage, data, true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnP2PDataReceived(string sourceUserID, string tag, int informationType, byte[] info)
        {

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnDataReceived(string sourceUserID, int informationType, byte[] info)
        {

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void HandleInformation(string sourceUserID, int informationType, byte[] info)
        {
            // The courseware listener is asked first, so any type it claims never reaches the
            // checks below.
            if (this.channelContext.CanHandle(informationType))
            {
                this.channelContext.HandleInformation(sourceUserID, informationType, info);
                return;
            }

            // A whiteboard's whole work, the server's answer to a request for it.
            if (informationType == this.infoTypes.GetWhiteboardWork)
            {
                // The handler gets the raw bytes and the type number; nothing is deserialized
                // here.
                if (this.whiteBoardWorkReceived != null)
                {
                    this.whiteBoardWorkReceived(sourceUserID, informationType, info);
                }

                return;
            }

            // Direct P2P video from SendVideoFrame arrives here. The server-relayed
            // VideoFrameData2 and VideoFrameData3 types are not matched in this method.
            if (informationType == this.infoTypes.VideoFrameData)
            {
                if (this.videoFrameReceived != null)
                {
                    SOLTADEX.Contracts.VideoFrameContract frame = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.VideoFrameContract>(info, 0);
                    this.videoFrameReceived(sourceUserID, frame.MultimediaDeviceType, frame.FrameIndex, frame.VideoQuality, frame.FrameData);
                }

                return;
            }

            // These are raw audio bytes as sent over P2P by SendAudioFrame; no contract is
            // unpacked.
            if (informationType == this.infoTypes.AudioFrameData)
            {
                if (this.audioFrameReceived != null)
                {
                    this.audioFrameReceived(sourceUserID, info);
                }

                return;
            }

            // The sender is treated as the guest to remove from the device on this side.
            if (informationType == this.infoTypes.Disconnect)
            {
                SOLTADEX.Contracts.DeviceTypeContract contract = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.DeviceTypeContract>(info, 0);
                this.deviceCommandRouter.DisconnectGuestFromDevice(sourceUserID, contract.MultimediaDeviceType);
                return;
            }

            // The remote side of SendCommand: the sender becomes the source of the router's
            // SendMediaData call.
            if (informationType == this.infoTypes.Command2Device)
            {
                SOLTADEX.Contracts.CommandOrQueryContract command = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.CommandOrQueryContract>(info, 0);
                this.deviceCommandRouter.SendMediaData(sourceUserID, command.MultimediaDeviceType, command.CommandType, command.Command);
                return;
            }

            if (informationType == this.infoTypes.DisconnectNotify)
            {
                SOLTADEX.Contracts.DeviceTypeContract contract = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.DeviceTypeContract>(info, 0);
                // The event is raised with the sender as the user and the device type from the
                // contract.
                this.eventSafeTrigger.Action<System.String, SOLTADEX.MultimediaDeviceType>(ResourceDecoder.ReadEmbeddedString(0x10be), this.disconnectNotified, sourceUserID, contract.MultimediaDeviceType);
                return;
            }

            if (informationType == this.infoTypes.AudioMessage)
            {
                // Deserialized only when a handler is attached; otherwise the payload is dropped
                // unread.
                if (this.audioMessageReceived != null)
                {
                    SOLTADEX.Passive.ShortMessages.AudioMessage message = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Passive.ShortMessages.AudioMessage>(info, 0);
                    this.audioMessageReceived(message);
                }

                return;
            }

            // Join notifies call the router's StartChatGroup, and exit notifies call its
            // EnterChatGroup, each with the user, group and chat type from the contract.
            if (informationType == this.infoTypes.JoinChatGroupNotify)
            {
                SOLTADEX.Contracts.ChatGroupNotifyContract notify = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.ChatGroupNotifyContract>(info, 0);
                this.deviceCommandRouter.StartChatGroup(notify.UserID, notify.GroupID, notify.ChatType);
                return;
            }

            if (informationType == this.infoTypes.ExitChatGroupNotify)
            {
                SOLTADEX.Contracts.ChatGroupNotifyContract notify = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.ChatGroupNotifyContract>(info, 0);
                this.deviceCommandRouter.EnterChatGroup(notify.UserID, notify.GroupID, notify.ChatType);
                return;
            }

            // The last check: any type that matches none of these tests falls past it and is
            // ignored.
            if (informationType == this.infoTypes.CumtomMessage)
            {
                string message = System.Text.Encoding.UTF8.GetString(info);
                this.deviceCommandRouter.RaiseChatMessage(sourceUserID, message);
            }
        }

        internal void AddWhiteBoardWorkHandler(ESBasic.CbGeneric<string, int, byte[]> handler)
        {
            // Uses plain delegate += and -=, without the retry loop the other callback lists use.
            this.whiteBoardWorkReceived += handler;
        }

        internal void RemoveWhiteBoardWorkHandler(ESBasic.CbGeneric<string, int, byte[]> handler)
        {
            this.whiteBoardWorkReceived -= handler;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnRawDataReceived(int informationType, byte[] info)
        {

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] HandleQuery(string sourceUserID, int informationType, byte[] info)
        {
            byte[] result;
            // Answers the query that ConnectDevice sends. The requesting user is the source, and
            // the router's result is serialized back.
            if (informationType == this.infoTypes.Connect)
            {
                SOLTADEX.Contracts.DeviceTypeContract contract = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.DeviceTypeContract>(info, 0);
                SOLTADEX.Passive.ConnectResult connectResult = this.deviceCommandRouter.RequestDeviceConnect(sourceUserID, contract.MultimediaDeviceType);
                result = ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Passive.ConnectResult>(connectResult);
                return result;
            }

            if (informationType == this.infoTypes.QueryDeviceInfo)
            {
                // The remote side of QueryDevice: the router's answer bytes are returned unchanged
                // as the reply.
                SOLTADEX.Contracts.CommandOrQueryContract query = ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Contracts.CommandOrQueryContract>(info, 0);
                result = this.deviceCommandRouter.ReceiveMediaData(sourceUserID, query.MultimediaDeviceType, query.CommandType, query.Command);
                return result;
            }

            // Always answers true, in the one-byte BitConverter form of a bool.
            if (informationType == this.infoTypes.QueryInitializeFinished)
            {
                bool finished = true;
                result = BitConverter.GetBytes(finished);
                return result;
            }

            // Unknown query types answer null.
            result = null;
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] HandleBinaryQuery(int informationType, byte[] info)
        {
            return null;
        }
    }
}
