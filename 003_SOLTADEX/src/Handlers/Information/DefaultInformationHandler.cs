/*
 * Accepts every information type and answers every query with null, while the broadcast,
 * image-publishing and receive members take their arguments and do nothing with them.
 */
using SOLTADEX.Paint;
using Session;
using Rendering2;
using Drawing2;
using Core2;
using Contracts2;

namespace Handlers.Information
{
    //白板消息的处理者
    class DefaultInformationHandler : ClientBase, IInformationHandler
    {
        private object state;
        private int count;
        private object context;
        private object target;
        private object style;

        public DefaultInformationHandler()
        {
        }

        #region ClientBase 成员

        public void OnBroadcast(int pageCached, WBBroadcastTypes wbBroadcastType, SessionInfo sessionInfo,
                                     RenderTarget renderTarget, DrawStyle drawStyle)
        {
        }

        private void PublishImageBroadcast(string senderID, string senderName, int pageID, byte[] imageBytes)
        {
        }
        #endregion
        #region IInformationHandler 成员
        /// <summary>
        /// Returns true for any informationType, including negative or unknown values, so this
        /// handler claims every type it is asked about.
        /// </summary>
        public bool CanHandle(int informationType)
        {
            return true;
        }
        public void HandleInformation(string senderUserID, int informationType, byte[] information)
        {
        }

        private void OnInformationReceived(string senderUserID, byte[] information)
        {
        }

        /// <summary>
        /// Returns null for every sender, type and condition, so a caller reading the reply's
        /// length needs a null check first.
        /// </summary>
        public byte[] HandleQuery(string senderUserID, int informationType, byte[] condition)
        {
            return null;
        }
        #endregion
    }
}
