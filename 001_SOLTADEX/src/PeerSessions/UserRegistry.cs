/*
 * Keeps two dictionaries in step under one lock: user ID to PeerInfo, and IP endpoint to user ID.
 * AddUser writes both maps or neither, and RemoveUser deletes from both using the endpoint stored
 * on the PeerInfo. Endpoint lookups go through the endpoint map first and then the user map, which
 * depends on the two staying in step. The list getters return copies taken under the lock, so
 * callers can iterate them while other threads change the registry.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net;
using SOLTADEX.Communication.Basic.Server.UserManagement;
using PeerModels;

namespace PeerSessions
{
    /// <summary>
    /// 在线用户管理器。
    /// </summary>
    sealed class UserRegistry
    {
		/// <summary>
        /// 添加缓存用户。
        /// </summary>
        /// <param name="user"></param>
        
        public void AddUser(PeerInfo user)
        {
            lock (syncLock)
            {
                IPEndPoint endPoint = user.GetEndPoint();
                // Dictionary.Add throws on a duplicate or null endpoint before anything is stored,
                // so nothing needs undoing at this point.
                this.endPointToUserId.Add(endPoint, user.UserID);
                try
                {
                    this.users.Add(user.UserID, user);
                }
                catch
                {
                    // The user ID was a duplicate or null, so the endpoint entry just added is
                    // withdrawn to keep both maps matching, and the original exception is
                    // rethrown.
                    this.endPointToUserId.Remove(endPoint);
                    throw;
                }
            }
        }

        /// <summary>
        /// 删除缓存用户。
        /// </summary>
        /// <param name="userId"></param>
        
        public void RemoveUser(string userId)
        {
            PeerInfo user = null;
            lock (syncLock)
            {
                // An unknown user ID is ignored without error; a null ID makes ContainsKey throw.
                if (this.users.ContainsKey(userId)) //删除以前已经断线的用户。
                {
                    user = this.users[userId];
                    // An entry whose value is null is left in both maps.
                    if (user != null)
                    {
                        this.users.Remove(userId);
                        // The key removed is the endpoint the PeerInfo holds now, that is, the
                        // value most recently passed to SetEndPoint.
                        this.endPointToUserId.Remove(user.GetEndPoint());
                    }
                }
            }
        }

        /// <summary>
        /// 根据IPEndPoint找到对应UserID。
        /// 未找到返回为空
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        
        public string GetUserIdByEndPoint(IPEndPoint endPoint)
        {
            string userId = null;
            lock (syncLock)
            {
                // IPEndPoint compares by address and port, so a new instance with the same address
                // and port finds the entry.
                if (!this.endPointToUserId.ContainsKey(endPoint))
                {
                    return null;
                }

                userId = this.endPointToUserId[endPoint];
            }

            return userId;
        }
        /// <summary>
        /// 根据UserID获取 对应的缓存
        /// 未找到返回空
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        
        public PeerInfo GetUser(string userId)
        {
            PeerInfo user = null;
            lock (syncLock)
            {

                if (this.users.ContainsKey(userId))
                {
                    user = this.users[userId];
                }
            }
            return user;
        }
        /// <summary>
        /// 根据IPEndPoint获取 缓存。
        /// 未找到返回空
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        
        public PeerInfo GetUserByEndPoint(IPEndPoint endPoint)
        {
            PeerInfo user = null;
            lock (syncLock)
            {
                if (!this.endPointToUserId.ContainsKey(endPoint))
                {
                    return null;
                }

                // The indexer throws if the endpoint maps to an ID missing from users; AddUser and
                // RemoveUser prevent that by changing both maps together.
                user = this.users[this.endPointToUserId[endPoint]];
            }

            return user;
        }

        
        public bool ContainsUser(string userId)
        {
            lock (syncLock)
            {
                return this.users.ContainsKey(userId);
            }
        }

        
        public bool ContainsEndPoint(IPEndPoint endPoint)
        {
            lock (syncLock)
            {
                return this.endPointToUserId.ContainsKey(endPoint);
            }
        }

        /// <summary>
        /// 获取指定用户的IPEndPoint
        /// 不存在返回null
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        
        public IPEndPoint GetEndPoint(string userId)
        {
            lock (syncLock)
            {
                if (this.users.ContainsKey(userId))
                {
                    // Only the dictionary read is locked; the endpoint returned is whatever the
                    // stored PeerInfo holds at that moment.
                    return this.users[userId].GetEndPoint();
                }
            }

            return null;
        }
        /// <summary>
        /// 清空。
        /// </summary>
        
        public void Clear()
        {
            lock (syncLock)
            {
				// Both maps are cleared inside the same lock, so no reader sees one map emptied
				// and the other still filled.
				this.endPointToUserId.Clear();
				this.users.Clear();
            }
        }
        /// <summary>
        /// 获取所有用户ID。
        /// </summary>
        /// <returns></returns>
        
        public List<string> GetUserIds()
        {
            lock (syncLock)
            {
                // A snapshot: IDs added or removed later do not appear in the returned list.
                return new List<string>(this.users.Keys);
            }
        }
        /// <summary>
        /// 获取全部在线用户。
        /// </summary>
        /// <returns></returns>
        
        public List<PeerInfo> GetUsers()
        {
            lock (syncLock)
            {
                // The list is a new container, but its elements are the same PeerInfo objects held
                // in the registry.
                return new List<PeerInfo>(this.users.Values);
            }
        }

        
        public int GetUserCount()
        {
            // Reads Count without taking syncLock, so the number can change before the caller uses
            // it.
            return this.users.Count;
        }

        /// <summary>
        /// UserID>UserInfo。
        /// </summary>
        private IDictionary<string, PeerInfo> users = new Dictionary<string, PeerInfo>();

        /// <summary>
        /// IPEndPoint>UserID。
        /// </summary>
        private IDictionary<IPEndPoint, string> endPointToUserId = new Dictionary<IPEndPoint, string>();

        /// <summary>
        /// 同步锁。
        /// </summary>
        private object syncLock = new object();
    }
}
