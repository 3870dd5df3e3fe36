/*
 * Keeps one channel per user ID to peers and raises events when channels open or close. Configure
 * must run first, because OpenChannel reads the stored settings and OpenChannelTo compares against
 * the stored public IP. OpenChannelTo chooses an endpoint and calls OpenChannel, which registers a
 * channel only after it initializes successfully. Any channel's interruption triggers a rescan
 * that removes every disconnected channel and raises P2PChannelClosed for each. Callers then use
 * HasChannel, ApplyChannelRequest and GetChannelConnected by user ID, and Shutdown or
 * CloseAllChannels dispose the channels.
 */
using System;
using System.Collections.Generic;

namespace P2PConnections
{
    using System.Net;

    using ESBasic;
    using ESBasic.Loggers;
    using ESBasic.ObjectManagement.Managers;

    using SOLTADEX.Communication.Plus.Application.P2PSession;

    using SOLTADEX.Communication.Basic;


    /// <summary>
    /// A P2PChannelManager maintains the P2P channels opened to other users.
    /// A channel whose connection is interrupted is removed and reported as closed.
    /// </summary>
    internal class P2PChannelManager
    {
        /// <summary>
        /// Only stores values for later calls; no channel is opened here, and calling it again
        /// replaces them for future channels only.
        /// </summary>
        public void Configure(string publicIP, Configuration.ChannelSettings p2pSession, IAgileLogger logger)
        {
            this.publicIP = publicIP;
            this.p2pSession = p2pSession;
            this.logger = logger;
        }

        public void Shutdown()
        {
            // Delegates to CloseAllChannels, so shutdown disposes channels without raising
            // P2PChannelClosed.
            this.CloseAllChannels();
        }

        public void OpenChannelTo(UserAddressInfo p2pUserAddress)
        {
            // A user with a registered channel is skipped, so repeated calls never open a second
            // channel.
            if (this.channelList.Contains(p2pUserAddress.UserID))
            {
                return;
            }

            // A peer reporting the same public IP as this side is tried only on its private
            // endpoint, reported with proactive = true.
            if (p2pUserAddress.P2PAddress.PublicIP == this.publicIP)
            {
                this.OpenChannel(p2pUserAddress.UserID, new AgileIPE(p2pUserAddress.P2PAddress.PrivateIP, p2pUserAddress.P2PAddress.PrivateTcpPort), true);
                return;
            }

            // Otherwise the public endpoint is tried first with proactive = false; OpenChannel
            // swallows failures, so success is detected by looking in the dictionary afterwards.
            this.OpenChannel(p2pUserAddress.UserID, new AgileIPE(p2pUserAddress.P2PAddress.PublicIP, p2pUserAddress.P2PAddress.PublicTcpPort), false);

            // No entry means the public attempt failed, so the private endpoint is tried as a
            // fallback, reported as proactive.
            if (!this.channelList.Contains(p2pUserAddress.UserID))
            {
                this.OpenChannel(p2pUserAddress.UserID, new AgileIPE(p2pUserAddress.P2PAddress.PrivateIP, p2pUserAddress.P2PAddress.PrivateTcpPort), true);
            }
        }

        /**************Private*******************/
        private string publicIP;
        private Configuration.ChannelSettings p2pSession;
        /// <summary>
        /// Keyed by user ID, and holds only channels whose Initialize call returned without
        /// throwing.
        /// </summary>
        private SafeDictionary<string, Configuration.ChannelSettings> channelList = new SafeDictionary<string, Configuration.ChannelSettings>();
        private IAgileLogger logger;

        /// <summary>
        /// This event is invoked when a channel is opened to a peer.
        /// </summary>
        public event CbGeneric<string, IPEndPoint, bool> P2PChannelOpened = delegate { };

        /// <summary>
        /// This event is invoked when a channel(P2P Session) is closed.
        /// </summary>
        public event CbGeneric<string> P2PChannelClosed = delegate { };

