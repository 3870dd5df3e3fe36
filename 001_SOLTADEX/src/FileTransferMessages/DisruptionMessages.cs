/*
 * Maps a transfer-disruption reason to display text loaded from embedded string resources by
 * numeric ID. Three of the reasons have different wording for the sending side and the receiving
 * side, the other reasons use one text for both sides, and any reason that is not listed falls
 * back to its enum name.
 */
using SOLTADEX.Communication.Plus.FileTransceiver;
using Resources;

namespace FileTransferMessages
{
    internal class DisruptionMessages
    {
        /// <summary>
        /// isSender picks the sender's text where one exists; for example, DestCancel with isSender
        /// true loads 17834, and with false loads 17816.
        /// </summary>
        public static string GetReasonText(FileTransDisrupttedType disrupttedType, bool isSender)
        {
            if (disrupttedType == FileTransDisrupttedType.ActiveCancel)
            {
                return isSender ? ResourceDecoder.ReadEmbeddedString(17800) : ResourceDecoder.ReadEmbeddedString(17784);
            }
            else if (disrupttedType == FileTransDisrupttedType.DestCancel)
            {
                return isSender ? ResourceDecoder.ReadEmbeddedString(17834) : ResourceDecoder.ReadEmbeddedString(17816);
            }
            else if (disrupttedType == FileTransDisrupttedType.DestOffline)
            {
                // For DestOffline and the single-text reasons after it, isSender has no effect.
                return ResourceDecoder.ReadEmbeddedString(17852);
            }
            else if (disrupttedType == FileTransDisrupttedType.SelfOffline)
            {
                return ResourceDecoder.ReadEmbeddedString(17864);
            }
            else if (disrupttedType == FileTransDisrupttedType.RejectAccepting)
            {
                return isSender ? ResourceDecoder.ReadEmbeddedString(17888) : ResourceDecoder.ReadEmbeddedString(17876);
            }
            else if (disrupttedType == FileTransDisrupttedType.InnerError)
            {
                return ResourceDecoder.ReadEmbeddedString(17900);
            }
            else if (disrupttedType == FileTransDisrupttedType.DestInnerError)
            {
                return ResourceDecoder.ReadEmbeddedString(17916);
            }
            else if (disrupttedType == FileTransDisrupttedType.ReliableP2PChannelClosed)
            {
                return ResourceDecoder.ReadEmbeddedString(17936);
            }
            else if (disrupttedType == FileTransDisrupttedType.NetworkSpeedSlow)
            {
                return ResourceDecoder.ReadEmbeddedString(17954);
            }
            else if (disrupttedType == FileTransDisrupttedType.SendThreadNotStarted)
            {
                return ResourceDecoder.ReadEmbeddedString(17966);
            }
            else if (disrupttedType == FileTransDisrupttedType.Timeout4FirstPackage)
            {
                return ResourceDecoder.ReadEmbeddedString(17986);
            }
            // Any other enum value returns its name through ToString, so the method never returns
            // null for a valid enum value.
            return disrupttedType.ToString();
        }
    }
}
