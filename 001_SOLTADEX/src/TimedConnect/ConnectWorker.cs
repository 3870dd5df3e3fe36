/*
 * Limits a blocking TcpClient.Connect by running it on a background thread and waiting at most the
 * timeout for it. The worker thread writes success or the caught exception into fields, and
 * Connect reads them after the join to decide whether to return the client or throw.
 */
namespace TimedConnect
{
    using System;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// 用于解决TcpClient连接服务器的时候，如果服务器不在线，导致Client自动重连要等待30多秒。此处实现连接超时。
    /// </summary>
    internal partial class ConnectWorker
    {
        private string host;
        private int port;
        private int timeout;
        private TcpClient tcpClient;
        private bool succeeded;
        private Exception error;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConnectWorker(TcpClient tcpClient, string host, int port, int timeout)
        {
            this.tcpClient = tcpClient;
            this.host = host;
            this.port = port;
            this.timeout = timeout;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TcpClient Connect()
        {
            // Reset so the same worker can run Connect again.
            succeeded = false;
            error = null;

            Thread thread = new Thread(new ThreadStart(ConnectThreadProc));
            // A background thread does not keep the process alive if the connect attempt is still
            // blocked.
            thread.IsBackground = true;
            thread.Start();
            // Returns when the attempt ends or the timeout passes, whichever comes first; with
            // 15000 and an unreachable server, that is after 15 s.
            thread.Join(timeout);

            if (succeeded)
            {
                thread.Interrupt();
                return tcpClient;
            }

            thread.Interrupt();

            // A failure within the timeout rethrows the connect exception; an attempt still
            // running gets a TimeoutException instead.
            if (error != null)
                throw error;//抛出了异常，超时时间还没到，此时必须中断线程。
            else
                throw new TimeoutException(host + " on " + port + " timed out");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectThreadProc()
        {
            try
            {
                tcpClient.Connect(host, port);
                this.succeeded = true;//因为连接是同步的，客户端阻塞直到连接成功了。
            }
            catch (Exception ex)
            {
                // Stored for Connect to rethrow; succeeded stays false.
                error = ex;
            }
        }
    }
}
