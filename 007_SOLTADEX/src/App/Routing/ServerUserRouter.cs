/*
 * Tracks which users are online on which application servers, relays user messages between those
 * servers, and answers lookups from them. HandleInformation and HandleQuery take an integer type
 * code and a serialized body, deserialize it with CompactObjectSerializer, and call the public
 * registration and lookup methods. Those methods share two stores: userManager, keyed by user ID
 * and recording each user's AppServerID, and serverRegistry, whose per-server OnlineUserCount they
 * raise and lower. Changes that other servers need are pushed out through serviceHub's sender,
 * either to the server manager's online list or to every registered server.
 */
using Contracts2;
using Contracts3;
using CompactSerialization;
using Messaging3;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Server.UserManagement;
using SOLTADEX.Communication.Platform.Core;
using SOLTADEX.Communication.Platform.Platform;
using Registry;
using Services;
using Sessions3;
using System;
using System.Collections.Generic;
using System.Text;

namespace App.Routing
{
    /// <summary>
    /// Platform server management.
    /// </summary>
    class ServerUserRouter : IUserServer, IInformationHandler
    {
        #region Members

        /// <summary>
        /// Holds one ApplicationServerInfo per server ID; user registration and removal here adjust
        /// its OnlineUserCount, and type 12 overwrites that count outright.
        /// </summary>
        IServerRegistry serverRegistry;

        //Inject
        protected ESBasic.Loggers.IAgileLogger logger;
        /// <summary>
        /// Resolves a server ID from the requesting server's text and a destination ID (type 3),
        /// and drops tokens on type 13.
        /// </summary>
        IServerTokenAssigner tokenAssigner;
        /// <summary>
        /// Supplies the sender used for every outbound Send and Query, and the server manager whose
        /// online list is the broadcast audience.
        /// </summary>
        ServiceHub serviceHub;

        #endregion

        #region Sync Information

        /// <summary>
        /// One entry per user ID; adding an ID that is already present replaces the earlier
        /// UserData, so a user is hosted on at most one server at a time.
        /// </summary>
        ESBasic.ObjectManagement.Managers.ObjectManager<string, UserData> userManager;
        /// <summary>
        /// Raised after each relay with a source, a destination and a byte length; types 0 to 2
        /// pass an empty source and a user ID, while type 3 passes the requesting server's text and
        /// the resolved server ID.
        /// </summary>
        public event ESBasic.CbGeneric<string, string, int> User2UserDataTranfered;

        #endregion

        /// <summary>
        /// The disconnected entry's UserID is used as a server ID, so both the registry entry and
        /// every user hosted on that server are dropped.
        /// </summary>
        private void OnServerDisconnected(UserData a, DisconnectReason reason)
        {
            this.UnregisterServer(a.UserID);
        }

        /// <summary>
        /// Overwrites the registered IP with the connection's remote address; an unregistered ID is
        /// ignored.
        /// </summary>
        private void UpdateServerAddress(UserData a)
        {
            ApplicationServerInfo serverInfo = this.serverRegistry.GetServer(a.UserID);
            if (serverInfo == null)
            {
                return;
            }
            serverInfo.IP = a.Address.Address.ToString();
        }

        /// <summary>
        /// Removes every user whose AppServerID matches, then hands the server ID to
        /// BroadcastMessage on the object from serviceHub.c8OPzKKniL4(); per-server counts are not
        /// touched here.
        /// </summary>
        private void RemoveUsersOfServer(string appServerID)
        {
            this.userManager.RemoveByPredication(delegate (UserData a)
            {
                return a.AppServerID == appServerID;
            });
            this.serviceHub.c8OPzKKniL4().BroadcastMessage(appServerID);
        }


        #region Transgerous Information