        #region NAT
        /// <summary>
        /// Builds a channel from the stored settings and points it at agileAddress. Registration
        /// and the opened event happen only after Initialize succeeds. Any exception disposes the
        /// channel and is swallowed, leaving no entry, which OpenChannelTo relies on to choose its
        /// fallback.
        /// </summary>
        private void OpenChannel(string userID, AgileIPE agileAddress, bool proactive)
        {

            Configuration.ChannelSettings pChannel = SessionFactories.SessionFactory.m9WReaCVDI(this.p2pSession.NZKx6xstLbv());

            try
            {
                pChannel.kpLxQeQRbXI(this.p2pSession.lbZxQbSgWWv());
                pChannel.tTZxDgncf5O(this.p2pSession.IYdxQB106wV());
                pChannel.iy8xQyduq43(this.p2pSession.k4axQgFDorY());
                pChannel.uUrxQJfQkiD(this.p2pSession.fB1xQ4nSFCp());
                pChannel.qdgxQOKqKEU(this.p2pSession.WaqxQI5RHjT());
                pChannel.MGQx6UQpLfx(this.p2pSession.Gqex6M8Yyyk());
                pChannel.uDTxCLbkJ86(this.p2pSession.vOuxCWDROhv());
                pChannel.kBwxQ9gJOZD(null);
                pChannel.gwQxQ84Ef7C(0);
                pChannel.PIvxQZxgsCf(agileAddress);
                // With reconnection off, an interrupted channel is handled by
                // OnChannelConnectionInterrupted, which removes it instead.
                pChannel.AutoReconnect = false;
                pChannel.Initialize();
                // The handler receives no arguments and cannot tell which channel fired, so it
                // rescans all channels.
                pChannel.ConnectionInterrupted += new CbGeneric(this.OnChannelConnectionInterrupted);
                this.channelList.Add(userID, pChannel);
                if (this.P2PChannelOpened != null)
                {
                    this.P2PChannelOpened(userID, pChannel.R7AxQrwUdW5().IPEndPoint, proactive);
                }
            }
            catch (Exception)
            {
                pChannel.Dispose();
            }

        }

        /// <summary>
        /// Collects every channel whose Connected is false, not only the one that fired. Removals
        /// finish before any event is raised, and exceptions are logged rather than thrown to the
        /// channel.
        /// </summary>
        private void OnChannelConnectionInterrupted()
        {
            try
            {
                List<string> removeList = new List<string>();
                foreach (string userID in this.channelList.GetKeyList())
                {
                    Configuration.ChannelSettings channel = channelList.Get(userID);
                    if (channel != null && !channel.Connected)
                    {
                        removeList.Add(userID);
                    }
                }

                // Removal runs in a separate pass after the key scan, so the dictionary is not
                // changed while its keys are being walked.
                foreach (string userID in removeList)
                {
                    this.channelList.Remove(userID);
                }

                //notify app logic
                foreach (string userID in removeList)
                {
                    //close the channel after the channel has been removed!
                    //  because it is possible that we call OpenChannel immediately in P2PChannelClosed callback.
                    if (this.P2PChannelClosed != null)
                    {
                        this.P2PChannelClosed(userID);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Resources.ResourceDecoder.ReadEmbeddedString(15634), ErrorLevel.Standard);
            }
        }


        /// <summary>
        /// Close a P2P Session with a specific user.
        /// If you want to shutdown all the P2P channels, call CloseAllChannels.
        /// </summary>
        /// <param name="userID"></param>
        public void CloseChannel(string userID)
        {
            // Unknown users are a no-op with no event. Otherwise the channel is disposed, then
            // removed, then the closed event is raised.
            Configuration.ChannelSettings channel = channelList.Get(userID);
            if (channel != null)
            {
                channel.Dispose();
                this.channelList.Remove(userID);
                if (this.P2PChannelClosed != null)
                {
                    this.P2PChannelClosed(userID);
                }
            }
        }

        public void CloseAllChannels()
        {
            // Disposes every channel but raises no P2PChannelClosed, unlike CloseChannel; the
            // finally block releases the enumerator.
            IEnumerator<Configuration.ChannelSettings> it = channelList.GetAll().GetEnumerator();

            try
            {
                while (it.MoveNext())
                {
                    Configuration.ChannelSettings session = it.Current;
                    session.Dispose();
                }
            }
            finally { it.Dispose(); }

            // After this, HasChannel returns false for every user.
            this.channelList.Clear();
        }

        /// <summary>
        /// Intentionally does nothing; no periodic work is done per tick.
        /// </summary>
        public void Tick()
        {
        }

        public bool HasChannel(string userID)
        {
            return this.channelList.Contains(userID);
        }

        /// <summary>
        /// Forwards the message, encryption flag and busy action to the user's channel; without a
        /// channel the message is silently dropped.
        /// </summary>
        public void ApplyChannelRequest(string userID, ChannelRequests.Message message, bool encrpt, ActionTypeOnChannelIsBusy actionType)
        {
            Configuration.ChannelSettings channel = this.channelList.Get(userID);
            if (channel == null)
            {
                return;
            }

            channel.OKKxQNJF9Bd(message, encrpt, actionType);

        }

        /// <summary>
        /// Gives three outcomes: null when no channel is registered, otherwise the bool the
        /// channel's call returns.
        /// </summary>
        public bool? GetChannelConnected(string userID)
        {
            Configuration.ChannelSettings session = this.channelList.Get(userID);
            if (session == null)
            {
                return null;
            }

            return session.FiXxDFaTrxi();
        }
        #endregion
    }
}
