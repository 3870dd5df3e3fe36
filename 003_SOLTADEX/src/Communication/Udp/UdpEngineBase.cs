/*
 * Provides the base for a UDP engine that binds a socket supplied by a subclass, parses received
 * datagrams into messages, routes each one to a dispatcher and sends back any reply. The
 * configuration properties must be set before Initialize, which reads them once. Initialize
 * configures the bound client, optionally wraps it in EnhancedUdpEngine, builds the parser and
 * subscribes OnDataReceived. Incoming data then flows from OnDataReceived through the parser to
 * SendReply, MessageDispatcher and udpSocket.Post. SendMessage and PostMessage send caller-built
 * messages after a size check. Events are raised through an EventSafeTrigger whose logger follows
 * EsfLogger, and Dispose closes the socket and raises EngineDisposed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ESBasic;
using ESBasic.Loggers;

namespace Communication.Udp
{
    /// <summary>基于UDP的通讯引擎的基类。</summary>
    internal abstract class UdpEngineBase : IDisposable, IEngine, IMessageCommitter
    {
        // 区块体的最大字节数,不包括区块头的字节数。
        public const int MaxUdpPayloadSize = 65507;
        /// <summary>
        /// Null until Initialize, which assigns either the bound client itself or an
        /// EnhancedUdpEngine wrapping it.
        /// </summary>
        protected UdpSocket udpSocket;
        /// <summary>
        /// Starts with an empty logger; the EsfLogger setter swaps in the real one.
        /// </summary>
        private ESBasic.Helpers.EventSafeTrigger eventSafeTrigger = new ESBasic.Helpers.EventSafeTrigger(new EmptyAgileLogger(), "SOLTADEX.Communication.Basic.Engine.Udp.BaseUdpEngine");
        /// <summary>
        /// When false, Initialize overwrites IPAddress with the address the bound client reports;
        /// when true, IPAddress keeps whatever was assigned.
        /// </summary>
        protected bool autoDetectLocalIp = true;
        private MessageParser messageParser;

        /// <summary>
        /// Called once per Initialize; all socket configuration that follows is applied to the
        /// client it returns.
        /// </summary>
        protected abstract BoundUdpClient BindUdpClient();

        private DateTime createTime = DateTime.Now;
        private int serverID;
        /// <summary>构造UDP引擎时，默认给的监听端口。</summary>
        protected int port = 8000;
        private string ipAddress;
        protected ProtocolMessageRouter messageDispatcher;
        protected IAgileLogger esfLogger = new EmptyAgileLogger();
        private ContractFormat contractFormatStyle;
        private ContractSerializer contractHelper;
        private int socketSendBuffSize = 8192;
        private int socketReceiveBuffSize = 8192;
        /// <summary>
        /// The default of 1024 is the send-side limit in SendMessage and PostMessage. It is also
        /// passed to the parser and to EnhancedUdpEngine.
        /// </summary>
        private int maxMessageSize = 1024;
        /// <summary>
        /// Read only inside Initialize, so changing it afterwards does not switch modes.
        /// </summary>
        private bool useEnhancedUdp;
        /// <summary>
        /// Set by Dispose; once true, OnUdpClientError stops logging.
        /// </summary>
        private bool disposed;

        public event CbGeneric<Message> MessageReceived;

        public event CbGeneric<IPEndPoint, Message> MessageSent;

        public event CbGeneric<IPEndPoint, InvalidMessageInfo> InvalidMessageReceived;

        public int ServerID
        {
            get
            {
                return this.serverID;
            }
            set
            {
                this.serverID = value;
            }
        }

        public PeerStatus ProtocolType
        {
            get
            {
                // Always returns the same constant, independent of configuration.
                return PeerStatus.FHhaLC1K9;
            }
        }

        public DateTime CreateTime
        {
            get
            {
                return this.createTime;
            }
        }

        public event CbGeneric<IEngine> EngineDisposed;

        public int Port
        {
            get
            {
                // Initialize replaces any value set earlier with the port the bound client reports
                // through hH9gfw35T.
                return this.port;
            }
            set
            {
                this.port = value;
            }
        }

        public string IPAddress
        {
            get
            {
                return this.ipAddress;
            }
            set
            {
                this.ipAddress = value;
            }
        }

        /// <summary>相应消息的调度者；
        /// <para>在该引擎内部，消息的响应过程是由该调度者来完成的。</para></summary>
        public ProtocolMessageRouter MessageDispatcher
        {
            get
            {
                return this.messageDispatcher;
            }
            set
            {
                this.messageDispatcher = value;
            }
        }

        /// <summary> Logger 提供者. </summary>
        public IAgileLogger EsfLogger
        {
            get
            {
                return this.esfLogger;
            }
            set
            {
                // A null assignment is ignored and the previous logger stays in place.
                if (value != null)
                {
                    this.esfLogger = value;
                    this.eventSafeTrigger.AgileLogger = value;
                    // Only reaches an EnhancedUdpEngine that already exists. Before Initialize,
                    // the logger reaches it when Initialize creates it.
                    if (this.udpSocket is EnhancedUdpEngine)
                    {
                        EnhancedUdpEngine rudpClient = (EnhancedUdpEngine)this.udpSocket;
                        rudpClient.EsfLogger = value;
                    }
                }
            }
        }

        /// <summary>契约定义形式。</summary>
        public ContractFormat ContractFormatStyle
        {
            get
            {
                return this.contractFormatStyle;
            }
            set
            {
                this.contractFormatStyle = value;
            }
        }

        /// <summary>契约帮助器。</summary>
        public ContractSerializer ContractHelper
        {
            get
            {
                return this.contractHelper;
            }
            set
            {
                this.contractHelper = value;
            }
        }

        /// <summary>指定连接的socket的send buffer大小。</summary>
        public int SocketSendBuffSize
        {
            get
            {
                return this.socketSendBuffSize;
            }
            set
            {
                // Like the receive size, this is read only in Initialize.
                this.socketSendBuffSize = value;
            }
        }

        /// <summary>指定连接的socket的receive buffer大小。</summary>
        public int SocketReceiveBuffSize
        {
            get
            {
                return this.socketReceiveBuffSize;
            }
            set
            {
                this.socketReceiveBuffSize = value;
            }
        }

        /// <summary>消息的最大字节数。</summary>
        public int MaxMessageSize
        {
            get
            {
                return this.maxMessageSize;
            }
            set
            {
                this.maxMessageSize = value;
            }
        }

        /// <summary>是否使用增强的UDP。</summary>
        public bool UseEnhancedUdp
        {
            get
            {
                return this.useEnhancedUdp;
            }
            set
            {
                this.useEnhancedUdp = value;
            }
        }

        public IEnhancedUdpClient EnhancedUdpClient
        {
            get
            {
                // Null before Initialize, or when udpSocket does not implement IEnhancedUdpClient.
                return this.udpSocket as IEnhancedUdpClient;
            }
        }

        /// <summary>是否已经被释放</summary>
        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        /// <summary>初始化引擎。</summary>
        public void Initialize()
        {
            // Steps run in order: configure the bound client, read its port, pick the socket
            // wrapper, then build the parser and attach the receive handler.
            BoundUdpClient lBindUdpClient = this.BindUdpClient();
            lBindUdpClient.fjAVoX7La(this.esfLogger);
            lBindUdpClient.Rww7QUFPM += new CbGeneric<Exception>(this.OnUdpClientError);
            lBindUdpClient.iw(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.socketSendBuffSize);
            lBindUdpClient.iw(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.socketReceiveBuffSize);
            // The control code is the bitwise OR 2147483648 | 402653184 | 12 = 2550136844. The int
            // cast keeps the bits, giving -1744830452. It is passed with a one-byte input buffer
            // holding Convert.ToByte(false), which is 0.
            uint num1 = 2147483648U;
            uint num2 = 402653184U;
            uint dwIoControlCode = num1 | num2 | 12U;
            lBindUdpClient.VTMncXdHM((int)dwIoControlCode, new byte[1]
            {
                Convert.ToByte(false)
            }, null);
            // Reading the port back means a subclass that binds to port 0 still publishes the real
            // port through Port.
            this.port = lBindUdpClient.hH9gfw35T();
            if (!this.autoDetectLocalIp)
                this.ipAddress = lBindUdpClient.tEQhLfitP().ToString();
            // In enhanced mode the bound client is handed to EnhancedUdpEngine together with
            // maxMessageSize. Otherwise lBindUdpClient.vHNqUmFgW is called and the client itself
            // becomes udpSocket.
            if (this.useEnhancedUdp)
            {
                EnhancedUdpEngine rudpClient = new EnhancedUdpEngine();
                rudpClient.EsfLogger = this.esfLogger;
                rudpClient.j0XmTns63(lBindUdpClient, this.maxMessageSize);
                this.udpSocket = rudpClient;
            }
            else
            {
                lBindUdpClient.vHNqUmFgW();
                this.udpSocket = lBindUdpClient;
            }
            // The parser captures the contract settings, maxMessageSize and serverID as they are
            // now. Changing those properties later does not rebuild it.
            this.messageParser = MessageProcessorFactory.j0XmTns63(this.contractFormatStyle, this.contractHelper, this.maxMessageSize, this.serverID);
            // Attached only after messageParser is assigned, since OnDataReceived uses it.
            this.udpSocket.DataReceived += new CbGeneric<IPEndPoint, byte[]>(this.OnDataReceived);
        }

        private void OnUdpClientError(Exception a)
        {
            // Errors reported after Dispose are dropped instead of logged.
            if (!this.disposed)
                this.esfLogger.Log(a, "", ErrorLevel.High);
        }

        private void OnDataReceived(IPEndPoint a, byte[] b)
        {
            try
            {
                // A result whose oGNpZfWEM is true goes on to dispatch. Any other result is logged
                // and raised as InvalidMessageReceived with its endpoint and vHNqUmFgW value.
                ParseResult fourArgsResult = this.messageParser.JLvAz6oO5x(a, b);
                if (fourArgsResult != null && fourArgsResult.oGNpZfWEM())
                {
                    this.SendReply(fourArgsResult.j0XmTns63(), fourArgsResult.ubsQeNHGa());
                }
                else
                {
                    this.esfLogger.Log(TextCodec.eu("RQByAHIAbwByAE0AZQBzAHMAYQBnAGUA"), string.Format(TextCodec.eu("UwBvAHUAcgBjAGUAIABBAGQAZAByAGUAcwBzADoAewAwAH0AIAAsAE0AZQBzAHMAYQBnAGUASQBuAHYAYQBsAGkAZABUAHkAcABlADoAewAxAH0A"), (object)fourArgsResult.j0XmTns63(), (object)fourArgsResult.vHNqUmFgW()), TextCodec.eu("TwBNAEMAUwAuAEMAbwBtAG0AdQBuAGkAYwBhAHQAaQBvAG4ALgBCAGEAcwBpAGMALgBFAG4AZwBpAG4AZQAuAFUAZABwAC4AQgBhAHMAZQBVAGQAcABFAG4AZwBpAG4AZQAuAEQAbwBEAGUAdABlAGMAdAA="), ErrorLevel.Standard);
                    this.eventSafeTrigger.Action<IPEndPoint, InvalidMessageInfo>(TextCodec.eu("SQBuAHYAYQBsAGkAZABNAGUAcwBzAGEAZwBlAFIAZQBjAGUAaQB2AGUAZAA="), this.InvalidMessageReceived, fourArgsResult.j0XmTns63(), fourArgsResult.vHNqUmFgW());
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing or from the invalid-message handlers are logged at High
                // level and not rethrown.
                this.esfLogger.Log(ex, TextCodec.eu("TwBNAEMAUwAuAEMAbwBtAG0AdQBuAGkAYwBhAHQAaQBvAG4ALgBCAGEAcwBpAGMALgBFAG4AZwBpAG4AZQAuAFUAZABwAC4AQgBhAHMAZQBVAGQAcABFAG4AZwBpAG4AZQAuAEQAbwBEAGUAdABlAGMAdAA="), ErrorLevel.High);
            }
        }

        protected void SendReply(IPEndPoint a, Message b)
        {
            try
            {
                // MessageReceived fires for every parsed message before dispatch, whether or not a
                // reply follows.
                eventSafeTrigger.Action<Message>("", MessageReceived, b);
                // A null result means no reply is sent. If MessageDispatcher was never set, this
                // throws and the catch logs it.
                Message result = messageDispatcher.lKWAyqLwLp(b);
                if (result != null)
                {
                    byte[] message = result.ToStream();
                    // The reply goes back to the endpoint the request came from, and MessageSent
                    // fires only after Post returns.
                    udpSocket.Post(message, a);
                    eventSafeTrigger.Action<IPEndPoint, Message>(TextCodec.eu("TQBlAHMAcwBhAGcAZQBTAGUAbgB0AA=="), MessageSent, a, result);
                }
            }
            catch (Exception ex)
            {
                esfLogger.Log(ex, TextCodec.eu("TwBNAEMAUwAuAEMAbwBtAG0AdQBuAGkAYwBhAHQAaQBvAG4ALgBCAGEAcwBpAGMALgBFAG4AZwBpAG4AZQAuAFUAZABwAC4AQgBhAHMAZQBVAGQAcABFAG4AZwBpAG4AZQAuAEgAYQBuAGQAbABlAE0AZQBzAHMAYQBnAGUA"), ErrorLevel.High);
            }
        }

        /// <summary> 發送消息.</summary>
        public void SendMessage(Message a, IPEndPoint b)
        {
            // A null message is ignored without raising MessageSent.
            if (a == null)
                return;
            byte[] message = a.ToStream();
            // With the default limit of 1024, a 1024-byte serialized message is sent and a
            // 1025-byte one throws before anything reaches the socket.
            if ((long)message.Length > (long)this.maxMessageSize)
                throw new Exception(string.Format(TextCodec.eu("UwBpAHoAZQAgAG8AZgAgAG0AZQBzAHMAYQBnAGUAIAB0AG8AIABiAGUAIABzAGUAbgB0ACAAbwB2AGUAcgBmAGwAbwB3ACEAIABNAGUAcwBzAGEAZwBlACAAdAB5AHAAZQAgAGkAcwAgAHsAMAB9AC4A"), (object)a.Header.MessageType));
            // This method uses Send where PostMessage uses Post; the two methods are otherwise
            // identical.
            this.udpSocket.Send(message, b);
            this.eventSafeTrigger.Action<IPEndPoint, Message>(TextCodec.eu("TQBlAHMAcwBhAGcAZQBTAGUAbgB0AA=="), this.MessageSent, b, a);
        }

        /// <summary> 發送消息.</summary>
        public void PostMessage(Message a, IPEndPoint b)
        {
            if (a == null)
                return;
            byte[] message = a.ToStream();
            if ((long)message.Length > (long)this.maxMessageSize)
                throw new Exception(string.Format(TextCodec.eu("UwBpAHoAZQAgAG8AZgAgAG0AZQBzAHMAYQBnAGUAIAB0AG8AIABiAGUAIABzAGUAbgB0ACAAbwB2AGUAcgBmAGwAbwB3ACEAIABNAGUAcwBzAGEAZwBlACAAdAB5AHAAZQAgAGkAcwAgAHsAMAB9AC4A"), (object)a.Header.MessageType));
            this.udpSocket.Post(message, b);
            this.eventSafeTrigger.Action<IPEndPoint, Message>(TextCodec.eu("TQBlAHMAcwBhAGcAZQBTAGUAbgB0AA=="), this.MessageSent, b, a);
        }

        /// <summary> Dispose(). </summary>
        public void Dispose()
        {
            // The flag is set before Close, so errors reported during Close are not logged by
            // OnUdpClientError. Dispose expects Initialize to have assigned udpSocket.
            this.disposed = true;
            this.udpSocket.Close();
            if (this.EngineDisposed == null)
                return;
            this.EngineDisposed(this);
        }

        /// <summary>
        /// Runs Dispose through the delegate's BeginInvoke and returns at once. EndInvoke is never
        /// called, so the caller does not see Dispose's outcome.
        /// </summary>
        public void DisposeAsyn()
        {
            CbGeneric syncInvoker = new CbGeneric(this.Dispose);
            syncInvoker.BeginInvoke(null, null);
        }
    }
}
