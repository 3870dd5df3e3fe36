/*
 * Implements both the message-processor and message-handler interfaces with fixed results: each
 * setter ignores its argument, the room-type, user-level and message-processing calls return null,
 * and each yes/no query answers true. No member reads or writes the private fields, so calls can
 * come in any order and leave no state behind. A caller that sets a value and then reads it back
 * gets null or true, not what it set.
 */
using System.Collections.Generic;
using SOLTADEX.Packet;
using SOLTADEX.Packet.Defines;
using SOLTADEX.Network;
using ESBasic;
using ESBasic.Network.Udp;
using System.Net;
using SOLTADEX.Communication.Plus.Application.Basic;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.IDCar;
using SOLTADEX.Communication.Basic.Server.UserManagement;
using SOLTADEX.Communication.Basic.Server;
using SOLTADEX.Server;

using SOLTADEX.Communication.Plus;
using SOLTADEX.Server.Basic;

namespace App.Messaging
{
    class ClientMessageHandler : IMessageProcessor, IMessageHandler
    {
        private int messageCount;
        Dictionary<int, BasicMessageTypeRoom> roomInstances = new Dictionary<int, BasicMessageTypeRoom>();
        private object connectionArgs;
        private object logonInfo;
        private object userLevel;
        private bool authorized;
        private object verifier;
        private object deliveryReport;
        private bool muted;
        private bool ready;
        private bool enabled;

        /// <summary>
        /// Returns null even after SetRoomType has been given a room, since the setter keeps
        /// nothing.
        /// </summary>
        public BasicMessageTypeRoom GetRoomType()
        {
            return null;
        }

        public void SetRoomType(BasicMessageTypeRoom roomInstance)
        {
        }

        public void SetConnectionState(ConnectionArgs systemConfig)
        {
        }

        public void SetLogonInfo(ConnectionEventArgs DbHelper)
        {
        }

        public SessionMessage GetUserLevel()
        {
            return null;
        }

        public void SetUserLevel(SessionMessage msgHelper)
        {
        }

        /// <summary>
        /// Returns true even after SetAuthorized(false), because the setter stores nothing.
        /// </summary>
        public bool IsAuthorized()
        {
            return true;
        }

        public void SetAuthorized(bool acturallyUseConnectionPool)
        {
        }

        public void SetVerifier(IAuthenticator clientValidationDelegateA)
        {
        }

        public void SetHandler(DeliveryReport clientValidationDelegateB)
        {
        }

        public void SetMuted(bool resourceLeakGuard)
        {
        }

        public bool IsReady()
        {
            return true;
        }

        public void SetReady(bool writeLog)
        {
        }

        public bool IsEnabled()
        {
            return true;
        }

        public void SetEnabled(bool validateBanList)
        {
        }

        public event CbGeneric<string, IPEndPoint> ConnectionChanged = null;

        public void Reset()
        {
        }


        private void FireLog(int logCode)
        {

        }

        private void ChangeRoomUserCount(UserData logonInfo)
        {
        }

        /// <summary>
        /// Answers true for every integer, negative and zero included, since messageType is not
        /// examined.
        /// </summary>
        public bool CanProcess(int messageType)
        {
            return true;
        }

        /// <summary>
        /// Returns null whatever message it receives, so a caller that uses the result gets null,
        /// not a reply.
        /// </summary>
        public ProcessedMessage ProcessMessage(ProcessedMessage indicateIC)
        {
                return null;
        }

        /// <summary>
        /// Reports success for any message and contract, null arguments included, since neither is
        /// read.
        /// </summary>
        private bool ProcessLogoff(ProcessedMessage indicateIC, ReqLogonContract entryInfo)
        {
                return true;
        }



        private void CalculateProcessRateForMessageImmediateDelivering()
        {
        }

        public void SendNotice(string halter)
        {
        }

        public ClientMessageHandler()
        {
        }
    }
}
