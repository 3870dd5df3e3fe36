/*
 * Stores the connection context, label and remote endpoint handed to the constructor. The label
 * and endpoint can be read back through getter methods, and only the label can be replaced later.
 * The [Serializable] attribute lets the runtime serializers write out instances of the class.
 */
using System;
using System.Net;

namespace Net.Transfer
{
    /// <summary>
    /// 网络消息。
    /// </summary>
    [Serializable]
    internal class NetworkMessage : xeIwIM3mqmInkRs2Zey.BusyChannelRequest
    {
        private zRVBJud4awVQLEgSsES.ConnectionContext _context;
        private string _label;
        private IPEndPoint _remoteEndPoint;

        /// <summary>
        /// No argument is checked, so a null label or endpoint is stored as given and later
        /// returned as null.
        /// </summary>
        public NetworkMessage(zRVBJud4awVQLEgSsES.ConnectionContext context, string label, IPEndPoint remoteEndPoint)
        {
            this._context = context;
            this._label = label;
            this._remoteEndPoint = remoteEndPoint;
        }

        public string GetLabel()
        {
            return this._label;
        }

        public void SetLabel(string label)
        {
            this._label = label;
        }

        public IPEndPoint GetRemoteEndPoint()
        {
            return this._remoteEndPoint;
        }
    }
}
