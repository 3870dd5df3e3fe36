/*
 * Tracks connected client sockets by remote endpoint, keeping one per user SN, along with a
 * running count of them. AddPeer drops any earlier socket with the same SN, stores the new one and
 * hooks the shared remove delegate to its closed event. That same delegate serves RemovePeer,
 * ClearPeers and the detection sweep, so each removal unhooks, closes, decrements the count and
 * raises PeerCountChanged. In each detection pass, every socket checks itself against the current
 * time; once enough of them report a lost listener, all of those are removed together.
 */
using System;
using System.Collections.Generic;

using ESBasic.Threading.Engines;
using ESBasic.ObjectManagement.Managers;
using System.Collections.Concurrent;
using System.Net;
using SocketClients;

namespace PeerDetection
{
    /// <summary>
    /// 处于连接状态的客户端管理
    /// </summary>
    internal sealed class PeerDetectionEngine
        : BaseCycleEngine
    {
        /// <summary>
        /// Compared with the number of sockets found disconnected in one pass. Left at 0, every
        /// pass sweeps, since any count is at least 0.
        /// </summary>
        private int peerLimit;

        public event ESBasic.CbSimpleInt PeerCountChanged;
        public event ESBasic.CbGeneric<ClientSocket> PeerAdded;

        /// <summary>
        /// Guards adds and removes on the object manager; the count has its own lock in countLock.
        /// </summary>
        private object lockObj;
        private IObjectManager<IPEndPoint, ClientSocket> objectManager;
        private Object countLock;
        /// <summary>
        /// One delegate for every removal path, also subscribed to each added socket's closed
        /// event.
        /// </summary>
        private ESBasic.CbGeneric<ClientSocket> removeCallback;
        /// <summary>
        /// Kept by the adds and removes here rather than read from the manager, and stamped on each
        /// new socket as its Tag.
        /// </summary>
        private int socketCount;
        private static ESBasic.CbSimpleInt messageDueToDisconnect;
        private static ESBasic.CbGeneric<ClientSocket> messageDueToConnect;

        /// <summary>
        /// 连接已断开的移除阈值，待移除的连接断开次数达到该阈值 将被删除。
        /// </summary>
        public int GetPeerLimit()
        {
            return this.peerLimit;
        }

        public void SetPeerLimit(int value)
        {
            this.peerLimit = value;
        }

        public PeerDetectionEngine()
            : base("MM")
        {
            this.objectManager = new MultiKeysObjectManager<IPEndPoint, ClientSocket>();
            this.countLock = new Object();
            this.lockObj = new object();
            removeCallback = new ESBasic.CbGeneric<ClientSocket>(delegate(ClientSocket socket)
            {
                if (null == socket)
                {
                    return;
                }

                // Unhooked first so that a later closed event of this socket no longer leads back
                // here.
                socket.OnClientSocketClosed -= this.removeCallback;
                lock (this.lockObj)
                {
                    this.objectManager.Remove(socket.RemoteEndPoint);
                }

                socket.Close();

                lock (this.countLock)
                {
                    this.socketCount--;
                }
                if (this.PeerCountChanged != null)
                {
                    this.PeerCountChanged(this.socketCount);
                }
            });
        }


        /// <summary>
        ///在构造函数中调用该方法。
        /// </summary>
        public void StartDetection()
        {
            this.StartEngine();

            // The static delegates are set after the engine is started and point at handlers with
            // empty bodies.
            messageDueToConnect = new ESBasic.CbGeneric<ClientSocket>(HandleConnectMessage);
            messageDueToDisconnect = new ESBasic.CbSimpleInt(HandleDisconnectMessage);
            
        }

        protected override bool DoDetect()
        {
            int count = 0;
            List<ClientSocket> sockets = this.objectManager.Values;
            DateTime now = DateTime.Now;
            foreach (ClientSocket socket in sockets)
            {
                // Each socket updates its own state from the shared timestamp before
                // ListenDisconnected is read.
                socket.OnDetect(now);
                if (socket.ListenDisconnected)
                {
                    count++;
                }
            }

            // Example: with a limit of 3, two disconnected sockets leave everything in place, and
            // a third makes this pass remove all three.
            if (count >= this.peerLimit)
            {
                this.RemoveDisconnectedSocketes(); 
            }

            return true;
        }

        private void RemoveDisconnectedSocketes()
        {
            // Takes the manager's values again rather than reusing the detection list, then
            // removes each socket still flagged.
            List<ClientSocket> sockets = this.objectManager.Values;
            foreach (ClientSocket socket in sockets)
            {
                if (socket.ListenDisconnected)
                {
                    this.removeCallback(socket);
                }
            }
        }

        /// <summary>
        /// SN不能重复。
        /// </summary>
		public void AddPeer(ClientSocket target)
        {
            //让相同SN的另外User/助教下线
            string userSN = target.UserSN;
            // Walks the keys from the end and removes every socket holding the same SN, so a user
            // who reconnects keeps only the newest connection; empty entries are skipped.
            List<IPEndPoint> iplist = this.objectManager.Keys;
            for (int i = iplist.Count - 1; i >= 0; i--)
            {
                ClientSocket socket = this.objectManager.GetByKy1(iplist[i]);
                if (null == socket)
                {
                    continue;
                }
                if (socket.UserSN == userSN)
                {
                    this.removeCallback(socket);
                }
            }

            lock (this.lockObj)
            {
                this.objectManager.Add(target.RemoteEndPoint, target);
            }
            lock (this.countLock)
            {
                this.socketCount++;
            }
            // Holds the count just after the increment: a newcomer joining two peers is tagged 3.
            target.Tag = this.socketCount;
            
            // From here on, a close of the socket removes it through the shared delegate.
            target.OnClientSocketClosed += this.removeCallback;
            if (this.PeerAdded != null)
            {
                this.PeerAdded(target);
            }
            if (this.PeerCountChanged != null)
            {
                this.PeerCountChanged(this.socketCount);
            }
        }

        public IList<IPEndPoint> GetPeerEndPoints()
        {
            return this.objectManager.Keys;
        }

        /// <summary>
        /// 清空myClients，以致所有助教客户端发现与服务器的连接断开。
        /// 在服务器退出时调用这个方法。
        /// </summary>
        public void ClearPeers()
        {
            // Removes each peer through the shared delegate, so PeerCountChanged is raised once
            // per peer.
            IList<IPEndPoint> ips = this.GetPeerEndPoints();
            foreach (IPEndPoint ip in ips)
            {
                ClientSocket socket = this.objectManager.GetByKy1(ip);
                if (null == socket)
                {
                    continue;
                }
                this.removeCallback(socket);
            }
        }


        public void RemovePeer(IPEndPoint ip)
        {
            ClientSocket removed = this.objectManager.GetByKy1(ip);
            // An unknown endpoint is ignored.
            if (null == removed)
            {
                return;
            }
            this.removeCallback(removed);
        }

        public int GetActivePeerCount()
        {
            return this.socketCount;
        }

        public ClientSocket FindPeer(IPEndPoint item)
        {
            return this.objectManager.GetByKy1(item);
        }

        private static void HandleDisconnectMessage(int count)
        {
        }

        private static void HandleConnectMessage(object socket)
        {
        }

    }


}
