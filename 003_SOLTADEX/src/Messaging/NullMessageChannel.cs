/*
 * A message channel whose send and destination-check methods turn down every call by returning
 * false.
 */
using SOLTADEX.Communication.Basic;
using nadiFxgFK0RVh75JZX;

namespace Messaging {
    internal class NullMessageChannel : v.MessageChannelBase {
        public NullMessageChannel() {
        }
        static NullMessageChannel() {
        }
        /// <summary>
        /// Ignores every argument, including the busy-channel action, and reports failure without
        /// sending anything.
        /// </summary>
        public bool SendMessage(string destUserID, ChannelMessage message, bool post, ActionTypeOnChannelIsBusy action) {
            return false;
        }
        public bool CanSendTo(string destUserID) {
            return false;
        }
    }
}
