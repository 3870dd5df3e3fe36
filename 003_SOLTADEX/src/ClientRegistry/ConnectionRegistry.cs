using System.Collections.Generic;
using System.Collections;
using System.Net;

namespace ClientRegistry
{
    /// <summary>
    /// User Info Manager: keeps the logged-in users by login name and by endpoint.
    /// </summary>
    internal sealed class ConnectionRegistry
    {
        static ConnectionRegistry()
        {
        }

        public ConnectionRegistry()
        {
        }

        private object syncRoot = new object();
        /// <summary>
        /// userName and UserInfo_S.
        /// </summary>
        private IDictionary<string, Sessions2.IClientSession> allUserInfo=new Dictionary<string,Sessions2.IClientSession>(); 

        /// <summary>
        /// EndPoint and LoginName.
        /// </summary>
        private IDictionary<IPEndPoint, string> endpointLoginNameDict=new Dictionary<IPEndPoint,string>();


        /// <summary>
        /// Called when [user login in].
        /// </summary>
        /// <param name="userInfo">The user info.</param>
        public void  Add(Sessions2.IClientSession userInfo)
        {
            lock (syncRoot)
            {
                allUserInfo.Add(userInfo.VTMncXdHM(), userInfo);
                endpointLoginNameDict.Add(userInfo.l7yOiNikI(), userInfo.VTMncXdHM());
            }
        }


        /// <summary>
        /// Called when [user login off].
        /// </summary>
        /// <param name="loginName">Name of the login.</param>
        public void Remove(string loginName)
        {
            lock (syncRoot)
            {
                Sessions2.IClientSession t = null;
                if (allUserInfo.ContainsKey(loginName))
                {
                    t = allUserInfo[loginName];
                }

                if (t != null)
                {
                    allUserInfo.Remove(loginName);
                    endpointLoginNameDict.Remove(t.l7yOiNikI());
                }
            }
        }

        /// <summary>
        /// Login name by endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <returns></returns>
        public string GetKeyByEndPoint(IPEndPoint endpoint)
        {
            lock (syncRoot)
            {
                if (!endpointLoginNameDict.ContainsKey(endpoint))
                {
                    return null;
                }

                return endpointLoginNameDict[endpoint];
            }
        }

        /// <summary>
        /// Get user info by login name.
        /// </summary>
        /// <param name="loginName">Name of the login.</param>
        /// <returns></returns>
        public Sessions2.IClientSession FindByKey(string loginName)
        {
            lock (syncRoot)
            {
                if (!allUserInfo.ContainsKey(loginName))
                {
                    return null;
                }

                return allUserInfo[loginName];
            }
        }


        /// <summary>
        /// Get user info by user EndPoint
        /// </summary>
        /// <param name="endpoint">User End Point</param>
        /// <returns>User Info</returns>
        public Sessions2.IClientSession FindByEndPoint(IPEndPoint endpoint)
        {
            lock (syncRoot)
            {
                if (!ContainsEndPoint(endpoint))
                {
                    return null;
                }

                return allUserInfo[endpointLoginNameDict[endpoint]];
            }
        }

        /// <summary>
        /// 通过登陆名查询此登陆名的用户是否已经登陆
        /// </summary>
        /// <param name="loginName">登陆名</param>
        /// <returns>是否已经登陆</returns>
        public bool ContainsKey(string loginName)
        {
            lock (syncRoot)
            {
                return allUserInfo.ContainsKey(loginName);
            }
        }

        /// <summary>
        /// 查询某个终端是否已经登陆
        /// </summary>
        /// <param name="endpoint">终端标识</param>
        /// <returns>是否已经登陆</returns>
        public bool ContainsEndPoint(IPEndPoint endpoint)
        {
            lock (syncRoot)
            {
                return endpointLoginNameDict.ContainsKey(endpoint);
            }
        }

        /// <summary>
        /// 查询某个登陆名的用户的当前登陆IP
        /// </summary>
        /// <param name="loginName">登陆名</param>
        /// <returns>当前登陆IP</returns>
        public IPEndPoint GetEndPoint(string loginName)
        {
            lock (syncRoot)
            {
                if (allUserInfo.ContainsKey(loginName))
                {
                    return allUserInfo[loginName].l7yOiNikI();
                }
                return null;
            }
        }

        /// <summary>
        /// Clear this instance.
        /// </summary>
        public void Clear()
        {
            lock (syncRoot)
            {
                allUserInfo.Clear();
                endpointLoginNameDict.Clear();
            }
        }

        /// <summary>
        /// all Login Names
        /// </summary>
        /// <returns>all Login Names</returns>
        public List<string> GetKeys()
        {
            lock (syncRoot)
            {
                return new List<string>(allUserInfo.Keys);
            }
        }



        /// <summary>
        /// Count of Login Users.
        /// </summary>
        public int Count
        {
            get
            {
                return allUserInfo.Count;
            }
        }
    }

}
