/*
 * Wraps up to two UdpClient sockets, one for IPv4 and one for IPv6, behind the IDatagramTransport
 * interface. Socket options and IO control calls go to whichever sockets are present, and their
 * failures are logged rather than thrown. Initialize posts one asynchronous receive per socket.
 * ReceiveCallback keeps that loop going by posting the next receive as each datagram arrives, then
 * hands the sender and bytes to the data subscribers. Sends pick the socket by the target's
 * address family, and Dispose closes both sockets, which ends the receive loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Resources;
using ESBasic;
using ESBasic.Loggers;

namespace App.Networking
{
    internal class UdpTransport2 : IDatagramTransport
    {
        /// <summary>
        /// Serves every endpoint whose address family is InterNetwork; while null, IPv4 sends throw
        /// NotSupportedException and IPv4 settings are skipped.
        /// </summary>
        private UdpClient ipv4Client = null;
        /// <summary>
        /// Serves every endpoint of any other address family, and is checked for null before each
        /// use like the IPv4 client.
        /// </summary>
        private UdpClient ipv6Client = null;
        /// <summary>
        /// Written to only when loggingEnabled is true; SetLogger keeps the current value when
        /// given null.
        /// </summary>
        protected IAgileLogger logger = null;

        /// <summary>
        /// When false, exceptions from socket option and IO control calls are swallowed without any
        /// record.
        /// </summary>
        private bool loggingEnabled = false;
        /// <summary>
        /// Set once Initialize has posted its receives, so repeated Initialize calls do nothing;
        /// Dispose does not reset it.
        /// </summary>
        private bool started = false;
        /// <summary>
        /// Guards only the check-and-set of started inside Initialize.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// Raised from ReceiveCallback, on the thread that completes the receive, with the sender's
        /// endpoint and the datagram bytes.
        /// </summary>
        private event CbGeneric<IPEndPoint, byte[]> OnReceivedData;
        /// <summary>
        /// Raised for receive failures other than ObjectDisposedException, which signals that the
        /// socket was closed.
        /// </summary>
        private event CbGeneric<Exception> OnReceivedException;

        #region 接口方法

        /// <summary>
        /// Subscriptions go through these methods because the events are private; adding the same
        /// handler twice makes it run twice per datagram.
        /// </summary>
        public void AddDataReceived(CbGeneric<IPEndPoint, byte[]> handler)
        {
            this.OnReceivedData += handler;
        }

        public void RemoveDataReceived(CbGeneric<IPEndPoint, byte[]> handler)
        {
            this.OnReceivedData -= handler;
        }

        public void AddErrorOccurred(CbGeneric<Exception> handler)
        {
            this.OnReceivedException += handler;
        }

        public void RemoveErrorOccurred(CbGeneric<Exception> handler)
        {
            this.OnReceivedException -= handler;
        }

        /// <summary>
        /// Reads only the IPv4 socket and returns false when there is none.
        /// </summary>
        public bool GetDontFragment()
        {
            if (ipv4Client != null)
            {
                return ipv4Client.DontFragment;
            }
            return false;
        }

        /// <summary>
        /// Applied only to the IPv4 socket; with no IPv4 client the call has no effect.
        /// </summary>
        public void SetDontFragment(bool value)
        {
            if (ipv4Client != null)
            {
                ipv4Client.DontFragment = value;
            }
        }

        /// <summary>
        /// The IPv4 port wins when both sockets exist; 0 means neither socket is available.
        /// </summary>
        public int GetLocalPort()
        {
            if (ipv4Client != null && ipv4Client.Client != null)
            {
                return (ipv4Client.Client.LocalEndPoint as IPEndPoint).Port;
            }
            else if (ipv6Client != null && ipv6Client.Client != null)
            {
                return (ipv6Client.Client.LocalEndPoint as IPEndPoint).Port;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Like GetLocalPort, prefers the IPv4 socket and returns null when neither exists.
        /// </summary>
        public IPAddress GetLocalHost()
        {
            if (ipv4Client != null)
            {
                return (ipv4Client.Client.LocalEndPoint as IPEndPoint).Address;
            }
            else if (ipv6Client != null)
            {                    
                return (ipv6Client.Client.LocalEndPoint as IPEndPoint).Address;
            }
            else
            {
                return null;
            }
        }

        public IAgileLogger GetLogger()
        {
            return logger;
        }

        /// <summary>
        /// A null argument is ignored, so the current logger stays in place.
        /// </summary>
        public void SetLogger(IAgileLogger value)
        {
            if (value != null)
            {
                this.logger = value;
            }
        }

        public bool IsLoggingEnabled()
        {
            return loggingEnabled;
        }

        public void SetLoggingEnabled(bool value)
        {
            loggingEnabled = value;
        }

        /// <summary>
        /// Sets the option on the IPv4 socket and then the IPv6 socket inside one try, so if the
        /// IPv4 call throws, the IPv6 socket is left unchanged; the exception never reaches the
        /// caller.
        /// </summary>
        public void SetSocketOption(SocketOptionLevel level, SocketOptionName name, bool value)
        {
            try
            {
                if (ipv4Client != null)
                {
                    ipv4Client.Client.SetSocketOption(level, name, value);
                }
                if (ipv6Client != null)
                {
                    ipv6Client.Client.SetSocketOption(level, name, value);
                }
            }
            catch (Exception ex)
            {
                if (this.loggingEnabled)
                {
                    this.logger.Log(ex, ResourceDecoder.ReadEmbeddedString(26684), ErrorLevel.Standard);
                }
            }
        }

        /// <summary>
        /// Same pattern as the bool overload, for options whose value is a byte array.
        /// </summary>
        public void SetSocketOption(SocketOptionLevel level, SocketOptionName name, byte[] value)
        {
            try
            {
                if (ipv4Client != null)
                {
                    ipv4Client.Client.SetSocketOption(level, name, value);
                }
                if (ipv6Client != null)
                {
                    ipv6Client.Client.SetSocketOption(level, name, value);
                }
            }
            catch (Exception ex)
            {
                if (this.loggingEnabled)
                {
                    this.logger.Log(ex, ResourceDecoder.ReadEmbeddedString(26684), ErrorLevel.Standard);
                }
            }
        }

        public void SetSocketOption(SocketOptionLevel level, SocketOptionName name, int value)
        {
            try
            {
                if (ipv4Client != null)
                {
                    ipv4Client.Client.SetSocketOption(level, name, value);
                }
                if (ipv6Client != null)
                {
                    ipv6Client.Client.SetSocketOption(level, name, value);
                }
            }
            catch (Exception ex)
            {
                if (this.loggingEnabled)
                {
                    this.logger.Log(ex, ResourceDecoder.ReadEmbeddedString(26684), ErrorLevel.Standard);
                }
            }
        }

        /// <summary>
        /// Overload for structured option values such as LingerOption or MulticastOption, handled
        /// like the other overloads.
        /// </summary>
        public void SetSocketOption(SocketOptionLevel level, SocketOptionName name, object value)
        {
            try
            {
                if (ipv4Client != null)
                {
                    ipv4Client.Client.SetSocketOption(level, name, value);
                }
                if (ipv6Client != null)
                {
                    ipv6Client.Client.SetSocketOption(level, name, value);
                }
            }
            catch (Exception ex)
            {
                if (this.loggingEnabled)
                {
                    this.logger.Log(ex, ResourceDecoder.ReadEmbeddedString(26684), ErrorLevel.Standard);
                }
            }
        }

        /// <summary>
        /// When both sockets exist, the IPv6 result overwrites the IPv4 one; 0 comes back when
        /// there is no socket or when a call throws, so 0 alone does not show success.
        /// </summary>
        public int IOControl(IOControlCode ioControlCode, byte[] optionInValue, byte[] optionOutValue)
        {
            int result = 0;
            try
            {
                if (ipv4Client != null)
                {
                    result = ipv4Client.Client.IOControl(ioControlCode, optionInValue, optionOutValue);
                }
                if (ipv6Client != null)
                {
                    result = ipv6Client.Client.IOControl(ioControlCode, optionInValue, optionOutValue);
                }
            }
            catch (Exception ex)
            {
                if (this.loggingEnabled)
                {
                    this.logger.Log(ex, ResourceDecoder.ReadEmbeddedString(26746), ErrorLevel.Standard);
                }
            }
            return result;
        }

        /// <summary>
        /// Same as the IOControlCode overload, with the control code given as a raw int.
        /// </summary>
        public int IOControl(int ioControlCode, byte[] optionInValue, byte[] optionOutValue)
        {
            int result = 0;
            try
            {
                if (ipv4Client != null)
                {
                    result = ipv4Client.Client.IOControl(ioControlCode, optionInValue, optionOutValue);
                }
                if (ipv6Client != null)
                {
                    result = ipv6Client.Client.IOControl(ioControlCode, optionInValue, optionOutValue);
                }
            }
            catch (Exception ex)
            {
                if (this.loggingEnabled)
                {
                    this.logger.Log(ex, ResourceDecoder.ReadEmbeddedString(26746), ErrorLevel.Standard);
                }
            }
            return result;
        }
        #endregion

        #region 实现

        /// <summary>
        /// start the service.
        /// </summary>
        public void Initialize()
        {
            #region 启动UDP监听

            // The whole start-up runs under the lock, so two concurrent callers cannot start two
            // receive loops on the same socket.
            lock (this.locker)
            {
                if (this.started)
                {
                    return;
                }

                // Options are set before the first receive is posted; SetSocketOption swallows
                // failures, so start-up continues even if an option is rejected.
                SetSocketOption(SocketOptionLevel.Udp, SocketOptionName.Debug, true);
                SetDontFragment(false);

                // Each socket gets one outstanding receive and the callback posts each next one.
                // The socket itself is the async state, so the shared callback knows which one
                // completed.
                if (ipv4Client != null)
                {
                    ipv4Client.BeginReceive(new AsyncCallback(ReceiveCallback), ipv4Client);
                }
                if (ipv6Client != null)
                {
                    ipv6Client.BeginReceive(new AsyncCallback(ReceiveCallback), ipv6Client);
                }

                // Set only after the receives are posted, so if BeginReceive throws, started stays
                // false and a later Initialize tries again.
                this.started = true;
            }
                        
            #endregion
        }
        /// <summary>
        /// 异步接收。
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            // Recovers which socket completed from the state passed to BeginReceive.
            UdpClient c = (UdpClient)ar.AsyncState;
            Byte[] receiveBytes = null;
            IPEndPoint remote = null;
            // The do/while(false) runs the body exactly once; the returns inside act as early
            // exits.
            do
            {
                try
                {
                    receiveBytes = c.EndReceive(ar, ref remote);
                    // The next receive is posted before subscribers run, so a slow or throwing
                    // handler does not stop the receive loop. If EndReceive or this call throws,
                    // the next receive is posted from the catch block instead.
                    c.BeginReceive(new AsyncCallback(ReceiveCallback), c);//只要接收到，就立刻发出后续的接收请求。
                }
                catch (Exception ex)
                {
                    // Dispose closes the sockets, which completes the pending receive with
                    // ObjectDisposedException; returning here ends the loop without reporting it.
                    if (ex is ObjectDisposedException)
                    {
                        return;
                    }
                    if (OnReceivedException != null)
                    {
                        OnReceivedException(ex);
                    }
                    // A failed receive is still re-posted, so a single socket error does not stop
                    // listening; if re-posting fails too, no receive remains and the loop ends for
                    // this socket.
                    try
                    {
                        c.BeginReceive(new AsyncCallback(ReceiveCallback), c);
                    }
                    catch (Exception ex2)
                    {
                        if (!(ex2 is ObjectDisposedException) && OnReceivedException != null)
                        {
                            OnReceivedException(ex2);
                        }
                    }
                }
                // Null means EndReceive itself threw; when only the re-post failed, the bytes were
                // already read and are still delivered below.
                if (receiveBytes == null)
                {
                    return;
                }
                // Handlers run after the next receive is already posted, so a following datagram
                // can be delivered on another thread while these handlers are still running.
                if (this.OnReceivedData != null)
                {
                    this.OnReceivedData(remote, receiveBytes);
                }
            } while (false);
        }

        /// <summary>
        /// 同步发送。
        /// </summary>
        public void Send(byte[] datagram, IPEndPoint endPoint)
        {
            // Only InterNetwork goes to IPv4; any other family, not just InterNetworkV6, goes to
            // the IPv6 socket. A null endPoint throws NullReferenceException here.
            if (endPoint.AddressFamily == AddressFamily.InterNetwork)
            {
                if (ipv4Client != null)
                {
                    // Sends the whole array as one datagram and blocks until the socket accepts
                    // it.
                    ipv4Client.Send(datagram, datagram.Length, endPoint);
                }
                else
                {
                    // Throws instead of falling back to the other socket when the matching one is
                    // absent.
                    throw new NotSupportedException(ResourceDecoder.ReadEmbeddedString(26796));
                }
            }
            else
            {
                if (ipv6Client != null)
                {
                    ipv6Client.Send(datagram, datagram.Length, endPoint);
                }
                else
                {
                    throw new NotSupportedException(ResourceDecoder.ReadEmbeddedString(26948));
                }
            }
        }

        /// <summary>
        /// Same routing and exceptions as Send, but BeginSend returns at once.
        /// </summary>
        public void SendAsync(byte[] datagram, IPEndPoint endPoint)
        {
            if (endPoint.AddressFamily == AddressFamily.InterNetwork)
            {
                if (ipv4Client != null)
                {
                    // No callback or state is passed, so nothing here waits for or inspects the
                    // send's completion.
                    ipv4Client.BeginSend(datagram, datagram.Length, endPoint, null, null);
                }
                else
                {
                    throw new NotSupportedException(ResourceDecoder.ReadEmbeddedString(26796));
                }
            }
            else
            {
                if (ipv6Client != null)
                {
                    ipv6Client.BeginSend(datagram, datagram.Length, endPoint, null, null);
                }
                else
                {
                    throw new NotSupportedException(ResourceDecoder.ReadEmbeddedString(26948));
                }
            }
        }

        /// <summary>
        /// 销毁。
        /// </summary>
        public void Dispose()
        {
            // Closing each socket makes its pending receive finish with ObjectDisposedException,
            // which ReceiveCallback treats as the end of the loop. started is not cleared, so
            // Initialize after Dispose returns without posting receives.
            if (ipv4Client != null)
            {
                ipv4Client.Close();
            }

            if (ipv6Client != null)
            {
                ipv6Client.Close();
            }
        }
        #endregion
    }
}
