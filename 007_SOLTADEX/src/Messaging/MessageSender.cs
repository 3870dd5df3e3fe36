/*
 * Frames and sends text packets over the shared TCP session handler. Each packet is the request
 * index, a separator, the message and a trailing marker, encoded as UTF-8. SendContract serializes
 * a contract to JSON and reuses the same path. DisconnectOthers closes every client but one.
 */
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using App.Net.Receive;
using App.Localization;
using ESBasic.Loggers;
using SOLTADEX.Service4Web;

namespace Messaging
{
    class MessageSender
    {
        private IAgileLogger logger;
        private TcpSessionHandler sessionHandler;

        public MessageSender(TcpSessionHandler sessionHandler, IAgileLogger logger)
        {
            this.sessionHandler = sessionHandler;
            this.logger = logger;
        }

        public IAgileLogger Logger()
        {
            return this.logger;
        }

        public void SendToClient(IPEndPoint endPoint, int requestIndex, string message)
        {
            try
            {
                // The trailing marker is the same resource string CaptureHost passes to the
                // handler's contract helper, and the receiving side splits on it.
                string packet = requestIndex + ResourceStringLoader.LoadResourceString(27454) + message + ResourceStringLoader.LoadResourceString(27304);
                this.sessionHandler.SendMessage(endPoint, Encoding.UTF8.GetBytes(packet)); //该方法不可异步，不然，多个串jion在一块发生
            }
            catch (Exception ex)
            {
                // Send failures are logged and swallowed, so callers never see an exception from a
                // lost client.
                this.logger.Log(ex, ResourceStringLoader.LoadResourceString(27460), ErrorLevel.Standard);
            }
        }

        /// <summary>
        /// 断开除指定套接字以外的所有套接字
        /// </summary>
        /// <param name="keptEndPoint">保留的套接字</param>
        public void DisconnectOthers(IPEndPoint keptEndPoint)
        {
            foreach (IPEndPoint endPoint in this.sessionHandler.GetClients())
            {
                // Endpoints are compared with Equals, so address and port must both match for a
                // client to be kept.
                if (!endPoint.Equals(keptEndPoint))
                {
                    this.sessionHandler.CloseClient(endPoint);
                }
            }
        }
        public void SendContract(IPEndPoint endPoint, int requestIndex, IBaseContract contract)
        {
            // The contract's public properties become the JSON body, so its shape is what the web
            // page receives.
            string message = JsonConvert.SerializeObject(contract);
            this.SendToClient(endPoint, requestIndex, message);
        }
    }
}
