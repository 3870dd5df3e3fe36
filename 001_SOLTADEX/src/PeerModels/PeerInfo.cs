/*
 * Holds one peer's state: user ID, name, IP endpoint, P2P address, last-seen time, client type, an
 * in-memory byte array and a free-form tag. The class is marked serializable, but the tag and the
 * data-changed callback are excluded from serialization, so a deserialized instance has neither.
 * Callers attach handlers with AddDataChangedHandler; after that, SetData stores the bytes and
 * then calls those handlers, while SetDataSilently stores them without any call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SOLTADEX.Communication.Basic.Server.UserManagement;
using SOLTADEX.Communication.Basic;
using ESBasic;
using System.Xml.Serialization;
using MarkerAttributes;

namespace PeerModels
{
    /// <summary>
    /// 用户信息。
    /// </summary>
    [Serializable]
    class PeerInfo
    {
		public string GetName()
        {
            return this.name;
        }

        public void SetName(string value)
        {
            this.name = value;
        }

        public string UserID { get { return this.userId; } set { this.userId = value; } }

        /// <summary>
        /// Returns the user ID, so the text is null until UserID has been set.
        /// </summary>
        public override string ToString()
        {
            return this.userId;
        }

        public IPEndPoint GetEndPoint()
        {
            return this.endPoint;
        }

        public void SetEndPoint(IPEndPoint value)
        {
            this.endPoint = value;
        }

        public P2PAddress GetP2PAddress()
        {
            return this.p2pAddress;
        }

        public void SetP2PAddress(P2PAddress value)
        {
            this.p2pAddress = value;
        }
        /// <summary>
        /// 设置P2P地址。
        /// </summary>
        /// <param name="value"></param>
        public void AssignP2PAddress(P2PAddress value)
        {
            // Does the same assignment as SetP2PAddress.
            this.p2pAddress = value;
        }

        public DateTime GetLastSeen()
        {
            return this.lastSeen;
        }

        public void SetLastSeen(DateTime value)
        {
            this.lastSeen = value;
        }

        public ClientType GetClientType()
        {
            return this.clientType;
        }

        public void SetClientType(ClientType value)
        {
            this.clientType = value;
        }
        /// <summary>
        /// 数据文件内容。
        /// </summary>
        public byte[] GetData()
        {
            return this.data;
        }
        
        public void SetData(byte[] value)
        {

            this.data = value;
            // Handlers run synchronously on the caller's thread, only after the new array is
            // stored, and each receives this instance, so they can read the new value through
            // GetData.
            if (this.dataChanged != null)
            {
                this.dataChanged(this);
                return;
            }
        }

        /// <summary>
        /// 内部使用。
        /// </summary>
        
        internal void SetDataSilently(byte[] value)
        {
            // Replaces the bytes without invoking dataChanged.
            this.data = value;
        }

        
		[Capability]
        public object Tag { get { return this.tag; } set { this.tag = value; } }

        /// <summary>
        /// 用户IP地址。
        /// </summary>
        private IPEndPoint endPoint = null;

        /// <summary>
        /// 用户ID。
        /// </summary>
        private string userId = null;

        /// <summary>
        /// 用户登录时间。
        /// </summary>
        private DateTime lastSeen;

        /// <summary>
        /// P2P地址。
        /// </summary>
        private P2PAddress p2pAddress;

        /// <summary>
        /// 客户端类型。
        /// </summary>
        private ClientType clientType;
        /// <summary>
        /// 数据文件内容，只是存储在内存。
        /// </summary>
        private byte[] data;
        /// <summary>
        /// Skipped by serialization, so a deserialized peer has a null Tag.
        /// </summary>
        [NonSerialized]
        private object tag = null;
        /// <summary>
        /// Skipped by serialization, so a deserialized peer starts with no handlers until
        /// AddDataChangedHandler is called again.
        /// </summary>
        [NonSerialized]
        private CbGeneric<PeerInfo> dataChanged;
        
        internal void AddDataChangedHandler(CbGeneric<PeerInfo> handler)
        {
            // Combining with a null field yields just the handler; adding the same handler twice
            // makes SetData call it twice.
            this.dataChanged = (CbGeneric<PeerInfo>)Delegate.Combine(this.dataChanged, handler);
        }

        
        internal void RemoveDataChangedHandler(CbGeneric<PeerInfo> handler)
        {
            // Removes one occurrence; once the last handler is removed the field becomes null and
            // SetData skips notification.
            this.dataChanged = (CbGeneric<PeerInfo>)Delegate.Remove(this.dataChanged, handler);
        }

        private string name;
    }
}
