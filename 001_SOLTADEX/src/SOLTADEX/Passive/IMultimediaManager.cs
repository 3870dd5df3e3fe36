/*
 * Declares a user's media session hub. Initialize takes a user ID, password, server IP and port,
 * and an overload adds an endpoint per device type. Around it sit audio, camera and desktop
 * settings, guest lists and disconnection per device type, chat groups and audio messages. Audio
 * and video parts come from the settable IAudioFactory and IVideoFactory, while
 * VideoCapturerFactory may replace only the camera source. Events report a lost or rebuilt server
 * connection by endpoint, guests connecting or dropping by device type, device errors and dropped
 * connectors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Engine.Audio;
using SOLTADEX.Passive.MultiChat;
using SOLTADEX.Passive.OSPlatform;
using SOLTADEX.Passive.ShortMessages;
using ESBasic;
using ESBasic.Loggers;
namespace SOLTADEX.Passive
{
    public interface IMultimediaManager: IDisposable
    {
        AgileIPE ServerIPE { get; }

        string SystemToken { get; set; }

        string CurrentUserID { get; }

        bool Available { get; }

        bool Working { get; }

        bool AutoReconnect { get; set; }

        /// <summary>
        /// AllowAccess takes a guest ID and a device type, the same pair that DisconnectGuest and
        /// DeviceConnected use.
        /// </summary>
        IAccessController AccessController { get; set; }

        IChatGroupEntrance ChatGroupEntrance { get; }

        IAudioMessageController AudioMessageController { get; }

        AdvancedOptions Advanced { get; }

        // 音频接口。
        IAudioFactory AudioFactory { get; set; }

        /// <summary>
        /// MicrophoneDeviceIndex and SpeakerIndex are the kind of indices
        /// IAudioFactory.CreateAudioAEC takes.
        /// </summary>
        int MicrophoneDeviceIndex { get; set; }

        int SpeakerIndex { get; set; }

        bool OutputAudio { get; set; }

        int VolumeAmplifyFactor { get; set; }

        bool Mute { get; set; }

        AudioInputMode AudioInputMode { get; set; }

        float SoundcardVolumeCoef { get; set; }

        event CbGeneric<Byte[]> AudioPlayed;

        event CbGeneric<Byte[]> AudioCaptured;
        
        /// <summary>
        /// Carries a string and three ints, one int more than
        /// IMultimediaMonitor.BufferDepthChanged.
        /// </summary>
        event CbGeneric<string, int, int, int> JitterBufferDepthChanged;

        /// <summary>
        /// The loudest of the users heard, and the level, whenever the mix picks its loudest.
        /// </summary>
        event CbGeneric<string, int> MaxVoiceSpeakerNotified;

        // 视频接口。
        IVideoFactory VideoFactory { get; set; }

        /// <summary>
        /// A source that stands in for the local camera (006's add-ons), set before Initialize;
        /// null: the camera of VideoFactory. VideoFactory still encodes and decodes.
        /// </summary>
        SOLTADEX.Passive.Core.IVideoCapturerFactory VideoCapturerFactory { get; set; }

        int CameraDeviceIndex { get; set; }

        Size CameraVideoSize { get; set; }

        int MaxCameraFrameRate { get; set; }

        int CameraEncodeQuality { get; set; }

        bool AutoAdjustCameraEncodeQuality { get; set; }

        bool OutputVideo { get; set; }
        
        event CbGeneric<int, int> CameraIndexChanged;
        
        void ChangeCameraDeviceAsyn(int deviceIndex);

        int MaxDesktopFrameRate { get; set; }

        bool OutputDesktop { get; set; }

        bool AllowControlDesktop { get; set; }

        int DesktopEncodeQuality { get; set; }

        Rectangle? DesktopRegion { get; set; }

        int DesktopIndex { get; set; }

        /// <summary> 屏幕缩放系数。</summary>
        float DesktopZoomCoef { get; set; }

        string CoursewaresRootPath { get; set; }

        /// <summary>
        /// See ChannelMode: Conference tries no direct channel, and IsP2PChannelExist checks for
        /// one with a given user.
        /// </summary>
        ChannelMode ChannelMode { get; set; }


        string SoltadexLogPath { get; set; }

        /// <summary>
        /// Write-only, unlike SoltadexLogPath.
        /// </summary>
        IAgileLogger SoltadexLogger { set; }

        /// <summary>
        /// The only logger getter, since SoltadexLogger is write-only.
        /// </summary>
        IAgileLogger GetLogger();

        /// <summary>
        /// Turns courseware files into page images for the whiteboard.
        /// </summary>
        SOLTADEX.Engine.WhiteBoard.IImageConverterFactory ImageConverterFactory { get; set; }

        bool SecurityLogEnabled { get; set; }


        event CbGeneric<IPEndPoint> ConnectionInterrupted;

        event CbGeneric<IPEndPoint> ConnectionRebuildSucceed;

        event CbGeneric<string, MultimediaDeviceType> DeviceConnected;

        event CbGeneric<string, MultimediaDeviceType> DeviceDisconnected;

        event CbGeneric<MultimediaDeviceType, int, String> DeviceErrorOccurred;

        /// <summary>
        /// Pairs the dropped connector with its ConnectorDisconnectedType.
        /// </summary>
        event CbGeneric<IMultimediaConnector, ConnectorDisconnectedType> ConnectorDisconnected;
        
        void Initialize(string userID, string password, string serverIP, int serverPort);

        /// <summary>
        /// deviceChannelDic maps device types to their own endpoints; the shorter overload takes
        /// none.
        /// </summary>
        void Initialize(string userID, string password, string serverIP, int serverPort, Dictionary<MultimediaDeviceType, AgileIPE> deviceChannelDic);


        void DisconnectGuest(string guestID, MultimediaDeviceType deviceType, bool notifyGuest);

        /// <summary>
        /// An overload with no guest ID or device type; notifyGuest is as in the targeted overload.
        /// </summary>
        void DisconnectGuest(bool notifyGuest);
        
        List<string> GetGuests(MultimediaDeviceType deviceType);

        bool DeviceIsWorking(MultimediaDeviceType deviceType);

        bool IsP2PChannelExist(string destUserID);

        /// <summary>
        /// reconnectNow chooses whether a reconnect starts at once.
        /// </summary>
        void CloseConnection(bool reconnectNow);

        bool IsUserOnline(string userID);
    }
}
