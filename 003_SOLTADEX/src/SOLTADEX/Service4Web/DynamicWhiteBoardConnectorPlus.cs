/*
 * Relays a whiteboard's passive view notifications outward and stamps each one with an owner ID.
 * The constructor subscribes to the connector's ConnectEnded event. After a successful connect,
 * the handler hooks the view events of the work that connect loaded. Each view handler then raises
 * the matching public event with OwnerID as the first argument.
 */
using System.Collections.Generic;
using SOLTADEX.Passive;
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
        public string OwnerID { get; set; }

        public SOLTADEX.Passive.WhiteBoard.DynamicWhiteBoardConnector DynamicWhiteBoardConnector { get; set; }

        public event ESBasic.CbGeneric<string, int, System.Collections.Generic.List<string>> ViewChangedPassive;

        public event ESBasic.CbGeneric<string, int, string> ViewRemovedPassive;

        public DynamicWhiteBoardConnectorPlus(string ownerID, SOLTADEX.Passive.WhiteBoard.DynamicWhiteBoardConnector dynamicWhiteBoardConnector)
        {
            this.OwnerID = ownerID;
            this.DynamicWhiteBoardConnector = dynamicWhiteBoardConnector;
            // The connector passed in must not be null, because it is used here straight away to
            // subscribe.
            this.DynamicWhiteBoardConnector.ConnectEnded += new ESBasic.CbGeneric<string, ConnectResult>(this.OnConnectEnded);
        }

        private void OnConnectEnded(string destUserID, ConnectResult result)
        {
            // Each connect loads a new work, so its passive view events are hooked once it is loaded.
            SOLTADEX.Paint.Work work = this.DynamicWhiteBoardConnector.CurrentWork as SOLTADEX.Paint.Work;
            // If the connect fails, or the current work is not a SOLTADEX.Paint.Work, nothing is
            // hooked and no view events are forwarded for that connect.
            if (result == ConnectResult.Succeed && work != null)
            {
                work.ViewChangedPassive += new ESBasic.CbGeneric<int, System.Collections.Generic.List<string>>(this.OnViewChanged);
                work.ViewRemovedPassive += new ESBasic.CbGeneric<int, string>(this.OnViewRemoved);
            }
        }

        private void OnViewRemoved(int annotationID, string viewID)
        {
            // If nothing has subscribed, the notification is dropped without error.
            if (this.ViewRemovedPassive != null)
            {
                this.ViewRemovedPassive(this.OwnerID, annotationID, viewID);
            }
        }

        private void OnViewChanged(int annotationID, System.Collections.Generic.List<string> viewIDs)
        {
            if (this.ViewChangedPassive != null)
            {
                this.ViewChangedPassive(this.OwnerID, annotationID, viewIDs);
            }
        }
    }
}
