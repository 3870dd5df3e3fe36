/*
 * A peer channel that does nothing: SendMessage and IsP2PChannelExist return false for any input,
 * and Dispose releases nothing.
 */
using System;
using ChannelRequests;
using PeerNetworking;

namespace NullPeerChannels
{
    internal class NullPeerChannel : IPeerChannel, IDisposable
    {


        #region IPeerChannel 成员

        /// <summary>
        /// All arguments are ignored, so callers see every send as failed.
        /// </summary>
        public bool SendMessage(string p2pName, Message message, bool isQuene, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy actionOnBusy)
        {
            return false;
        }

        public bool IsP2PChannelExist(string p2pName)
        {
            return false;
        }

        public void Dispose()
        {
        }

        #endregion
    }
}