        /// <summary>
        /// Handle different information
        /// </summary>
        public void HandleInformation(string userServerTcpIpOnlyText, int messageType, byte[] bInformation)
        {
            // Codes are tested one after another, and a code that matches no branch is ignored;
            // types 0 to 3 are dropped silently unless serviceHub.X8649FIpR9() returns true.
            if (messageType == 0)//P2P chat message
            {
                if (!this.serviceHub.X8649FIpR9())
                {
                    return;
                }
                TransferedMessageContract msgC = CompactObjectSerializer.Instance().Deserialize<TransferedMessageContract>(bInformation, 0);

                // The original bytes are forwarded unchanged under the same type to the
                // destination user's hosting server, and msgC.Action chooses the behaviour when
                // that channel is busy; an offline destination gets nothing.
                UserData destClient = this.userManager.Get(msgC.DestUserID);
                if (destClient != null)
                {
                    this.serviceHub.GetServerSender().Send(destClient.AppServerID.ToString(), 0, bInformation, true, msgC.Action);
                }

                // The event fires even when the destination was offline and nothing was sent.
                if (User2UserDataTranfered != null)
                {
                    User2UserDataTranfered("", msgC.DestUserID, msgC.Msg.Length);
                }
                return;
            }
            if (messageType == 1)//message to several users
            {
                if (!this.serviceHub.X8649FIpR9())
                {
                    return;
                }
                TransferedMessageContract2 msgC2 = CompactObjectSerializer.Instance().Deserialize<TransferedMessageContract2>(bInformation, 0);
                // Sends once per hosting server rather than once per user: for users A and B on S1
                // and C on S2, S1 and S2 each receive the full message once, while the event still
                // fires three times.
                List<string> contentProvidedServerIDList = new List<string>();
                foreach (string destUserID in msgC2.DestUserIDList)
                {
                    UserData onClient = this.userManager.Get(destUserID);
                    if (onClient != null)
                    {
                        if (contentProvidedServerIDList.Contains(onClient.AppServerID))
                        {
                            continue;
                        }
                        contentProvidedServerIDList.Add(onClient.AppServerID);
                        this.serviceHub.GetServerSender().Send(onClient.AppServerID.ToString(), 1, bInformation, true, msgC2.Action);
                    }

                    // Raised for every listed ID, online or not, each time with the full message
                    // length.
                    if (User2UserDataTranfered != null)
                    {
                        User2UserDataTranfered("", destUserID, msgC2.Msg.Length);
                    }
                }
                return;
            }
            if (messageType == 2)//P2P chat file
            {
                if (!this.serviceHub.X8649FIpR9())
                {
                    return;
                }
                TransferedDependentMessageContract msgCF = CompactObjectSerializer.Instance().Deserialize<TransferedDependentMessageContract>(bInformation, 0);

                UserData destClient = this.userManager.Get(msgCF.DestUserID);
                if (destClient != null)
                {
                    // File relays always use Continue when the channel is busy, whatever the
                    // contract holds.
                    this.serviceHub.GetServerSender().Send(destClient.AppServerID.ToString(), 2, bInformation, true, ActionTypeOnChannelIsBusy.Continue);
                }

                if (User2UserDataTranfered != null)
                {
                    User2UserDataTranfered("", msgCF.DestUserID, msgCF.Msg.Length);
                }
                return;
            }
            if (messageType == 3)//ACMS File Transgerous request
            {
                if (!this.serviceHub.X8649FIpR9())
                {
                    return;
                }
                // Only the header is parsed; the destination server comes from the token assigner,
                // keyed by the requesting server's text and the header's DestUserID.
                MessageHeader header = this.serviceHub.kXH4cc2uHl().kuA0Ps30vau(bInformation, 0);
                string serverID = this.tokenAssigner.GetServerIDByToken(userServerTcpIpOnlyText, header.DestUserID);
                this.serviceHub.GetServerSender().Send(serverID, 3, bInformation, true, ActionTypeOnChannelIsBusy.Continue);
                if (User2UserDataTranfered != null)
                {
                    User2UserDataTranfered(userServerTcpIpOnlyText, serverID, bInformation.Length);
                }
                return;
            }
            if (messageType == 12)
            {//ServerCount Refresh
                // The count reported by the sending server, identified by userServerTcpIpOnlyText,
                // replaces the tracked value.
                PerformanceContract p = CompactObjectSerializer.Instance().Deserialize<PerformanceContract>(bInformation, 0);
                this.serverRegistry.SetOnlineUserCount(userServerTcpIpOnlyText, p.OnlineCount);
                return;
            }
            if (messageType == 13)
            {//remove a server token and notify the other servers
                // The body is the raw UTF-8 token; after removing it locally, the unchanged bytes
                // go out under type 13 to every entry on the server manager's online list, using
                // the shorter Send overload.
                string token = System.Text.Encoding.UTF8.GetString(bInformation);
                this.tokenAssigner.RemoveToken(token);
                foreach (string serverToken in this.serviceHub.GetServerManager().GetOnlineUserList())
                {
                    this.serviceHub.GetServerSender().Send(serverToken, messageType, bInformation);
                }
                return;
            }
            if (messageType == 103)
            {//Registration of an application server
                ApplicationServerInfo contract = CompactObjectSerializer.Instance().Deserialize<ApplicationServerInfo>(bInformation, 0);
                this.RegisterServer(contract);
                return;
            }
            if (messageType == 104)
            {//user login
                // Goes through RegisterUser, which also broadcasts the login, whereas type 105
                // uses AddUsers and sends nothing.
                UserData user = CompactObjectSerializer.Instance().Deserialize<UserData>(bInformation, 0);
                this.RegisterUser(user);
                return;
            }
            if (messageType == 105)
            {//sync online user data.
                List<UserData> users = CompactObjectSerializer.Instance().Deserialize<List<UserData>>(bInformation, 0);
                this.AddUsers(users);
                return;
            }
            if (messageType == 106)
            {//NAT's probing information
                UserAddressContract addressContract = CompactObjectSerializer.Instance().Deserialize<UserAddressContract>(bInformation, 0);
                SetUserP2PAddress(addressContract.UserID, addressContract.Address);
                return;
            }
            if (messageType == 108)
            {//application server unregistration
                // Unregistration removes the registry entry first and then every user hosted on
                // that server.
                string serverID = System.Text.Encoding.UTF8.GetString(bInformation);
                this.UnregisterServer(serverID);
                return;
            }
            if (messageType == 109)
            {//user logout
                string userID = System.Text.Encoding.UTF8.GetString(bInformation);
                this.RemoveUser(userID);
                return;
            }
            if (messageType == 107)
            {
                // Tag updates for unknown user IDs are dropped inside SetUserData.
                UserTagContract u = CompactObjectSerializer.Instance().Deserialize<UserTagContract>(bInformation, 0);
                this.SetUserData(u.UserID, u.Tag);
            }
        }

