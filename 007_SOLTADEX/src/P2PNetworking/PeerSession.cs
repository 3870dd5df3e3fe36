/*
 * Wraps a peer's signalling toward its server: each call builds a contract, serializes it with the
 * injected serializer under the local SID and a message type from the injected type room, and
 * hands it to the injected sender. Transport, Serializer and MessageTypes must be assigned before
 * any send, and Connect must run first so outgoing messages carry the local SID. GetUserInfo and
 * GetPublicEndPoint block on SyncSend for a reply. The other send methods return as soon as the
 * message is handed to the sender.
 */
using System;
using System.Net;

using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Server.UserManagement;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using static ResourceStrings;

namespace P2PNetworking
{
    internal class PeerSession : SessionBase
    {
        /// <summary>
        /// Set only by Connect and never cleared, so IsConnected stays true once Connect has run.
        /// </summary>
        private bool _isInited;
        /// <summary>
        /// Sender identity stamped on every outgoing message; it stays null until Connect is
        /// called.
        /// </summary>
        private string _mySID;
        private MessageSender _sessionClient;
        private MessageSerializer _serializer;
        private P2PSessionMessageTypeRoom _messageType;

        /// <summary>
        /// 表示是否被初始化过
        /// </summary>
        public bool IsConnected
        {
            get { return _isInited; }
        }

        public MessageSender Transport
        {
            set { _sessionClient = value; }
        }

        public MessageSerializer Serializer
        {
            set { _serializer = value; }
        }

        public P2PSessionMessageTypeRoom MessageTypes
        {
            set { _messageType = value; }
        }

        /// <summary>
        /// Only records the SID and sets the flag; no network traffic happens here.
        /// </summary>
        public void Connect(string mySID)
        {
            _mySID = mySID;
            _isInited = true;
        }

        //主动登陆
        public void Logon(P2PAddress p2pAdderss)
        {
            bool isNat = p2pAdderss.PrivateIP != p2pAdderss.PublicIP;
            P2PLogonContract logon = new P2PLogonContract(p2pAdderss, isNat);
            _sessionClient.Send(_serializer.CreateMyMessage<P2PLogonContract>(_mySID, _messageType.P2PLogon, logon, StringTable.jocHkRfkPeS(28072)), false, ActionTypeOnChannelIsBusy.Continue);
        }

        public UserAddressInfo GetUserInfo(string sid)
        {
            ReqUserDataContract request = new ReqUserDataContract(sid);

            // The requested SID travels inside the contract, while _mySID identifies the sender.
            Envelope req = _serializer.CreateMyMessage<ReqUserDataContract>(_mySID, _messageType.ReqUserData, request);

            // Blocks until SyncSend returns a reply; it is given the same ReqUserData type as the
            // request.
            Envelope res = _sessionClient.SyncSend(req, _messageType.ReqUserData);
            ResUserDataContract theRes = _serializer.GetContract<ResUserDataContract>(res);
            // The ResUserDataContract is returned directly as a UserAddressInfo.
            return theRes;
        }

        //向自己的服务器表示邀请连接sid的对方
        //sid是指对方的sid
        public void InviteTcp(string sid)
        {
            // No body is attached; the peer SID goes in the argument that the later send methods
            // fill with their target.
            Envelope myMessage = _serializer.CreateMyMessage<InviteRequest>(_mySID, _messageType.InviteTcpP2P, null, sid);
            _sessionClient.SendMessage(myMessage, null);
        }

        //通过UDP打洞，向自己的服务器表示邀请连接sid的对方
        //sid是指对方的sid
        public void InviteUdp(string sid)
        {
            // Identical to InviteTcp apart from the InviteUdpP2P message type.
            Envelope myMessage = _serializer.CreateMyMessage<InviteRequest>(_mySID, _messageType.InviteUdpP2P, null, sid);
            _sessionClient.SendMessage(myMessage, null);
        }

        /// <summary>
        /// 获得本机的公网IPE
        /// 但需要保持TCP Session连接在活动状态
        /// 该方法是线程阻塞的
        /// </summary>
        public IPEndPoint GetPublicEndPoint()
        {
            Envelope req = _serializer.CreateMyMessage(_mySID, _messageType.GetMyPublicIPE);
            Envelope res = _sessionClient.SyncSend(req, _messageType.GetMyPublicIPE);//阻塞等待
            PublicIPEResponseContract contract = _serializer.GetContract<PublicIPEResponseContract>(res);
            // The IP string is trimmed before parsing; IPAddress.Parse throws if the text is still
            // not a valid address.
            return new IPEndPoint(IPAddress.Parse(contract.IP.Trim()), contract.PublicPort);
        }

        public void SendVacancyFeedback(string to, ISerializableBody insert)
        {
            while(true)
            {
                // The buffer is sized by GetSize and filled from offset 0, so the body holds
                // exactly what the insert reports.
                Byte[] buffer = new byte[insert.GetSize()];
                insert.Write(buffer, 0);
                ExpectedVacancyBodyContract body = new ExpectedVacancyBodyContract(buffer);
                Envelope myMessage = _serializer.CreateMyMessage<ExpectedVacancyBodyContract>(_mySID, _messageType.Help4UDP_FeedbackVacancy, body, to);
                _sessionClient.SendMessage(myMessage, null);
                break;
            }
 
        }

        //向superSid报告对superSid的连接已经建立。
        public void SendSynAck(string to, AgileIPE dstAgileIPE, string extra)
        {
            while(true)
            {
                // The endpoint response contract is reused here to carry the destination endpoint
                // in the SynAck.
                PublicIPEResponseContract contract = new PublicIPEResponseContract(dstAgileIPE.IPAddress, dstAgileIPE.Port);
                Envelope myMessage = _serializer.CreateMyMessage<PublicIPEResponseContract>(_mySID, _messageType.Help4UDP_SynAck, contract, to);
                _sessionClient.SendMessage(myMessage, null);
                break;
            }
        }

        public void SendPmtuAck(string to, UInt16 testSize)
        {
            while(true)
            {
                // Echoes the probed size back so the receiver can tell which PMTU test is
                // acknowledged.
                PMTUTestAckContract ask = new PMTUTestAckContract(testSize);
                Envelope myMessage = _serializer.CreateMyMessage<PMTUTestAckContract>(_mySID, _messageType.Help4UDP_PMTUTestAck, ask, to);
                _sessionClient.SendMessage(myMessage, null);
                break;
            }
        }

        //通知对方自己已经离线
        public void SendExit(AgileIPE p2pAdderss, string to)
        {
            while(true)
            {
                // Carries this peer's own endpoint in the same endpoint contract, so the receiver
                // knows which address is going offline.
                PublicIPEResponseContract contract = new PublicIPEResponseContract(p2pAdderss.IPAddress, p2pAdderss.Port);
                Envelope myMessage = _serializer.CreateMyMessage<PublicIPEResponseContract>(_mySID, _messageType.Help4UDP_Exit, contract, to);
                _sessionClient.SendMessage(myMessage, null);
                break;
            }
        }
    }
}
