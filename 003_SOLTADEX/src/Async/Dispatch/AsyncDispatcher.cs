/*
 * Drives asynchronous socket reads for packages taken from a shared socket queue. OnExecute polls
 * the queue, dequeues each ready DataPackage and starts a receive into its buffer. OnReceived
 * keeps receiving until Offset reaches Length, then hands the package back through Complete.
 * Sockets whose read returns zero bytes or throws are closed and removed, and each of these queue
 * changes is made under the queue's Lock and followed by Monitor.Pulse.
 */
using System.Net.Sockets;
using ESBasic.Loggers;
using System.Threading;
using System.Collections.Generic;
using System;
using ESBasic.ObjectManagement.Pools;

namespace Async.Dispatch
{
    /// <summary>
    /// 最高效的批量处理
    /// </summary>
    internal class AsyncDispatcher : MessageHandler
    {
        /// <summary>
        /// Cached AsyncCallback for OnReceived, built on the first dequeue and reused by every
        /// receive the loop starts.
        /// </summary>
        private object receiveCallback;

        public override ChannelState GetChannelState()
        {
            return null;
        }
        protected override void OnExecute()
        {
            try
            {
                while (true)
                {
                    int n = this.socketQueue.GetReadableCount(); //获取存在字节流的Socket数
                    // With nothing readable the loop yields its time slice with Sleep(0) and polls
                    // again, so it never blocks.
                    if (n == 0)
                    {
                        Thread.Sleep(0);
                        continue;
                    }
                    for (int i = 0; i < n; i++)
                    {
                        DataPackage package;
                        // A failed dequeue ends this pass early, even if fewer than n packages
                        // were taken.
                        if (this.socketQueue.TryDequeue(out package))
                        {
                            if (this.receiveCallback == null)
                            {
                                this.receiveCallback = new AsyncCallback(this.OnReceived);
                            }
                            // Reads into the buffer from Offset up to Length; a synchronous
                            // failure is only logged and the loop moves on to the next package.
                            try
                            {
                                package.GetSocket().BeginReceive((byte[])package.Buffer, package.Offset, package.Length - package.Offset, SocketFlags.None, (AsyncCallback)this.receiveCallback, package);
                            }
                            catch (Exception ex)
                            {
                                this.logger.Log(this, ex);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception escaping the loop is logged, and OnExecute then returns and stops
                // polling.
                this.logger.Log(this, exception);
            }
        }

        private void OnReceived(IAsyncResult ar)
        {
            DataPackage asyncState = (DataPackage)ar.AsyncState;
            Exception e = null;
            try
            {
                int num = asyncState.GetSocket().EndReceive(ar); //手法错误的Socket,竟然返回0,这个要关闭Socket
                if (num == 0)
                {
                    asyncState.GetSocket().Close(); //关闭，当前这个Socket应该能够接收的		
                    lock (this.socketQueue.Lock)
                    {
                        this.socketQueue.Remove(asyncState.ID);
                        Monitor.Pulse(this.socketQueue.Lock);
                    }
                    return;
                }
                asyncState.Offset += num;
            }
            catch (Exception exception2)
            {
                e = exception2;
            }
            lock (this.socketQueue.Lock)
            {
                if (e != null)
                {
                    this.socketQueue.Remove(asyncState.ID);
                    asyncState.GetSocket().Close();
                }
                else
                {
                    // Example: with Length 100 and Offset 0, a 60-byte read sets Offset to 60, so
                    // 40 more bytes are requested at offset 60; the next 40 bring Offset to 100
                    // and Complete runs.
                    if (asyncState.Offset < asyncState.Length)
                    {
                        asyncState.GetSocket().BeginReceive((byte[])asyncState.Buffer, asyncState.Offset, asyncState.Length - asyncState.Offset, SocketFlags.None, new AsyncCallback(this.OnReceived), asyncState);
                    }
                    else
                    {
                        this.socketQueue.Complete(asyncState.Flag, asyncState);
                    }
                }
                Monitor.Pulse(this.socketQueue.Lock);
            }
        }
    }
}