        /// <summary>
        /// Returns the serialized reply for a known query code and null for any other code.
        /// </summary>
        public byte[] HandleQuery(string userServerTcpIpOnlyText, int queryType, byte[] bInformation)
        {
            if (queryType == 101)
            {
                AcmsBaseInfo baseInfo = this.CreateBaseInfo();
                return CompactObjectSerializer.Instance().Serialize<AcmsBaseInfo>(baseInfo);
            }
            if (queryType == 110)
            {
                // Type 110 returns the count through CompactObjectSerializer, while type 115
                // returns the same count as the four raw bytes from BitConverter; callers must
                // decode each one accordingly.
                return CompactObjectSerializer.Instance().Serialize<int>(this.CountUsers);
            }
            if (queryType == 111)//Query Onlie List
            {
                List<string> list = this.GetUserIds();
                return CompactObjectSerializer.Instance().Serialize<List<string>>(list);
            }
            if (queryType == 112)
            {
                string userID = System.Text.Encoding.UTF8.GetString(bInformation);
                // An unknown user yields a null UserData, which is then serialized.
                UserData userData = this.GetUser(userID);

                return CompactObjectSerializer.Instance().Serialize<UserData>(userData);
            }
            if (queryType == 113)
            {//Query whether an user presences
                string userID = System.Text.Encoding.UTF8.GetString(bInformation);
                // BitConverter encodes the bool as a single byte.
                return System.BitConverter.GetBytes(this.IsUserOnLine(userID));
            }
            if (queryType == 114)
            {
                List<string> list = CompactObjectSerializer.Instance().Deserialize<List<string>>(bInformation, 0);
                List<string> ret = this.FilterOnlineUsers(list);

                return CompactObjectSerializer.Instance().Serialize<List<string>>(ret);
            }
            if (queryType == 115)
            {
                return System.BitConverter.GetBytes(this.userManager.Count);
            }
            if (queryType == 102)
            {
                string serverID = System.Text.Encoding.UTF8.GetString(bInformation);
                return System.BitConverter.GetBytes(this.IsServerOnline(serverID));
            }
            if (queryType == 116)//Query the server a user belongs to
            {
                string userID = System.Text.Encoding.UTF8.GetString(bInformation);

                UserData uData = this.userManager.Get(userID);

                // An unknown user gets a null reply instead of an empty byte array.
                if (uData == null)
                {
                    return null;
                }
                else
                {
                    return System.Text.Encoding.UTF8.GetBytes(uData.AppServerID);
                }
            }
            if (queryType == 117)
            { // transfer query among all the other servers.
                // Queries every online server except the requester under type 126 and concatenates
                // their lists without removing duplicates; with three servers online and S1
                // asking, S2's [a] and S3's [a, b] become [a, a, b].
                byte[] ret;

                List<string> value = new List<string>();
                foreach (string token in this.serviceHub.GetServerManager().GetOnlineUserList())
                {
                    if (token != userServerTcpIpOnlyText)//current request server.
                    {
                        ret = this.serviceHub.GetServerSender().Query(token, 126, bInformation);
                        value.AddRange(CompactObjectSerializer.Instance().Deserialize<List<string>>(ret, 0));
                    }
                }

                return CompactObjectSerializer.Instance().Serialize<List<string>>(value);
            }

            return null;
        }

