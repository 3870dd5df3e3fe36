/*
 * Manages UDP peer-to-peer channels to other users, keyed by destination user ID. Initialize
 * stores the local identity and calls StartListener, which opens a UdpTransport2 and sends port
 * probes to serverAddress. OnPortReply reads the server's 4-byte answer as the public port,
 * unhooks itself, builds the session sender in CreateUdpChannel and raises channelReady. After
 * that, session open and close events from the UdpSessionHost add and remove ChannelInfo entries
 * in channels and raise P2PChannelOpened or P2PChannelClosed. Sending, probing, testing and
 * closing look up a user's entry and act on its endpoint, and most of them return early while
 * udpChannel is null.
 */
using ESBasic;
using ESBasic.Loggers;
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Networking;
using Buffers;
using Resources;

namespace P2P.Channels
{
    /// <summary>
    /// P2P应用层, 使用udp协议实现.
    /// </summary>
    internal class P2PChannelManager : IP2PChannel, IPeerChannel, IDisposable, IP2PMessageDispatcher
    {
        /// <summary>
        /// Static, so every instance shares it; Initialize sets it once the probes are sent, before
        /// the server's reply has built the channel.
        /// </summary>
        internal static bool IsInitialized;
        /// <summary>
        /// Relay sender passed to Initialize; Exit, SendUserData, RegisterPort and DispatchToUser
        /// forward through it.
        /// </summary>
        private ChannelSender messageSender;
        /// <summary>
        /// Endpoint that StartListener probes and OnPortReply matches replies against;
        /// StartListener dereferences it, so it has to be set before Initialize or RestartListener
        /// runs.
        /// </summary>
        private AgileIPE serverAddress;
        /// <summary>
        /// Null until OnPortReply calls CreateUdpChannel and again after CloseAllChannels; most
        /// public methods treat null as "not ready" and return early.
        /// </summary>
        private global::Channels.ChannelSender udpChannel;
        private string myUserID;
        public string PublicIp;
        private AgileIPE publicEndPoint;
        /// <summary>
        /// Keyed by destination user ID; OnSessionOpened fills it, and OnSessionClosed,
        /// CloseChannel and CloseAllChannels remove entries.
        /// </summary>
        private SafeDictionary<string, ChannelInfo> channels = new SafeDictionary<string, ChannelInfo>();
        private ChannelSettings settings;
        private bool isReliable;
        private P2PSessionMessageTypeRoom messageTypeRoom;
        private IAgileLogger logger;
        /// <summary>
        /// Port read from the server's 4-byte reply; CloseAllChannels resets it to 0.
        /// </summary>
        private int publicPort;
        private UdpTransport2 udpTransport;

        /// <summary>
        /// Empty default delegates let these be invoked without a null check, unlike the private
        /// events below, which are checked before each call.
        /// </summary>
        public event CbGeneric<ChannelInfo> P2PChannelOpened = delegate { };
        public event CbGeneric<ChannelInfo> P2PChannelClosed = delegate { };

        private event CbGeneric channelReady;
        /// <summary>
        /// IP为消息中收到的IP地址
        /// </summary>
        private event CbGeneric<IPEndPoint, string> dataReceived;
        private event CbGeneric<IPEndPoint, IdListPayload> messageReceived;
        private event CbGeneric<IPEndPoint> disconnected;
        private event CbGeneric<IPEndPoint, string, ushort> connected;

        public void AddReadyHandler(CbGeneric handler)
        {
            this.channelReady += handler;
        }

        public void RemoveReadyHandler(CbGeneric handler)
        {
            this.channelReady -= handler;
        }

        public void SetConfig(ChannelSettings config)
        {
            this.settings = config;
        }

        public bool GetIsReliable()
        {
            return this.isReliable;
        }

        public void SetIsReliable(bool reliable)
        {
            this.isReliable = reliable;
        }

        public void SetMessageTypeRoom(P2PSessionMessageTypeRoom room)
        {
            this.messageTypeRoom = room;
        }

        public void SetLogger(IAgileLogger agileLogger)
        {
            // After SetLogger(null), logger.Log still has an object to call.
            this.logger = agileLogger ?? new EmptyAgileLogger();
        }

        public int GetConnectionCount()
        {
            return this.udpTransport.GetLocalPort();
        }

        public int GetPublicPort()
        {
            return this.publicPort;
        }

