using System;
using System.Drawing;
using System.IO;
using System.Net;
using CPF.Controls;
using ESBasic.Loggers;
using Messaging;
using MultiChatGroups;
using Newtonsoft.Json;
using SOLTADEX;
using SOLTADEX.Passive;
using SOLTADEX.Service4Web;
using CaptureHosts;

namespace ClientSessions
{
    /// <summary>
    /// The page's requests. A packet's requestIndex names the request, its JSON is the request's
    /// contract, and the answer goes back under the same requestIndex. An index that names no
    /// request is the page's own message, handed to the application (JsMessageReceived).
    /// </summary>
    internal class ClientSession
    {
        public const int LogonRequest = 1;
        public const int SetParametersRequest = 2;
        public const int DisconnectGuestRequest = 3;

        private MessageSender messageSender;
        private IAgileLogger logger;
        private ICaptureHost host;
        private Action<IMultimediaManager> callBeforeLogin;
        private Window window4DesktopCapture;
        private IPEndPoint clientEndPoint;

        public ClientSession(MessageSender messageSender, IAgileLogger logger, ICaptureHost host)
        {
            this.messageSender = messageSender;
            this.logger = logger;
            this.host = host;
        }

        public void SetCallBeforeLogin(Action<IMultimediaManager> action)
        {
            this.callBeforeLogin = action;
        }

        /// <summary>
        /// Kept for the desktop capture; the manager has no place for it yet.
        /// </summary>
        public void SetWindow4DesktopCapture(Window window)
        {
            this.window4DesktopCapture = window;
        }

        /// <summary>
        /// The page being served: the connection its last packet came from.
        /// </summary>
        public IPEndPoint GetClientEndPoint()
        {
            return this.clientEndPoint;
        }

        /// <summary>
        /// A packet from a connection not yet served makes it the page served; the others are
        /// closed.
        /// </summary>
        public void MessageReceived(IPEndPoint endPoint, int requestIndex, string message)
        {
            if (!endPoint.Equals(this.clientEndPoint))
            {
                this.clientEndPoint = endPoint;
                this.messageSender.DisconnectOthers(endPoint);
                ChatGroupManager.GetInstance().Initialize(this.messageSender, endPoint);
            }

            IMultimediaManager manager = MultimediaManagerFactory.GetSingleton();
            switch (requestIndex)
            {
                case LogonRequest:
                    LogonSOLTADEXContract logon = Read<LogonSOLTADEXContract>(message);
                    this.Answer(requestIndex, () => logon.UserID, () => this.Logon(manager, logon));
                    break;
                case SetParametersRequest:
                    SetMultimediaManagerParametersContract parameters = Read<SetMultimediaManagerParametersContract>(message);
                    this.Answer(requestIndex, () => manager.CurrentUserID, () =>
                    {
                        manager.CameraDeviceIndex = parameters.CameraDeviceIndex;
                        manager.CameraVideoSize = new Size(parameters.CameraVideoWidth, parameters.CameraVideoHight);
                        manager.CameraEncodeQuality = parameters.CameraEncodeQuality;
                        manager.OutputVideo = parameters.OutputVideo;
                        manager.MicrophoneDeviceIndex = parameters.MicrophoneDeviceIndex;
                        manager.OutputAudio = parameters.OutputAudio;
                    });
                    break;
                case DisconnectGuestRequest:
                    DisconnectGuestContract guest = Read<DisconnectGuestContract>(message);
                    this.Answer(requestIndex, () => guest.GuestID, () => manager.DisconnectGuest(guest.GuestID, guest.MultimediaDeviceType, guest.NotifyGuest));
                    break;
                default:
                    this.host.RaiseJsMessage(requestIndex, message);
                    break;
            }
        }

        /// <summary>
        /// The contract the message begins with; a message that is no such JSON throws.
        /// </summary>
        private static T Read<T>(string message)
        {
            T contract = new JsonSerializer().Deserialize<T>(new JsonTextReader(new StringReader(message)));
            if (contract == null)
            {
                throw new JsonException(message);
            }
            return contract;
        }

        /// <summary>
        /// Runs the request and answers it: ResultCode 0, or 1 with what made it fail. The owner is
        /// read as part of the request (a manager not logged on has no user).
        /// </summary>
        private void Answer(int requestIndex, Func<string> ownerID, Action request)
        {
            BaseResult result = new BaseResult();
            try
            {
                result.OwnerID = ownerID();
                request();
            }
            catch (Exception ex)
            {
                result.ResultCode = 1;
                result.FailCause = ex.Message;
            }
            this.messageSender.SendContract(this.clientEndPoint, requestIndex, result);
        }

        /// <summary>
        /// Sets the manager up as the contract says, logs on to the server, then switches the outputs.
        /// </summary>
        private void Logon(IMultimediaManager manager, LogonSOLTADEXContract contract)
        {
            manager.SoltadexLogPath = contract.SoltadexLogPath;
            manager.SecurityLogEnabled = contract.SecurityLogEnabled;
            manager.ChannelMode = (ChannelMode)contract.ChannelMode;
            manager.AutoReconnect = contract.AutoReconnect;
            manager.CameraDeviceIndex = contract.CameraDeviceIndex;
            manager.CameraVideoSize = new Size(contract.CameraVideoWidth, contract.CameraVideoHeight);
            manager.MaxCameraFrameRate = contract.MaxCameraFrameRate;
            manager.CameraEncodeQuality = contract.CameraEncodeQuality;
            manager.MicrophoneDeviceIndex = contract.MicrophoneDeviceIndex;
            manager.SpeakerIndex = contract.SpeakerIndex;
            manager.Advanced.AudioMixedStrategy = (AudioMixedStrategy)contract.AudioMixedStrategy;
            manager.DesktopIndex = contract.DesktopIndex;
            manager.DesktopEncodeQuality = contract.DesktopEncodeQuality;
            manager.DesktopZoomCoef = contract.DesktopZoomCoef;
            if (contract.DesktopX != null && contract.DesktopY != null && contract.DesktopWidth != null && contract.DesktopHeight != null)
            {
                manager.DesktopRegion = new Rectangle(contract.DesktopX.Value, contract.DesktopY.Value, contract.DesktopWidth.Value, contract.DesktopHeight.Value);
            }
            this.callBeforeLogin?.Invoke(manager);
            manager.Initialize(contract.UserID, contract.Password, contract.ServerIP, contract.ServerPort);
            // The outputs are switched on a started manager only.
            manager.OutputVideo = contract.OutputVideo;
            manager.OutputAudio = contract.OutputAudio;
            manager.OutputDesktop = contract.OutputDesktop;
            this.host.RaiseLoginSoltadexServer(contract.UserID);
        }
    }
}