        #endregion

        public AcmsBaseInfo CreateBaseInfo()
        {
            // The header format and the global maximum message length are passed to AcmsBaseInfo
            // as they stand.
            return new AcmsBaseInfo(Info2.MessageHeaderFormat.lweGP6gLci, SOLTADEX.GlobalUtil.MaxLengthOfMessage);
        }

        /// <summary>
        /// The same serialized contract is reused for the move notice and the broadcast, so it is
        /// built once from the new user before any state changes.
        /// </summary>
        public void RegisterUser(UserData user)
        {
            UserServerContract contract = new UserServerContract() { ServerID = user.AppServerID, UserID = user.UserID };
            byte[] data = CompactObjectSerializer.Instance().Serialize<UserServerContract>(contract);

            // The old entry is read before Add replaces it; the new UserData then gets its own
            // tag-changed handler.
            UserData oldUser = this.userManager.Get(user.UserID);
            this.userManager.Add(user.UserID, user);
            user.AddTagChanged(new ESBasic.CbGeneric<UserData>(this.NotifyUserTagChanged));

            // A returning user moved from S1 to S2 makes S1 receive type 125 and leaves both
            // counts unchanged; only a user not seen before raises the count of their server.
            if (oldUser != null)
            {
                ApplicationServerInfo oldServer = this.serverRegistry.GetServer(oldUser.AppServerID);
                if (oldServer != null && user.AppServerID != oldUser.AppServerID)
                {
                    this.serviceHub.GetServerSender().Send(oldServer.ServerID, 125, data, true, ActionTypeOnChannelIsBusy.Continue);
                }
            }
            else
            {
                ApplicationServerInfo server = this.serverRegistry.GetServer(user.AppServerID);
                if (server != null)
                {
                    server.OnlineUserCount += 1;
                }
            }

            // Every online server, including the user's own, receives the registration under type
            // 127.
            foreach (string serverToken in this.serviceHub.GetServerManager().GetOnlineUserList())
            {
                this.serviceHub.GetServerSender().Send(serverToken, 127, data, true, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        /// <summary>
        /// Tag changes are sent under type 124 only to the server that hosts the user.
        /// </summary>
        private void NotifyUserTagChanged(UserData user)
        {
            UserTagContract contract = new UserTagContract() { UserID = user.UserID, Tag = user.Tag };
            byte[] data = CompactObjectSerializer.Instance().Serialize<UserTagContract>(contract);
            this.serviceHub.GetServerSender().Send(user.AppServerID, 124, data, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// Bulk sync with no broadcast; an ID that is already present is replaced without raising
        /// its server's count, so repeated syncs do not inflate the totals.
        /// </summary>
        public void AddUsers(List<UserData> users)
        {
            foreach (UserData user in users)
            {
                bool existed = this.userManager.Contains(user.UserID);
                this.userManager.Add(user.UserID, user);
                user.AddTagChanged(new ESBasic.CbGeneric<UserData>(this.NotifyUserTagChanged));
                ApplicationServerInfo server = this.serverRegistry.GetServer(user.AppServerID);
                if (server != null && !existed)
                {
                    server.OnlineUserCount += 1;
                }
            }
        }

        /// <summary>
        /// Unknown user IDs are ignored; otherwise the tag is set on the stored UserData.
        /// </summary>
        public void SetUserData(string userID, byte[] tag)
        {
            UserData user = this.userManager.Get(userID);
            if (user == null)
            {
                return;
            }
            user.SetTag(tag);
        }

        /// <summary>
        /// An unknown ID returns early, so repeated logouts neither lower the count twice nor
        /// broadcast.
        /// </summary>
        public void RemoveUser(string userID)
        {
            UserData user = this.userManager.Get(userID);
            if (user == null)
            {
                return;
            }
            this.userManager.Remove(userID);

            ApplicationServerInfo server = this.serverRegistry.GetServer(user.AppServerID);
            if (server != null)
            {
                server.OnlineUserCount -= 1;
            }

            UserServerContract contract = new UserServerContract() { ServerID = user.AppServerID, UserID = userID };
            byte[] data = CompactObjectSerializer.Instance().Serialize<UserServerContract>(contract);
            // The removal notice goes under type 128 to every server in the registry, which can be
            // a different set from the server manager's online list used by RegisterUser.
            foreach (ApplicationServerInfo serverInfo in this.serverRegistry.GetAllServers())
            {
                this.serviceHub.GetServerSender().Send(serverInfo.ServerID, 128, data, true, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        public List<UserData> GetAllUsers()
        {
            return this.userManager.GetAll();
        }

        public List<string> GetUserIds()
        {
            return this.userManager.GetKeyList();
        }

        public int CountUsers
        {
            get
            {
                return this.userManager.Count;
            }
        }

        public bool IsUserOnLine(string userID)
        {
            return this.userManager.Contains(userID);
        }

        public UserData GetUser(string userID)
        {
            return this.userManager.Get(userID);
        }

        /// <summary>
        /// A null input gives an empty list; the input order is kept, and a repeated online ID
        /// appears once for each time it is given.
        /// </summary>
        public List<string> FilterOnlineUsers(IEnumerable<string> userIDs)
        {
            List<string> onlineUsers = new List<string>();
            if (userIDs == null)
            {
                return onlineUsers;
            }

            foreach (string userID in userIDs)
            {
                if (this.userManager.Contains(userID))
                {
                    onlineUsers.Add(userID);
                }
            }
            return onlineUsers;
        }

        public void SetUserP2PAddress(string userID, P2PAddress address)
        {
            UserData user = this.userManager.Get(userID);
            if (user != null)
            {
                user.SetP2PAddress(address);
            }
        }

        /// <summary>
        /// Wraps the type and payload in an Information2ServerContract and pushes it under type 120
        /// to each online server.
        /// </summary>
        public void BroadcastInformation(int informationType, byte[] info)
        {
            Information2ServerContract contract = new Information2ServerContract() { InformationType = informationType, Info = info };
            byte[] data = CompactObjectSerializer.Instance().Serialize<Information2ServerContract>(contract);
            foreach (string serverToken in this.serviceHub.GetServerManager().GetOnlineUserList())
            {
                this.serviceHub.GetServerSender().Send(serverToken, 120, data, true, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        public void BroadcastMessage(string message)
        {
            // Plain UTF-8 text, sent under type 121 with no contract wrapper.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(message);
            foreach (string serverToken in this.serviceHub.GetServerManager().GetOnlineUserList())
            {
                this.serviceHub.GetServerSender().Send(serverToken, 121, data, true, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        public byte[] QueryServerInformation(string serverID, int informationType, byte[] info)
        {
            Information2ServerContract contract = new Information2ServerContract() { InformationType = informationType, Info = info };
            byte[] data = CompactObjectSerializer.Instance().Serialize<Information2ServerContract>(contract);
            // Returns the target server's raw reply to type 122 without deserializing it.
            return this.serviceHub.GetServerSender().Query(serverID, 122, data);
        }

        public bool SendInformationToServer(string serverID, int informationType, byte[] info)
        {
            Information2ServerContract contract = new Information2ServerContract() { InformationType = informationType, Info = info };
            byte[] data = CompactObjectSerializer.Instance().Serialize<Information2ServerContract>(contract);
            // Returns true once Send has been called, regardless of whether the message is
            // delivered.
            this.serviceHub.GetServerSender().Send(serverID, 123, data, true, ActionTypeOnChannelIsBusy.Continue);
            return true;
        }

        public void RegisterServer(ApplicationServerInfo serverInfo)
        {
            // Registration is delegated entirely to serverRegistry.LbRtshyrog.
            this.serverRegistry.LbRtshyrog(serverInfo);
        }

        public void UnregisterServer(string serverID)
        {
            // Runs in this order, so when RemoveUsersOfServer broadcasts, the server is already
            // gone from the registry.
            this.serverRegistry.UnregisterServer(serverID);
            this.RemoveUsersOfServer(serverID);
        }

        public bool IsServerOnline(string serverID)
        {
            return this.serverRegistry.IsServerOnline(serverID);
        }

        public int GetOnlineUserCount()
        {
            // Gives the same value as CountUsers.
            return this.userManager.Count;
        }

        public Dictionary<string, string> GetAllServerTokens()
        {
            // Returns whatever map the token assigner holds.
            return this.tokenAssigner.GetAllServerTokens();
        }

        public void ShutdownPlatform()
        {
            this.serviceHub.Close();
        }
    }
}