        public UdpSessionHost GetUdpSession()
        {
            // Dereferences udpChannel, so it throws NullReferenceException before the port reply
            // arrives or after CloseAllChannels.
            return this.udpChannel.qo1xQK2HDff();
        }

        /// <summary>
        /// 创建 P2P 应用层连接通道并开始工作
        /// </summary>
        /// <param name="myUserID">本地用户ID</param>
        /// <param name="publicIP">本地公网IP</param>
        /// <param name="sender">P2P应用层消息发送器</param>
        public void Initialize(string myUserID, string publicIP, ChannelSender sender)
        {
            // The fields are stored before StartListener because a reply can come back at once,
            // and OnPortReply reads PublicIp while CreateUdpChannel reads myUserID.
            this.myUserID = myUserID;
            this.PublicIp = publicIP;
            this.messageSender = sender;

            this.StartListener();
            // The channel may not exist yet at this point; register with AddReadyHandler to learn
            // when it does.
            IsInitialized = true;
        }

        /// <summary>
        /// 开启Udp端口并向服务器发送端口探测包
        /// </summary>
        private void StartListener()
        {
            // Each call creates a fresh transport, so after RestartListener both the lock in
            // OnPortReply and the probe handler belong to the new one.
            this.udpTransport = new UdpTransport2(0);
            // The handler is attached before any probe goes out, so a fast reply is not missed.
            this.udpTransport.AddDataReceived(new CbGeneric<IPEndPoint, byte[]>(this.OnPortReply));
            this.udpTransport.Initialize();

            // The probe body is the four bytes of this int in machine byte order.
            byte[] probe = BitConverter.GetBytes(123456);
            // UDP may drop datagrams, so three probes go out 10 ms apart; OnPortReply acts on the
            // first valid reply only, and the caller blocks about 30 ms.
            for (int i = 0; i < 3; i++)
            {
                this.udpTransport.Send(probe, this.serverAddress.IPEndPoint);
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// 开启P2P应用层连接通道
        /// </summary>
        private void CreateUdpChannel()
        {
            // this.settings must already be set through SetConfig, and every value is applied
            // before dVGRfobTff receives the transport, this manager and myUserID.
            this.udpChannel = new global::Channels.ChannelSender();
            this.udpChannel.MZQxQmOscba(this.settings.NZKx6xstLbv());
            this.udpChannel.kpLxQeQRbXI(this.settings.lbZxQbSgWWv());
            this.udpChannel.tTZxDgncf5O(this.logger);
            this.udpChannel.iy8xQyduq43(this.settings.k4axQgFDorY());
            this.udpChannel.uUrxQJfQkiD(this.settings.fB1xQ4nSFCp());
            this.udpChannel.gwQxQ84Ef7C(0);
            this.udpChannel.qdgxQOKqKEU(this.settings.WaqxQI5RHjT());
            this.udpChannel.MGQx6UQpLfx(this.settings.Gqex6M8Yyyk());
            this.udpChannel.dVGRfobTff(this.udpTransport, true, this, this.myUserID);
            ///模块: P2PSession
            this.udpChannel.qo1xQK2HDff().UdpSessionClosed += new CbGeneric<SessionBase, CloseReason>(this.OnSessionClosed);
            this.udpChannel.qo1xQK2HDff().UdpSessionOpened += new CbGeneric<SessionBase>(this.OnSessionOpened);
        }

        /// <summary>
        /// 关闭P2P连接
        /// </summary>
        /// <param name="session"></param>
        private void OnSessionClosed(SessionBase session, CloseReason reason)
        {
            // Sessions for which l6dxCDNoAMT() returns false are ignored, here and in
            // OnSessionOpened.
            if (!session.l6dxCDNoAMT()) return;

            // The value of sNBxCi3ycfE() is the same key OnSessionOpened stored the entry under.
            ChannelInfo info = this.channels.Get(session.sNBxCi3ycfE());
            // When CloseChannel has already removed and announced the entry, a later session close
            // raises no second P2PChannelClosed.
            if (info == null) return;

            this.channels.Remove(session.sNBxCi3ycfE()); ///通知好友，连接正常关闭
            this.P2PChannelClosed(info);
        }

        /// <summary>
        /// 内部打洞处理
        /// </summary>
        /// <param name="session"></param>
        private void OnSessionOpened(SessionBase session)
        {
            if (!session.l6dxCDNoAMT()) return;

            ChannelInfo info = new ChannelInfo(session.sNBxCi3ycfE(), ChannelType.P2P, new AgileIPE(session.AOAxC6BKbd3()), DateTime.Now, true, false);
            // The current isReliable is passed by value, so SetIsReliable affects only channels
            // opened afterwards.
            info.K9RWDiUbYm(this.isReliable);
            // Contains is checked before Add, so P2PChannelOpened fires only when the user had no
            // entry; a repeat open for the same user raises no event.
            bool existed = this.channels.Contains(session.sNBxCi3ycfE());
            this.channels.Add(session.sNBxCi3ycfE(), info);
            if (!existed)
            {
                this.P2PChannelOpened(info);   //通知自己打洞完成
            }
        }

        /// <summary>
        /// 服务器返回的端口探测包
        /// </summary>
        /// <param name="endPoint"></param>
        /// <param name="data"></param>
        private void OnPortReply(IPEndPoint endPoint, byte[] data)
        {
            UdpTransport2 transport = this.udpTransport;
            // The lock stops two replies handled at once from both passing the udpChannel null
            // check and building two channels.
            lock (transport)
            {
                try
                {
                    // Once the first valid reply has built the channel, duplicate replies to the
                    // other probes are dropped here.
                    if (this.udpChannel != null) return;
                    if (!endPoint.Equals(this.serverAddress.IPEndPoint)) return;
                    // The reply must be exactly one Int32; for example, bytes 50 C3 00 00 read on
                    // a little-endian machine give port 50000.
                    if (data.Length != 4) return;

                    this.publicPort = BitConverter.ToInt32(data, 0);  //分析出包中的UDP端口号,保存下来
                    this.publicEndPoint = new AgileIPE(this.PublicIp, this.publicPort);
                    // A new delegate over the same method and target equals the one added in
                    // StartListener, so this removes it.
                    this.udpTransport.RemoveDataReceived(new CbGeneric<IPEndPoint, byte[]>(this.OnPortReply));
                    this.CreateUdpChannel();

                    // channelReady runs inside the lock, so a slow handler also holds up other
                    // replies on this transport.
                    if (this.channelReady != null)
                    {
                        this.channelReady();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, such as one from CreateUdpChannel when settings was never
                    // set, is logged at ErrorLevel.High and not rethrown into the transport.
                    this.logger.Log(ex, ResourceDecoder.ReadEmbeddedString(15228), ErrorLevel.High);
                }
            }
        }

        /// <summary>
        /// 关闭所有P2P通道
        /// </summary>
        public void CloseAllChannels()
        {
            // Returns at once when there is no channel; otherwise it closes the sessions through
            // the host, then clears the map, resets the port and disposes the sender.
            if (this.udpChannel == null) return;

            this.udpChannel.qo1xQK2HDff().QArxCsJkW7t();
            this.channels.Clear();
            this.publicPort = 0;
            this.udpChannel.Dispose();
            this.udpChannel = null;
        }

        /// <summary>
        /// 重新开启Udp端口并探测
        /// </summary>
        public void RestartListener()
        {
            // OnPortReply builds a channel only while udpChannel is null, so CloseAllChannels has
            // to run first for a restart to create a new one.
            this.StartListener();
        }

        /// <summary>
        /// 读取所有已经建立联系的P2P通道
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ChannelInfo> GetAllChannels()
        {
            return this.channels.ToDictionary();
        }

        /// <summary>
        /// 读取指定userID的P2P通道
        /// </summary>
        /// <param name="destUserID"></param>
        /// <returns></returns>
        public ChannelInfo GetChannel(string destUserID)
        {
            // Returns null for an unknown user ID; several methods below rely on that.
            return this.channels.Get(destUserID);
        }

        /// <summary>
        /// 处理用户地址信息
        /// </summary>
        /// <param name="userAddressInfo">用户地址信息</param>
        public void ConnectUser(UserAddressInfo userAddressInfo)
        {
            // Runs synchronously: each SendProbes call sleeps 300 ms, so the caller blocks 300 ms
            // when the public IPs match and up to 600 ms otherwise.
            this.PunchHoles(userAddressInfo);
        }

        /// <summary>
        /// 处理用户地址信息
        /// </summary>
        /// <param name="userAddressInfo">用户地址信息</param>
        public void ConnectUserInBackground(UserAddressInfo userAddressInfo)
        {
            ///打洞过程使用异步方式,因为打洞速度较慢.
            Task.Run(() => this.ConnectUser(userAddressInfo));
        }

        private void PunchHoles(UserAddressInfo userAddressInfo)
        {
            // Nothing is sent, and nothing is reported, when the channel is not built or the peer
            // has no P2PAddress.
            if (this.udpChannel == null || userAddressInfo.P2PAddress == null) return;
            // When both public IPs match, only the peer's private endpoint is probed.
            if (this.PublicIp == userAddressInfo.P2PAddress.PublicIP)
            {
                this.SendProbes(userAddressInfo.UserID, new IPEndPoint(IPAddress.Parse(userAddressInfo.P2PAddress.PrivateIP), userAddressInfo.P2PAddress.PrivateUdpPort));
                return;
            }

            // Otherwise the public endpoint is probed first if its port is above 0, then the
            // private one; with PublicUdpPort 0 only one 300 ms round runs.
            if (userAddressInfo.P2PAddress.PublicUdpPort > 0)
                this.SendProbes(userAddressInfo.UserID, new IPEndPoint(IPAddress.Parse(userAddressInfo.P2PAddress.PublicIP), userAddressInfo.P2PAddress.PublicUdpPort));

            this.SendProbes(userAddressInfo.UserID, new IPEndPoint(IPAddress.Parse(userAddressInfo.P2PAddress.PrivateIP), userAddressInfo.P2PAddress.PrivateUdpPort));
        }

        private void SendProbes(string destUserID, IPEndPoint endPoint)
        {
            // destUserID is not used here; the session that opens later supplies the user ID
            // through OnSessionOpened.
            if (this.udpChannel == null) return;
            // Three probes, 100 ms apart, on the calling thread.
            for (int i = 0; i < 3; i++)
            {
                this.udpChannel.qo1xQK2HDff().xXgxCCQBCoU(endPoint);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 下线
        /// </summary>
        /// <param name="destUserID"></param>
        public void CloseChannel(string destUserID)
        {
            // Removes the entry and raises P2PChannelClosed here, so OnSessionClosed later finds
            // no entry and stays silent.
            if (this.udpChannel == null) return;
            ChannelInfo info = this.channels.Get(destUserID);
            if (info == null) return;

            this.udpChannel.qo1xQK2HDff().k3FxCAkwLdY(info.KH6W121U7a().IPEndPoint);
            this.channels.Remove(destUserID);
            this.P2PChannelClosed(info);
        }

        /// <summary>
        /// 判断是否存在P2P通道
        /// </summary>
        /// <param name="destUserID"></param>
        /// <returns></returns>
        public bool IsP2PChannelExist(string destUserID)
        {
            return this.channels.Contains(destUserID);
        }

        /// <summary>
        /// 测试P2P通道
        /// </summary>
        /// <param name="destUserID"></param>
        /// <returns> 返回 null ： 通道尚未启动或不存在; 返回true ：测试成功；返回false：测试失败.</returns>
        public bool? IsChannelReachable(string destUserID)
        {
            // Null, rather than false, means there is no channel or no entry for the user, so
            // callers can tell that apart from a failed test.
            if (this.udpChannel == null) return null;

            ChannelInfo info = this.GetChannel(destUserID);
            if (info == null) return null;
            return this.udpChannel.qo1xQK2HDff().B8dxleovGcf(info.KH6W121U7a().IPEndPoint);
        }

        /// <summary>
        /// 发送P2P消息
        /// </summary>
        /// <param name="destUserID">目的对象UserID</param>
        /// <param name="message">消息</param>
        /// <param name="sendWhenIdle">为true时等通道空闲后发送</param>
        /// <param name="action">当P2P通道繁忙的时候采取的动作</param>
        public bool SendMessage(string destUserID, Message message, bool sendWhenIdle, ActionTypeOnChannelIsBusy action)
        {
            // Returns false without logging when the channel is not built, the user is unknown, or
            // BegWyA7hlC() is false.
            if (this.udpChannel == null)
            {
                return false;
            }

            ChannelInfo info = this.channels.Get(destUserID);
            if (info == null || !info.BegWyA7hlC()) return false;
            try
            {
                // The flag picks SendWhenIdle or TrySend; both get the same endpoint and busy
                // action.
                if (sendWhenIdle)
                {
                    this.udpChannel.SendWhenIdle(info.KH6W121U7a().IPEndPoint, message, action);
                }
                else
                {
                    this.udpChannel.TrySend(info.KH6W121U7a().IPEndPoint, message, action);
                }
                // MessageSent is recorded only after either send returns without throwing.
                info.MessageSent();

                return true;
            }
            catch (Exception exp)
            {
                // A true result means only that the send call returned; an exception is logged and
                // turned into false.
                this.logger.Log(exp, ResourceDecoder.ReadEmbeddedString(15454), ErrorLevel.High);
                return false;
            }
        }

        public void AddDataHandler(CbGeneric<IPEndPoint, string> handler)
        {
            this.dataReceived += handler;
        }

        public void RemoveDataHandler(CbGeneric<IPEndPoint, string> handler)
        {
            this.dataReceived -= handler;
        }

        public void AddMessageHandler(CbGeneric<IPEndPoint, IdListPayload> handler)
        {
            this.messageReceived += handler;
        }

        public void RemoveMessageHandler(CbGeneric<IPEndPoint, IdListPayload> handler)
        {
            this.messageReceived -= handler;
        }

        public void AddDisconnectHandler(CbGeneric<IPEndPoint> handler)
        {
            this.disconnected += handler;
        }

        public void RemoveDisconnectHandler(CbGeneric<IPEndPoint> handler)
        {
            this.disconnected -= handler;
        }

        public void AddConnectHandler(CbGeneric<IPEndPoint, string, ushort> handler)
        {
            this.connected += handler;
        }

        public void RemoveConnectHandler(CbGeneric<IPEndPoint, string, ushort> handler)
        {
            this.connected -= handler;
        }

        #region P2P传话部分
        /// <summary>
        /// 发送P2P传话消息.
        /// </summary>
        /// <param name="destUserID">目的端ID</param>
        public void Exit(string destUserID)
        {
            // Does nothing until OnPortReply has set publicEndPoint.
            if (this.publicEndPoint != null)
            {
                this.messageSender.VLOxfzJCMF1(this.publicEndPoint, destUserID);
            }
        }
        #endregion

        #region 消息转发
        public void SendUserData(string szUserID, AgileIPE iPE, string szIP)
        {
            this.messageSender.TOrxfdGw6Fi(szUserID, iPE, szIP);
        }

        public void RegisterPort(string szUserID, ushort usPort)
        {
            this.messageSender.mlgxGtapX9w(szUserID, usPort);
        }

        public void DispatchToUser(IPEndPoint iPE, IdListPayload payload)
        {
            string destUserID = null;
            // Linear search for the entry whose endpoint equals iPE; the first match wins.
            foreach (ChannelInfo channel in this.channels.GetAll())
            {
                if (channel.KH6W121U7a().Equals(new AgileIPE(iPE)))
                {
                    destUserID = channel.DestUserID;
                    break;
                }
            }
            // When no entry matches, destUserID stays null and is still passed to clixfKcAtQG.
            this.messageSender.clixfKcAtQG(destUserID, payload);
        }

        public void DispatchMessage(string szUserID, IdListPayload payload)
        {
            ChannelInfo one = this.GetChannel(szUserID);
            // A message for an unknown user is dropped silently.
            if (one == null) return;

            if (this.messageReceived != null)
            {
                // Subscribers receive the stored channel's endpoint, not the address the payload
                // came from.
                this.messageReceived(one.KH6W121U7a().IPEndPoint, payload);
            }
        }

        public void RaiseDataReceived(IPEndPoint endPoint, string data)
        {
            if (this.dataReceived != null)
            {
                this.dataReceived(endPoint, data);
            }
        }

        public void RaiseConnect(string destUserID, ushort destUdpPublicPort)
        {
            ChannelInfo one = this.GetChannel(destUserID);
            // Nothing is raised for an unknown user; otherwise handlers get the stored endpoint
            // with the ID and port passed in.
            if (one == null) return;

            if (this.connected != null)
            {
                this.connected(one.KH6W121U7a().IPEndPoint, destUserID, destUdpPublicPort);
            }
        }
        #endregion

        public void RaiseDisconnect(string destUserId, IPEndPoint endPoint)
        {
            // Subscribers receive only the endpoint passed in.
            if (this.disconnected != null)
            {
                this.disconnected(endPoint);
            }
        }

        /// <summary>
        /// 释放P2P通道
        /// </summary>
        public void Dispose()
        {
            // Returns at once when no channel was built; otherwise it disposes the sender but
            // leaves the field and the channels map as they are.
            if (this.udpChannel == null) return;
            this.udpChannel.Dispose();
        }
    }
}
