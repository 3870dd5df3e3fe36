/*
 * Bridges a local TCP socket used by a web page to the multimedia SDK: Initialize builds the
 * session handler, then a MessageSender over it, then a ClientSession that receives every parsed
 * message. Incoming bytes are decoded, stripped of an optional "index$" prefix and handed to the
 * session, and replies go back through SendMessageToJs to the session's current endpoint. When
 * that endpoint disconnects, the device hub, chat groups and multimedia manager are reset and a
 * logout event is raised. Dispose shuts down the manager, the TCP handler and the device hub.
 */
using System;
using System.Net;
using System.Text;
using CPF.Controls;
using SOLTADEX;
using SOLTADEX.Passive;
using SOLTADEX.Service4Web;
using SOLTADEX.Communication.Basic.Engine.Tcp.StriveServer;
using ESBasic.Loggers;
using ESBasic;
using App.Net.Receive;
using App.Localization;
using AccessControl;
using MultiChatGroups;
using Messaging;
using DeviceHubs;
using ClientSessions;

namespace DesktopCapture.Bridge
{
    /// <summary>
    /// Implements the web service contract and the capture host interface; the session object calls
    /// back into it through RaiseJsMessage and the login and logout raisers.
    /// </summary>
    class CaptureHost : ISoltadexService4Web, IDisposable, CaptureHosts.ICaptureHost
    {                 
        #region 属性和事件

        private IAgileLogger logger;

        private TcpSessionHandler sessionHandler;

        private ClientSession clientSession;

        private MessageSender messageSender;

        /// <summary>
        /// Can be set before Initialize; the value is kept here and copied into the session once it
        /// exists.
        /// </summary>
        private Window window4DesktopCapture;
        public Window Window4DesktopCapture
        {
            get { return window4DesktopCapture; }
            set
            {
                window4DesktopCapture = value;
                // Before Initialize the session is null, so later changes reach it only through
                // this setter.
                clientSession?.SetWindow4DesktopCapture(value);
            }
        }               

        public event CbGeneric<string, MultimediaDeviceType> VideoFrameDiscarded;

        /// <summary>
        /// Omcs服务器登录成功的时候触发
        /// </summary>
        public event CbGeneric<string> LoginSoltadexServer;

        /// <summary>
        /// Omcs服务器登出后触发
        /// </summary>
        public event CbGeneric<string> LogoutSoltadexServer;

        /// <summary>
        /// Stored the same way as the window: held here until Initialize, then forwarded on every
        /// later set.
        /// </summary>
        private Action<IMultimediaManager> callBeforeLogin;
        public Action<IMultimediaManager> CallBeforeLogin
        {
            get { return callBeforeLogin; }
            set
            {
                callBeforeLogin = value;
                clientSession?.SetCallBeforeLogin(value);
            }
        }         

        #endregion

        public CaptureHost()
        {
            this.logger = new EmptyAgileLogger();
        }
        
        public IAgileLogger Logger
        {
            get
            {
                return logger;
            }
        }
        
        /// <summary>
        /// 初始化组件，默认端口为：9910.
        /// </summary>
        public void Initialize()
        {
            this.Initialize(9910);
        }

        /// <summary>
        /// 初始化。
        /// 参数：SDK与WebPage通信用的Tcp端口。
        /// </summary>
        public void Initialize(int port)
        {            
            AccessGate.IsRestricted = true;
            // The same resource string is appended to the end of every packet MessageSender sends,
            // so both directions use one framing string.
            this.sessionHandler = new TcpSessionHandler(port, new DefaultTextContractHelper(new string[] { ResourceStringLoader.LoadResourceString(27304) }));
            this.sessionHandler.SetLocalOnly(true);
            this.sessionHandler.ClientCountChanged += new CbGeneric<int>(this.OnClientCountChanged);
            this.sessionHandler.ClientConnected += new CbGeneric<IPEndPoint>(this.OnClientConnected);
            this.sessionHandler.ClientDisconnected += new CbGeneric<IPEndPoint>(this.OnClientDisconnected);
            this.sessionHandler.MessageReceived += new CbGeneric<IPEndPoint, byte[]>(this.OnMessageReceived);
            // 1024 * 1024 * 10 = 10,485,760 bytes per message.
            this.sessionHandler.SetMaxMessageSize(1024 * 1024 * 10); //10M
            this.sessionHandler.Initialize();

            // Order matters: the sender needs the handler, and the session needs the sender.
            this.messageSender = new MessageSender(this.sessionHandler, logger);            

            this.clientSession = new ClientSession(this.messageSender, logger, this);
            // Pushes values assigned before Initialize into the new session.
            this.clientSession.SetCallBeforeLogin(this.callBeforeLogin);
            this.clientSession.SetWindow4DesktopCapture(this.window4DesktopCapture);

            DeviceHub.GetInstance().SetVideoFrameDiscardedHandler(new CbGeneric<string, MultimediaDeviceType>(this.OnVideoFrameDiscarded));
        }

