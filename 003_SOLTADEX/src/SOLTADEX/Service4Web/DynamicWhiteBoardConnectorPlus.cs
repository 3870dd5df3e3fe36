using System.Collections.Generic;
using SOLTADEX.Passive.WhiteBoard;
using ESBasic.Threading;
using ESBasic;

namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// Web服务器上的视图变化通知，是反向的，Web不提供被调用的方法。
    /// </summary>
    public class DynamicWhiteBoardConnectorPlus
    {
        /// <summary>
        /// Set at construction; every event raised below carries this id as its first argument so
        /// web listeners can tell connectors apart.
        /// </summary>
        public string OwnerID { get; set; }

        public SOLTADEX.Passive.WhiteBoard.DynamicWhiteBoardConnector DynamicWhiteBoardConnector { get; set; }

        public event ESBasic.CbGeneric<string, int, System.Collections.Generic.List<string>> ViewChangedPassive;

        public event ESBasic.CbGeneric<string, int, string> ViewRemovedPassive;

        public DynamicWhiteBoardConnectorPlus(string ownerID, SOLTADEX.Passive.WhiteBoard.DynamicWhiteBoardConnector dynamicWhiteBoardConnector)
        {
            this.OwnerID = ownerID;
            this.DynamicWhiteBoardConnector = dynamicWhiteBoardConnector;
        }

        private void OnViewRemoved(int annotationID, string viewID)
        {
            // The handler check avoids a null delegate call when no web listener has subscribed;
            // with none attached the notification is simply dropped.
            if (this.ViewRemovedPassive != null)
            {
                // Arguments are owner id, annotation id, then the removed view id.
                this.ViewRemovedPassive(this.OwnerID, annotationID, viewID);
            }
        }

        private void OnViewChanged(int annotationID, System.Collections.Generic.List<string> viewIDs)
        {
            if (this.ViewChangedPassive != null)
            {
                // The list instance is handed on as received, not copied, so listeners see any
                // later changes made to it.
                this.ViewChangedPassive(this.OwnerID, annotationID, viewIDs);
            }
        }
    }
}
