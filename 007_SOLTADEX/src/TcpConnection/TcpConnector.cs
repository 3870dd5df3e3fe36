/*
 * Puts a time limit on a TcpClient connect by running the blocking Connect call on a background
 * thread and waiting at most timeout milliseconds for it. The worker stores success or the thrown
 * exception in fields that Connect reads after the wait, which is why Connect resets them first.
 * It relies on serverIp, serverPort, timeout and oriTcpClient already holding the target and the
 * client.
 */
using System;
using System.Linq;
using System.Threading;
using System.Net.Sockets;

namespace TcpConnection
{
    /// <summary>
    /// 使对网络Connect操作有超时设定的TcpClient
    /// </summary>
    class TcpConnector
    {
        private string serverIp;
        private int serverPort;
        private int timeout;

        private TcpClient oriTcpClient;
        private bool success = false;
        private Exception exception;

        public TcpClient Connect()
        {
            success = false;
            exception = null;
            //开启线程尝试建立连接
            Thread th = new Thread(new ThreadStart(threadConnectTcp));
            // A background thread will not keep the process alive if a connect attempt hangs.
            th.IsBackground = true;
            th.Start();
            // Join returns when the worker finishes or when timeout milliseconds pass, whichever
            // comes first.
            th.Join(timeout);//阻塞
            if (success == false)//如果等待超时还没建立成功
            {
                th.Interrupt();
                if (exception != null)
                {
                    // Rethrowing with throw exception resets that exception's stack trace to this
                    // line.
                    throw exception;
                }
                else//timeout
                {
                    string msg=string.Format("{0}:{1}，Connection timed out", serverIp, serverPort);
                    throw new TimeoutException(msg);
                }
            }
            else //如果立即连接成功
            {
                th.Interrupt();
            }
            return oriTcpClient;
        }
        private void threadConnectTcp()
        {
            try
            {
                this.oriTcpClient.Connect(this.serverIp, this.serverPort);
                success = true;
            }
            catch (Exception ex)
            {
                this.exception = ex;
            }
        }
    }
}