        private void OnVideoFrameDiscarded(string deviceName, MultimediaDeviceType deviceType)
        {
            VideoFrameDiscarded?.Invoke(deviceName, deviceType);
        }

        private void OnMessageReceived(IPEndPoint endPoint, byte[] data)
        {
            try
            {
                string message = Encoding.UTF8.GetString(data);

                // Drops the final character of each frame; an empty payload makes Substring throw,
                // which the catch below logs.
                message = message.Substring(0, message.Length - 1);

                int requestIndex = -1;

                //每个json包的数据格式为：  [requestIndex]$[jsonMsg]       
                if (message.Contains("$"))
                {
                    string[] parts = message.Split(new char[] { '$' });
                    if (parts.Length > 1)
                    {
                        // "12${...}" gives requestIndex 12; a non-numeric prefix makes TryParse
                        // output 0, and a message with no '$' keeps -1.
                        int.TryParse(parts[0], out requestIndex);

                        // Cuts at the first '$' only, so any '$' inside the JSON body is kept.
                        message = message.Substring(message.IndexOf('$') + 1); //json数据
                    }
                }


                this.clientSession.MessageReceived(endPoint, requestIndex, message);
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ResourceStringLoader.LoadResourceString(27310), ErrorLevel.Standard);
            }
        }

        private void OnClientDisconnected(IPEndPoint endPoint)
        {
            // Disconnects from any endpoint other than the session's own client are ignored, so
            // they do not tear down SDK state.
            if (!endPoint.Equals(this.clientSession.GetClientEndPoint()))
            {
                return;
            }

            string logText = String.Format(ResourceStringLoader.LoadResourceString(27408), endPoint);
            this.logger.LogWithTime(logText);

            //当网页重新加载，或者关闭的时候，sdk得重置资源
            IMultimediaManager manager = MultimediaManagerFactory.GetSingleton();
            if (manager == null)
            {
                return;
            }

            // The user ID is read before Dispose so the logout event can still report it; a null
            // ID means no user was online and no event is raised.
            string userID = manager.Available ? manager.CurrentUserID : null;
            // Device hub and chat groups are cleared before the manager is disposed, so the next
            // page load starts empty.
            DeviceHub.GetInstance().Reset();
            ChatGroupManager.GetInstance().ClearGroups();
            manager.Dispose();
            if (userID != null)
            {
                this.RaiseLogoutSoltadexServer(userID);
            }
        }

        private void OnClientConnected(IPEndPoint endPoint)
        {
            string logText = String.Format(ResourceStringLoader.LoadResourceString(27424), endPoint);
            this.logger.LogWithTime(logText);
        }

        private void OnClientCountChanged(int clientCount)
        {
        }       

        #region IDisposable 成员

        public void Dispose()
        {
            var manager = MultimediaManagerFactory.GetSingleton();
            if (manager != null)
            {
                manager.Dispose();
            }

            // Nulling the handler makes a second Dispose skip the socket shutdown.
            if (this.sessionHandler != null)
            {
                this.sessionHandler.Stop();
                this.sessionHandler.CloseAllClients();
                this.sessionHandler = null;
            }

            DeviceHub.GetInstance().Release();
            this.logger.LogWithTime(ResourceStringLoader.LoadResourceString(27440));
        }
        #endregion

        public void RaiseJsMessage(int requestIndex, string message)
        {
            JsMessageReceived?.Invoke(requestIndex, message);
        }

        public void SendMessageToJs(int requestIndex, string message)
        {
            // Always replies to the endpoint the session currently holds, whichever client sent
            // the request.
            this.messageSender.SendToClient(this.clientSession.GetClientEndPoint(), requestIndex, message);
        }

        public event CbGeneric<int, string> JsMessageReceived;

        /// <summary>
        /// Omcs服务器登出后触发
        /// </summary>
        public void RaiseLogoutSoltadexServer(string deviceName)
        {
            LogoutSoltadexServer?.Invoke(deviceName);
        }

        /// <summary>
        /// Omcs服务器成功登录后触发
        /// </summary>
        public void RaiseLoginSoltadexServer(string deviceName)
        {
            LoginSoltadexServer?.Invoke(deviceName);
        }


        public static string EmptyText = string.Empty;
    }
}
