/*
 * Runs a multimedia session. Configuration is stored before Initialize. Initialize then builds a
 * main client connection, optional per-device clients, an audio engine, and camera, desktop and
 * microphone channels. Guest connect, disconnect and media-data requests are routed to those
 * channels. Most settings stay plain fields until Initialize copies them into the devices; after
 * that, some setters forward to the live pipeline or camera and others throw. The deviceClients
 * table maps each device type to the client that carries its traffic, and every connection
 * callback checks a client against it to decide which devices to re-register, close or drop guests
 * from. InitializeSession and Dispose run under the same lock.
 */
namespace Multimedia
{
    using AudioGating;
    using AudioGuests;
    using CameraCapture;
    using DeviceAccess;
    using AudioEngineHost;
    using DeviceRouting;
    using ESBasic;
    using ESBasic.Helpers;
    using ESBasic.Loggers;
    using ESBasic.ObjectManagement.Managers;
    using ChatEntrance;
    using GuestBase;
    using Licensing.Core;
    using SOLTADEX;
    using SOLTADEX.Communication.Basic;
    using SOLTADEX.Contracts;
    using SOLTADEX.Passive;
    using SOLTADEX.Passive.MultiChat;
    using SOLTADEX.Passive.OSPlatform;
    using SOLTADEX.Passive.ShortMessages;
    using Resources;
    using Signaling;
    using AudioCaptureImpl;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Passes itself to every MultimediaClient and to the default video factory, exposes the three
    /// channels through IMultimediaManager, and releases the clients, devices and audio engine it
    /// created in Dispose.
    /// </summary>
    internal class MultimediaSession : DeviceCommandRouter, IMultimediaManager, IDisposable
    {
        /// <summary>
        /// Created in InitializeSession with the logger and used for the ActionAsyn calls that
        /// raise device, connection and connector events, so those paths need Initialize to have
        /// run.
        /// </summary>
        private EventSafeTrigger eventSafeTrigger;
        private string localUserID;
        private MultimediaClient mainClient;
        /// <summary>
        /// Initialize maps Camera, Desktop, Microphone, WhiteBoard and ShortMessage to mainClient
        /// and then adds entries from deviceServers. Connection callbacks compare the reporting
        /// client with these entries to find which devices it serves.
        /// </summary>
        private SafeDictionary<MultimediaDeviceType, MultimediaClient> deviceClients;
        private AudioEngine audioEngine;
        private CameraDevice camera;
        private Video.Capturing.DesktopDevice desktop;
        private MicrophoneGuestManager microphone;
        private IAudioMessageController audioMessageController;
        /// <summary>
        /// Built in the constructor, so AutoAdjustCameraEncodeQuality works before Initialize.
        /// Initialize points it at the camera and SwitchCamera points it at each replacement.
        /// </summary>
        private MeetingAudioGate qualityGate;
        private ChatGroupManager chatGroupManager;
        /// <summary>
        /// Set true only as the last step of InitializeSession and false as the first step of
        /// Dispose. Setters use it to decide whether a value is stored for Initialize, pushed to a
        /// live device, or refused.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Backing delegate for chat handlers. It changes only through the compare-and-swap loops
        /// below and is invoked by RaiseChatMessage.
        /// </summary>
        private CbGeneric<string, string> chatMessageReceived;
        private IAccessController accessController;
        private string soltadexLogPath;
        private IAgileLogger logger;
        private int cameraDeviceIndex;
        private int microphoneDeviceIndex;
        private AudioInputMode audioInputMode;
        /// <summary>
        /// Not set in the constructor, so it is 0 until assigned; Initialize passes it to the
        /// pipeline as it stands.
        /// </summary>
        private float soundcardVolumeCoef;
        private int speakerIndex;
        private int volumeAmplifyFactor;
        private int maxCameraFrameRate;
        /// <summary>
        /// Holds the requested quality after any clamp applied by CameraEncodeQuality. It is 0
        /// until set and is given to every CameraDevice created, at Initialize and on each switch.
        /// </summary>
        private int cameraEncodeQuality;
        private Size cameraVideoSize;
        private IVideoFactory videoFactory;
        private IAudioFactory audioFactory;
        private int maxDesktopFrameRate;
        private int desktopEncodeQuality;
        private Rectangle? desktopRegion;
        private int desktopIndex;
        private float desktopZoomCoef;
        private ChannelMode channelMode;
        private bool securityLogEnabled;
        private string systemToken;
        private bool autoReconnect;
        private string coursewaresRootPath;
        /// <summary>
        /// Taken by InitializeSession and Dispose, so teardown cannot interleave with the building
        /// of clients and devices. Property setters and event handlers do not take it.
        /// </summary>
        private object locker;
        /// <summary>
        /// Taken from the main client during initialization; ConnectDevice asks it whether a device
        /// type is authorized before the access controller is consulted.
        /// </summary>
        private SOLTADEX.Authorization authorization;

        /// <summary>
        /// Only the tables, the lock, the access controller, the quality gate and the platform's
        /// video and audio factories exist before Initialize; clients and devices are made by
        /// Initialize.
        /// </summary>
        public MultimediaSession()
        {
            this.locker = new object();
            // Default audio factory; it can be replaced through AudioFactory until Initialize,
            // which is the only place it is read.
            this.audioFactory = new SOLTADEX.Linux.AudioFactory();
            this.deviceClients = new SafeDictionary<MultimediaDeviceType, MultimediaClient>();
            this.accessController = new DefaultAccessController();
            this.qualityGate = new MeetingAudioGate();
            this.volumeAmplifyFactor = 1;
            this.desktopZoomCoef = 1f;
            this.maxCameraFrameRate = 15;
            this.maxDesktopFrameRate = 10;
            // Default video factory, built with this session as its argument; it can be replaced
            // through VideoFactory until Initialize.
            this.videoFactory = new SOLTADEX.Linux.VideoFactory(this);
            this.ImageConverterFactory = new ImageConversion.ImageConverterFactory();
        }

        public SOLTADEX.Engine.WhiteBoard.IImageConverterFactory ImageConverterFactory { get; set; }

        /// <summary>
        /// Not set in the constructor, so it is null unless assigned; both Initialize and
        /// SwitchCamera pass its current value to CameraDevice.
        /// </summary>
        public SOLTADEX.Passive.Core.IVideoCapturerFactory VideoCapturerFactory { get; set; }

        public event CbGeneric<IPEndPoint> ConnectionInterrupted;

        public event CbGeneric<IPEndPoint> ConnectionRebuildSucceed;

        public event CbGeneric<string, MultimediaDeviceType> DeviceConnected;

        public event CbGeneric<string, MultimediaDeviceType> DeviceDisconnected;

        public event CbGeneric<byte[]> AudioPlayed;

        public event CbGeneric<byte[]> AudioCaptured;

        public event CbGeneric<int, int> CameraIndexChanged;

        public event CbGeneric<MultimediaDeviceType, int, string> DeviceErrorOccurred;

        public event CbGeneric<IMultimediaConnector, ConnectorDisconnectedType> ConnectorDisconnected;

        public event CbGeneric<string, int, int, int> JitterBufferDepthChanged;

        public event CbGeneric<string, int> MaxVoiceSpeakerNotified;

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public void AddChatMessageHandler(CbGeneric<string, string> handler)
        {
            // Lock-free add: combine the handler into a snapshot and publish it only if the field
            // still holds that snapshot. CompareExchange returns the field's actual value. If
            // another thread changed the field in between, that value differs from previous and
            // the loop retries with it, so no concurrent add or remove is lost.
            CbGeneric<string, string> current = this.chatMessageReceived;
            CbGeneric<string, string> previous;
            do
            {
                previous = current;
                CbGeneric<string, string> combined = (CbGeneric<string, string>)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange<CbGeneric<string, string>>(ref this.chatMessageReceived, combined, previous);
            }
            while ((object)current != (object)previous);
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public void RemoveChatMessageHandler(CbGeneric<string, string> handler)
        {
            CbGeneric<string, string> current = this.chatMessageReceived;
            CbGeneric<string, string> previous;
            do
            {
                previous = current;
                // Same loop as AddChatMessageHandler, using Delegate.Remove. Removing a handler
                // that was never added leaves the delegate as it was, and removing the last one
                // leaves the field null.
                CbGeneric<string, string> remaining = (CbGeneric<string, string>)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange<CbGeneric<string, string>>(ref this.chatMessageReceived, remaining, previous);
            }
            while ((object)current != (object)previous);
        }

        public IAccessController AccessController
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.accessController;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A null assignment falls back to a new DefaultAccessController, so ConnectDevice
                // and SendMediaData can call AllowAccess without a null check.
                this.accessController = value ?? new DefaultAccessController();
            }
        }

        public IAudioMessageController AudioMessageController
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null until Initialize creates a ShortMessageController on the client mapped to
                // ShortMessage, and null again after Dispose.
                return this.audioMessageController;
            }
        }

        public IChatGroupEntrance ChatGroupEntrance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null until Initialize. It is always built on mainClient, whatever deviceServers
                // contains.
                return this.chatGroupManager;
            }
        }

        public string SoltadexLogPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.soltadexLogPath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only settable before Initialize, because Initialize reads soltadexLogPath once to
                // decide between a file logger and an empty logger.
                while (true)
                {
                    if (this.initialized)
                    {
                        break;
                    }
                    this.soltadexLogPath = value;
                    return;
                }
                throw new Exception(ResourceDecoder.ReadEmbeddedString(4326));
            }
        }

        public IAgileLogger SoltadexLogger
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only settable before Initialize. A logger supplied here takes precedence over
                // SoltadexLogPath, since Initialize only builds its own logger when this one is null.
                while (!this.initialized)
                {
                    this.logger = value;
                    return;
                }
                throw new Exception(ResourceDecoder.ReadEmbeddedString(4326));
            }
        }

        public AgileIPE ServerIPE
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!this.Available)
                {
                    return null;
                }
                // Only reached when Available holds, so mainClient is non-null and connected here.
                return this.mainClient.GetIpEndPoint();
            }
        }

        public string CurrentUserID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Has no Available check. Before Initialize or after Dispose, mainClient is null
                // and this throws NullReferenceException.
                return this.mainClient.GetCurrentUserID();
            }
        }

        public bool Available
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Example: after Initialize with the connection dropped, initialized is true but
                // Connected is false, so this reports false and ServerIPE returns null.
                return (this.initialized && ((this.mainClient != null) && this.mainClient.Connected));
            }
        }

        public bool Working
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!this.Available)
                {
                    return false;
                }
                // Goes over every mapped device type, including WhiteBoard and ShortMessage. Those
                // have no channel, so DeviceIsWorking is false for them, but the client's
                // device-user list can still make the session count as working.
                foreach (MultimediaDeviceType deviceType in this.deviceClients.GetKeyList())
                {
                    if (this.DeviceIsWorking(deviceType))
                    {
                        return true;
                    }
                    MultimediaClient client = this.GetDeviceClient(deviceType);
                    if ((client != null) && (client.GetDeviceUsers(deviceType).Count > 0))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool OutputAudio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.microphone == null)
                {
                    // Before Initialize there is no microphone and the getter reports true, the
                    // same default OutputVideo gives when there is no camera.
                    return true;
                }
                return this.microphone.IsOutputAudioOn();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                while (true)
                {
                    if (!this.initialized)
                    {
                        // Unlike the pipeline setters, this one keeps no value for Initialize to
                        // apply, so it refuses before initialization.
                        throw new Exception(ResourceDecoder.ReadEmbeddedString(4436));
                    }
                    if (this.microphone != null)
                    {
                        this.microphone.SetOutputAudioOn(value);
                        return;
                    }
                    return;
                }
            }
        }

        public bool OutputVideo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.camera == null)
                {
                    return true;
                }
                return this.camera.IsCameraOpen();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (!this.initialized)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(4548));
                }
                if (this.camera != null)
                {
                    this.camera.SetCameraOpen(value);
                }
            }
        }

        public bool OutputDesktop
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reports false before Initialize and after Dispose, when there is no desktop
                // device.
                return this.desktop != null && this.desktop.Output;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (!this.initialized)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(4660));
                }
                // The initialized guard also covers the state after Dispose, where desktop is
                // null, because Dispose clears initialized first.
                this.desktop.Output = value;
            }
        }

        public bool AllowControlDesktop
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.desktop != null && this.desktop.AllowControl;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (!this.initialized)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(4776));
                }
                this.desktop.AllowControl = value;
            }
        }

        public int CameraDeviceIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.cameraDeviceIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // When the index changes and a camera exists, the switch runs synchronously on the
                // caller's thread; ChangeCameraDeviceAsyn is the background variant. Before
                // Initialize only the field changes, and Initialize opens the camera at that
                // index.
                while (value != this.cameraDeviceIndex)
                {
                    if (this.camera != null)
                    {
                        this.SwitchCamera(value);
                        break;
                    }
                    break;
                }
                // SwitchCamera already stores the new index; this assignment also covers the case
                // with no camera. If SwitchCamera throws, this line is not reached and the old
                // index stays.
                this.cameraDeviceIndex = value;
            }
        }

        public int MicrophoneDeviceIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.microphoneDeviceIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                while (true)
                {
                    // After Initialize the pipeline is updated at once. Before that, the value
                    // waits in the field and AudioEngine.GetOrCreate receives it in Initialize.
                    if (this.audioEngine != null)
                    {
                        this.audioEngine.GetPipeline().MicrophoneDeviceIndex = value;
                        break;
                    }
                    break;
                }
                this.microphoneDeviceIndex = value;
            }
        }

        public AudioInputMode AudioInputMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.audioInputMode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Same pattern as MicrophoneDeviceIndex: the live pipeline is updated if present,
                // the field always is, and Initialize copies the field into the pipeline.
                while (this.audioEngine != null)
                {
                    this.audioEngine.GetPipeline().AudioInputMode = value;
                    break;
                }
                this.audioInputMode = value;
            }
        }

        public float SoundcardVolumeCoef
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.soundcardVolumeCoef;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                while (true)
                {
                    // Only negative values are rejected. Zero is allowed and there is no upper
                    // limit, so 2.5 is accepted and passed on.
                    if (value >= 0f)
                    {
                        while (this.audioEngine != null)
                        {
                            this.audioEngine.GetPipeline().SoundcardVolumeCoef = value;
                            break;
                        }
                        break;
                    }
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(4904));
                }
                this.soundcardVolumeCoef = value;
            }
        }

        public int SpeakerIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.speakerIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Before Initialize the field is what AudioEngine.GetOrCreate receives together
                // with the microphone index.
                while (this.audioEngine != null)
                {
                    this.audioEngine.GetPipeline().SpeakerIndex = value;
                    break;
                }
                this.speakerIndex = value;
            }
        }

        public int VolumeAmplifyFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.volumeAmplifyFactor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The value is clamped into 1..10 before storing: 15 becomes 10, 0 or -3 becomes
                // 1, and 4 stays 4. The mixer always receives the clamped field, not the raw
                // value.
                if (value > 10)
                {
                    this.volumeAmplifyFactor = 10;
                }
                else if (value < 1)
                {
                    this.volumeAmplifyFactor = 1;
                }
                else
                {
                    this.volumeAmplifyFactor = value;
                }
                while (this.audioEngine != null)
                {
                    this.audioEngine.GetPipeline().GetMixer().SetAmplifyFactor(this.volumeAmplifyFactor);
                    break;
                }
            }
        }

        public int MaxCameraFrameRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.maxCameraFrameRate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                while (true)
                {
                    if (this.initialized)
                    {
                        throw new Exception(ResourceDecoder.ReadEmbeddedString(5020));
                    }
                    // CameraDevice takes the frame rate as a constructor argument, so it is fixed
                    // once Initialize runs; SwitchCamera reuses it. Values below 1 become 1, so 0
                    // is stored as 1.
                    while (value < 1)
                    {
                        value = 1;
                        break;
                    }
                    break;
                }
                this.maxCameraFrameRate = value;
            }
        }

        public int CameraEncodeQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // While Available, the live capture quality is read from the camera; otherwise the
                // stored field is returned.
                if (this.Available)
                {
                    return this.camera.GetCaptureQuality();
                }
                return this.cameraEncodeQuality;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The accepted range is 0 to 31 inclusive; 32 or -1 throws before anything is
                // stored.
                if ((value < 0) || (value > 31))
                {
                    throw new ArgumentOutOfRangeException(ResourceDecoder.ReadEmbeddedString(5144), ResourceDecoder.ReadEmbeddedString(5186));
                }
                int quality = value;
                // With VideoQualityProtectEnabled, the value is clamped into
                // spareCounterA..spareCounterB. With bounds 5 and 20, a request of 2 is stored as
                // 5 and a request of 25 as 20. The lower bound is applied first, so if
                // spareCounterA exceeds spareCounterB the upper bound wins.
                if (this.Advanced.VideoQualityProtectEnabled)
                {
                    if (quality < this.Advanced.spareCounterA)
                    {
                        quality = this.Advanced.spareCounterA;
                    }
                    if (quality > this.Advanced.spareCounterB)
                    {
                        quality = this.Advanced.spareCounterB;
                    }
                }
                this.cameraEncodeQuality = quality;
                // Before Initialize only the field changes, and the camera picks it up when
                // created. When Available, both the current and the preferred quality are pushed,
                // using the same clamped number.
                if (this.Available)
                {
                    this.camera.SetQuality(quality);
                    this.camera.SetPreferredQuality(this.cameraEncodeQuality);
                }
            }
        }

        public bool AutoAdjustCameraEncodeQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.qualityGate.IsEnabled();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Forwarded to the gate whether or not Initialize has run, since the gate exists
                // from construction.
                this.qualityGate.SetEnabled(value);
            }
        }

        public Size CameraVideoSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.cameraVideoSize;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // With a live camera the change is delegated and the field is not written here. It
                // changes only when the camera reports through OnVideoSizeChanged, which
                // Initialize and SwitchCamera register. Before Initialize the field is the size
                // the camera will be created with.
                if (this.camera != null)
                {
                    this.camera.ChangeVideoSize2(value);
                    return;
                }
                this.cameraVideoSize = value;
            }
        }

        public IVideoFactory VideoFactory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.videoFactory;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Must be set before Initialize, which hands it to the camera and desktop devices;
                // SwitchCamera later reuses the same instance.
                while (this.initialized)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(5298));
                }
                this.videoFactory = value;
            }
        }

        public IAudioFactory AudioFactory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.audioFactory;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The setter throws after Initialize, because the factory is only read there.
                while (true)
                {
                    if (!this.initialized)
                    {
                        break;
                    }
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(5426));
                }
                this.audioFactory = value;
            }
        }

        public int MaxDesktopFrameRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.maxDesktopFrameRate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                while (true)
                {
                    if (this.initialized)
                    {
                        throw new Exception(ResourceDecoder.ReadEmbeddedString(5554));
                    }
                    // Same clamp as MaxCameraFrameRate; the desktop device receives this value
                    // once, in Initialize.
                    while (value < 1)
                    {
                        value = 1;
                        break;
                    }
                    break;
                }
                this.maxDesktopFrameRate = value;
            }
        }

        public int DesktopEncodeQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.desktopEncodeQuality;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Uses the same 0..31 range as CameraEncodeQuality but has no protective clamp.
                // The value is only stored, and the desktop device reads it at Initialize.
                if ((value < 0) || (value > 31))
                {
                    throw new ArgumentOutOfRangeException(ResourceDecoder.ReadEmbeddedString(5680), ResourceDecoder.ReadEmbeddedString(5724));
                }
                this.desktopEncodeQuality = value;
            }
        }

        public Rectangle? DesktopRegion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.desktopRegion;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Null means no region. The value is passed to the desktop device at Initialize,
                // and assigning DesktopIndex overwrites it.
                this.desktopRegion = value;
            }
        }

        public int DesktopIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.desktopIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.desktopIndex = value;
                // Changing DesktopIndex resets DesktopRegion to that screen's bounds.
                this.DesktopRegion = new Rectangle?(this.GetDesktopBounds(this.desktopIndex));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Rectangle GetDesktopBounds(int index)
        {
            // Screen.AllScreens is an array, so an index beyond the connected screens throws
            // IndexOutOfRangeException. DesktopIndex then already holds the new index while
            // DesktopRegion keeps its old value.
            return System.Windows.Forms.Screen.AllScreens[index].Bounds;
        }

        public float DesktopZoomCoef
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.desktopZoomCoef;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The range 0.1 to 1 is inclusive. The lower bound is compared as a double, and
                // 0.1f lies slightly above 0.1, so 0.1f passes, while 0.05 or 1.5 throws.
                while ((value >= 0.1) && (value <= 1f))
                {
                    this.desktopZoomCoef = value;
                    return;
                }
                throw new ArgumentException(ResourceDecoder.ReadEmbeddedString(5838));
            }
        }

        public ChannelMode ChannelMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.channelMode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // After Initialize only a change is refused; assigning the current mode again does
                // nothing, so code that re-applies settings does not throw. Before Initialize any
                // value is taken and passed to every MultimediaClient created.
                while (this.initialized && (value != this.channelMode))
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(5934));
                }
                this.channelMode = value;
            }
        }

        public bool SecurityLogEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.securityLogEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Read when clients are created and whenever a security log line is considered. It
                // can change at any time, but each client keeps the bool it was built with.
                this.securityLogEnabled = value;
            }
        }

        public string SystemToken
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.systemToken;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                while (true)
                {
                    // Checked once in InitializeSession against the main client; an invalid token
                    // aborts initialization there.
                    if (this.initialized)
                    {
                        throw new Exception(ResourceDecoder.ReadEmbeddedString(6048));
                    }
                    this.systemToken = value;
                    break;
                }
            }
        }

        public bool AutoReconnect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.autoReconnect;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Same rule as ChannelMode: after Initialize, re-assigning the current value
                // passes and a different value throws.
                if (this.initialized && (value != this.autoReconnect))
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(6158));
                }
                this.autoReconnect = value;
            }
        }

        public bool Mute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Before Initialize there is no pipeline, so Mute reads false.
                while (this.initialized)
                {
                    return this.audioEngine.GetPipeline().Mute;
                }
                return false;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                while (!this.initialized)
                {
                    // Before Initialize there is no pipeline to mute, so the setter refuses;
                    // afterwards the pipeline's Mute is set directly.
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(6276));
                }
                while (true)
                {
                    if (this.initialized)
                    {
                        break;
                    }
                    return;
                }
                this.audioEngine.GetPipeline().Mute = value;
            }
        }

        public string CoursewaresRootPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.coursewaresRootPath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.coursewaresRootPath = value;
                // The value must not be null, since EndsWith is called on it. A missing trailing
                // separator is appended, so with '/' as separator "data/courses" is stored as
                // "data/courses/". The directory is created at once if absent.
                if (!this.coursewaresRootPath.EndsWith(FileHelper.GetFilePathSeparatorChar()))
                {
                    this.coursewaresRootPath = this.coursewaresRootPath + FileHelper.GetFilePathSeparatorChar().ToString();
                }
                if (!Directory.Exists(this.coursewaresRootPath))
                {
                    Directory.CreateDirectory(this.coursewaresRootPath);
                }
            }
        }

        public AdvancedOptions Advanced
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each read goes through AdvancedOptions.GetInstance. Initialize reads these
                // options when building clients and the mixer, as do CameraEncodeQuality and the
                // jitter-buffer callback.
                return AdvancedOptions.GetInstance();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string account, string localUserID, string serverIP, int serverPort)
        {
            // With no device servers, every device type runs over the main connection.
            this.Initialize(account, localUserID, serverIP, serverPort, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string account, string localUserID, string serverIP, int serverPort, Dictionary<MultimediaDeviceType, AgileIPE> deviceServers)
        {
            // The licence state is checked before anything is built; a failure throws and leaves
            // the session uninitialized.
            if (!LicenseState.IsValid)
            {
                throw new Exception(ResourceDecoder.ReadEmbeddedString(2938));
            }
            this.InitializeSession(account, localUserID, serverIP, serverPort, deviceServers);
        }

        /// <summary>
        /// What Initialize does once the licence check has passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InitializeSession(string account, string localUserID, string serverIP, int serverPort, Dictionary<MultimediaDeviceType, AgileIPE> deviceServers)
        {
            lock (this.locker)
            {
                this.localUserID = localUserID;
                // A logger given through SoltadexLogger takes precedence. Otherwise a file logger
                // is used when SoltadexLogPath is set, and an EmptyAgileLogger when it is not, so
                // logger is never null after this block.
                if (this.logger == null)
                {
                    if (this.soltadexLogPath == null)
                    {
                        this.logger = new EmptyAgileLogger();
                    }
                    else
                    {
                        // MaxLength4ChangeFile is set to 0x100000, which is 1,048,576.
                        FileAgileLogger fileLogger = new FileAgileLogger(this.soltadexLogPath)
                        {
                            MaxLength4ChangeFile = 0x100000L
                        };
                        this.logger = fileLogger;
                    }
                }
                // Built after the logger because it takes the logger; it is named after the
                // class's full name.
                this.eventSafeTrigger = new EventSafeTrigger(this.logger, typeof(MultimediaSession).Namespace + "." + typeof(MultimediaSession).Name);
                PermissionGate.SetActive(false);
                // The main client receives the session itself and the settings stored before
                // Initialize: channel mode, security logging, auto-reconnect and the Advanced
                // options.
                this.mainClient = new MultimediaClient(true, account, localUserID, serverIP, serverPort, this, this.channelMode, this.logger, this.SecurityLogEnabled, this.autoReconnect, this.Advanced.AllowDiscardFrameWhenBroadcast, this.Advanced);
                // Validation runs after mainClient is assigned but before any handler or table
                // entry is added; on failure, initialized stays false.
                while (!this.mainClient.IsSystemTokenValid(this.systemToken))
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(6400));
                }
                this.authorization = this.mainClient.GetAuthorization();
                // The same three handlers are attached to every client created here. Connection
                // events from any server therefore reach the same callbacks, which tell devices
                // apart through deviceClients.
                this.mainClient.ConnectionInterrupted += new CbGeneric<MultimediaClient>(this.OnConnectionInterrupted);
                this.mainClient.ConnectionRebuildSucceed += new CbGeneric<MultimediaClient>(this.OnConnectionRebuildSucceed);
                this.mainClient.FriendOffline += new CbGeneric<MultimediaClient, string>(this.OnFriendOffline);
                // Every device type starts on the main connection; the deviceServers entries below
                // add clients for specific types.
                this.deviceClients.Add(MultimediaDeviceType.Camera, this.mainClient);
                this.deviceClients.Add(MultimediaDeviceType.Desktop, this.mainClient);
                this.deviceClients.Add(MultimediaDeviceType.Microphone, this.mainClient);
                this.deviceClients.Add(MultimediaDeviceType.WhiteBoard, this.mainClient);
                this.deviceClients.Add(MultimediaDeviceType.ShortMessage, this.mainClient);
                if ((deviceServers != null) && (deviceServers.Count > 0))
                {
                    // For each entry, an existing client whose endpoint compares equal with == is
                    // reused, so two devices on the same server share one client. Otherwise a new
                    // client is connected to that endpoint with the same settings and handlers.
                    foreach (KeyValuePair<MultimediaDeviceType, AgileIPE> pair in deviceServers)
                    {
                        MultimediaClient client = null;
                        using (IEnumerator<MultimediaClient> enumerator = this.deviceClients.GetAll().GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                MultimediaClient current = enumerator.Current;
                                if (current.GetIpEndPoint() == pair.Value)
                                {
                                    client = current;
                                    break;
                                }
                            }
                        }
                        if ((client == null) && (this.mainClient.GetIpEndPoint() == pair.Value))
                        {
                            client = this.mainClient;
                        }
                        if (client == null)
                        {
                            client = new MultimediaClient(true, account, localUserID, pair.Value.IPAddress, pair.Value.Port, this, this.channelMode, this.logger, this.SecurityLogEnabled, this.autoReconnect, this.Advanced.AllowDiscardFrameWhenBroadcast, this.Advanced);
                            client.ConnectionInterrupted += new CbGeneric<MultimediaClient>(this.OnConnectionInterrupted);
                            client.ConnectionRebuildSucceed += new CbGeneric<MultimediaClient>(this.OnConnectionRebuildSucceed);
                            client.FriendOffline += new CbGeneric<MultimediaClient, string>(this.OnFriendOffline);
                        }
                        this.deviceClients.Add(pair.Key, client);
                    }
                }
                // Audio settings stored before Initialize are copied into the pipeline here, just
                // as the setters push them afterwards.
                this.audioEngine = AudioEngine.GetOrCreate(this.audioFactory, this.microphoneDeviceIndex, this.speakerIndex, this.logger);
                this.audioEngine.GetPipeline().GetMixer().SetAmplifyFactor(this.volumeAmplifyFactor);
                this.audioEngine.GetPipeline().AudioInputMode = this.audioInputMode;
                this.audioEngine.GetPipeline().SoundcardVolumeCoef = this.soundcardVolumeCoef;
                // The mixer receives MaxEndSoundSpanInMSecs divided by ten with integer division,
                // so 505 becomes 50.
                this.audioEngine.GetPipeline().GetMixer().SetMaxEndSoundSpan(this.Advanced.MaxEndSoundSpanInMSecs / 10);
                this.audioEngine.GetPipeline().GetMixer().AddJitterBufferDepthChanged(new CbGeneric<string, int, int>(this.OnJitterBufferDepthChanged));
                this.audioEngine.GetPipeline().GetMixer().MaxVoiceSpeakerNotified += this.OnMaxVoiceSpeakerNotified;
                this.audioEngine.GetPipeline().AudioPlayed += this.OnAudioPlayed;
                this.audioEngine.GetPipeline().AudioCaptured += this.OnAudioCaptured;
                // Each device is built on the client mapped to its type, so a deviceServers entry
                // for Camera, Microphone or Desktop moves that device's traffic to another server.
                // CurrentUserID reads mainClient, which exists by this point.
                this.microphone = new MicrophoneGuestManager(this.CurrentUserID, this.deviceClients.Get(MultimediaDeviceType.Microphone), this.audioEngine);
                this.camera = new CameraDevice(this.CurrentUserID, this.deviceClients.Get(MultimediaDeviceType.Camera), this.videoFactory, this.VideoCapturerFactory, this.cameraDeviceIndex, this.cameraVideoSize, this.maxCameraFrameRate, this.cameraEncodeQuality, this.logger);
                this.microphone.DeviceErrorOccurred += new CbGeneric<MultimediaDeviceType, int, string>(this.OnDeviceErrorOccurred);
                this.camera.DeviceErrorOccurred += new CbGeneric<MultimediaDeviceType, int, string>(this.OnDeviceErrorOccurred);
                this.camera.AddVideoSizeChanged(new CbGeneric<Size>(this.OnVideoSizeChanged));
                this.desktop = new Video.Capturing.DesktopDevice(this.CurrentUserID, this.deviceClients.Get(MultimediaDeviceType.Desktop), this.videoFactory, this.maxDesktopFrameRate, this.desktopEncodeQuality, this.desktopRegion, this.desktopZoomCoef, this.logger);
                // The devices register only after all three exist; OnConnectionRebuildSucceed
                // repeats this for the microphone and camera after a reconnect.
                this.microphone.RegisterSession();
                this.camera.RegisterSession();
                this.desktop.RegisterSession();
                // The quality gate watches the camera created here; SwitchCamera retargets it with
                // SetRoom.
                this.qualityGate.MonitorRoom(this.camera);
                this.audioMessageController = new ShortMessageController(this.deviceClients.Get(MultimediaDeviceType.ShortMessage), this.audioEngine);
                this.chatGroupManager = new ChatGroupManager(this.mainClient);
                // Set only after every step above has succeeded. An exception earlier leaves the
                // session uninitialized, holding whatever had already been created.
                this.initialized = true;
                if (this.securityLogEnabled)
                {
                    // Written only with security logging on, after initialized has been set.
                    string logMessage = string.Format(ResourceDecoder.ReadEmbeddedString(6510), this.ServerIPE.ToString(), this.CurrentUserID);
                    this.logger.LogWithTime(logMessage);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnVideoSizeChanged(Size size)
        {
            // Keeps CameraVideoSize in step with the size the camera reports, including after a
            // switch.
            this.cameraVideoSize = size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SwitchCameraSafely(int cameraIndex)
        {
            // Used by ChangeCameraDeviceAsyn on a thread-pool task, where an exception would
            // otherwise go unobserved. Failures are logged; if building the new device fails, the
            // old camera is untouched.
            try
            {
                this.SwitchCamera(cameraIndex);
            }
            catch (Exception exception)
            {
                this.logger.Log(exception, ResourceDecoder.ReadEmbeddedString(6662), ErrorLevel.Standard);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SwitchCamera(int cameraIndex)
        {
            // Kept so that CameraIndexChanged can report the old index.
            int oldIndex = this.cameraDeviceIndex;
            if (this.securityLogEnabled)
            {
                this.logger.LogWithTime(string.Format(ResourceDecoder.ReadEmbeddedString(6726), cameraIndex));
            }
            // The new device is built before the old one is touched, using the current size, frame
            // rate and quality; if construction throws, the old camera keeps running.
            CameraDevice newDevice = new CameraDevice(this.CurrentUserID, this.deviceClients.Get(MultimediaDeviceType.Camera), this.videoFactory, this.VideoCapturerFactory, cameraIndex, this.cameraVideoSize, this.maxCameraFrameRate, this.cameraEncodeQuality, this.logger);
            // Guests are read before Dispose so they can be reconnected to the new device.
            List<string> guests = this.camera.GetGuests();
            this.camera.Dispose();
            this.camera = newDevice;
            // The error and size handlers, the registration and the quality-gate target belonged
            // to the disposed device, so each is set up again on the new one.
            this.camera.DeviceErrorOccurred += new CbGeneric<MultimediaDeviceType, int, string>(this.OnDeviceErrorOccurred);
            this.camera.AddVideoSizeChanged(new CbGeneric<Size>(this.OnVideoSizeChanged));
            this.camera.RegisterSession();
            this.qualityGate.SetRoom(this.camera);
            // Each previous guest is requested on the new device directly, without the checks in
            // ConnectDevice, so viewers stay connected across a switch.
            foreach (string guest in guests)
            {
                newDevice.RequestConnect(guest);
            }
            this.cameraDeviceIndex = cameraIndex;
            // SendQualityLevel receives maxCameraFrameRate.
            this.camera.SendQualityLevel(this.maxCameraFrameRate);
            // Raised on the switching thread with the old and new index, for example (0, 1) when
            // moving from the first camera to the second.
            if (this.CameraIndexChanged != null)
            {
                this.CameraIndexChanged(oldIndex, cameraIndex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeviceErrorOccurred(MultimediaDeviceType deviceType, int errorCode, string errorMessage)
        {
            // Each device error is logged with its type, code and message before subscribers are
            // notified through ActionAsyn.
            this.logger.LogWithTime(string.Format(ResourceDecoder.ReadEmbeddedString(6768), deviceType, errorCode, errorMessage));
            this.eventSafeTrigger.ActionAsyn<MultimediaDeviceType, int, string>(ResourceDecoder.ReadEmbeddedString(6832), this.DeviceErrorOccurred, deviceType, errorCode, errorMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnJitterBufferDepthChanged(string userID, int depth, int unused)
        {
            // The mixer's third argument is ignored. Subscribers get the user, the configured
            // minimum and maximum jitter-buffer sizes and the current depth: with sizes 4 and 40
            // and depth 12, handlers receive (userID, 4, 40, 12).
            while (this.JitterBufferDepthChanged != null)
            {
                this.JitterBufferDepthChanged(userID, this.Advanced.MinJitterBufferSize, this.Advanced.MaxJitterBufferSize, depth);
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMaxVoiceSpeakerNotified(string userID, int decibel)
        {
            // Forwarded synchronously, as AudioCaptured and AudioPlayed are, so the calling mixer
            // or pipeline code waits until every handler returns.
            if (this.MaxVoiceSpeakerNotified != null)
            {
                this.MaxVoiceSpeakerNotified(userID, decibel);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAudioCaptured(byte[] data)
        {
            while (this.AudioCaptured != null)
            {
                // The captured buffer is handed on as received; no copy is made here.
                this.AudioCaptured(data);
                break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAudioPlayed(byte[] data)
        {
            while (this.AudioPlayed != null)
            {
                this.AudioPlayed(data);
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectionRebuildSucceed(MultimediaClient client)
        {
            // Only the microphone and camera re-register when the client carrying them reconnects;
            // the desktop device is not re-registered. ConnectionRebuildSucceed is then raised
            // with that client's endpoint.
            if (this.deviceClients.Get(MultimediaDeviceType.Microphone) == client)
            {
                this.microphone.RegisterSession();
            }
            if (this.deviceClients.Get(MultimediaDeviceType.Camera) == client)
            {
                this.camera.RegisterSession();
            }
            this.eventSafeTrigger.ActionAsyn<IPEndPoint>(ResourceDecoder.ReadEmbeddedString(3688), this.ConnectionRebuildSucceed, client.GetIpEndPoint().IPEndPoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectionInterrupted(MultimediaClient client)
        {
            try
            {
                // For the client carrying the camera, ReapplyQuality runs before Close. The null
                // checks cover an interruption before the devices exist or after Dispose.
                if ((this.deviceClients.Get(MultimediaDeviceType.Camera) == client) && (this.camera != null))
                {
                    this.camera.ReapplyQuality();
                    this.camera.Close();
                }
                if ((this.deviceClients.Get(MultimediaDeviceType.Microphone) == client) && (this.microphone != null))
                {
                    this.microphone.Close();
                }
                this.eventSafeTrigger.ActionAsyn<IPEndPoint>(ResourceDecoder.ReadEmbeddedString(3900), this.ConnectionInterrupted, client.GetIpEndPoint().IPEndPoint);
            }
            catch (Exception exception)
            {
                // Errors are swallowed here, and logged only when security logging is on.
                if (this.SecurityLogEnabled)
                {
                    this.logger.Log(exception, ResourceDecoder.ReadEmbeddedString(6874), ErrorLevel.Standard);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFriendOffline(MultimediaClient client, string userID)
        {
            // The offline user is dropped from each device carried by the reporting client.
            // WhiteBoard has no channel, so that call returns at once, and ShortMessage is not
            // checked.
            if (this.deviceClients.Get(MultimediaDeviceType.Camera) == client)
            {
                this.DisconnectGuestFromDevice(userID, MultimediaDeviceType.Camera);
            }
            if (this.deviceClients.Get(MultimediaDeviceType.Microphone) == client)
            {
                this.DisconnectGuestFromDevice(userID, MultimediaDeviceType.Microphone);
            }
            if (this.deviceClients.Get(MultimediaDeviceType.Desktop) == client)
            {
                this.DisconnectGuestFromDevice(userID, MultimediaDeviceType.Desktop);
            }
            if (this.deviceClients.Get(MultimediaDeviceType.WhiteBoard) == client)
            {
                this.DisconnectGuestFromDevice(userID, MultimediaDeviceType.WhiteBoard);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeCameraDeviceAsyn(int cameraIndex)
        {
            // Ignored when the index is unchanged or before Initialize. Unlike the
            // CameraDeviceIndex setter, it stores nothing when there is no camera, and the index
            // field changes only once the background switch completes.
            if ((cameraIndex != this.cameraDeviceIndex) && (this.camera != null))
            {
                Task.Run(() => this.SwitchCameraSafely(cameraIndex));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MultimediaClient GetDeviceClient(MultimediaDeviceType deviceType)
        {
            return this.deviceClients.Get(deviceType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnConnectorDisconnected(IMultimediaConnector connector, ConnectorDisconnectedType disconnectedType)
        {
            // Connector disconnects reported by the clients are passed to subscribers through
            // ActionAsyn.
            this.eventSafeTrigger.ActionAsyn<IMultimediaConnector, ConnectorDisconnectedType>(ResourceDecoder.ReadEmbeddedString(7016), this.ConnectorDisconnected, connector, disconnectedType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IRemoteChannel GetChannel(MultimediaDeviceType deviceType)
        {
            // Camera, microphone and desktop have channels. Every other device type returns null,
            // which callers treat as having no guests or as an invalid device.
            IRemoteChannel channel = null;
            if (deviceType == MultimediaDeviceType.Camera)
            {
                channel = this.camera;
            }
            else if (deviceType == MultimediaDeviceType.Desktop)
            {
                channel = this.desktop;
            }
            else if (deviceType == MultimediaDeviceType.Microphone)
            {
                channel = this.microphone;
            }
            return channel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetGuests(MultimediaDeviceType deviceType)
        {
            IRemoteChannel channel = this.GetChannel(deviceType);

            // Device types without a channel yield a new empty list rather than null.
            return ((channel == null) ? new List<string>() : channel.GetGuests());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasGuest(string userID)
        {
            // True if the user is a guest on any of the four device types. WhiteBoard has no
            // channel here, so in practice only camera, desktop and microphone can match.
            while (true)
            {
                if (this.GetGuests(MultimediaDeviceType.Camera).Contains(userID))
                {
                    break;
                }
                if (!this.GetGuests(MultimediaDeviceType.WhiteBoard).Contains(userID))
                {
                    if (this.GetGuests(MultimediaDeviceType.Desktop).Contains(userID))
                    {
                        break;
                    }
                    if (this.GetGuests(MultimediaDeviceType.Microphone).Contains(userID))
                    {
                        break;
                    }
                    return false;
                }
                break;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisconnectGuest(string userID, MultimediaDeviceType deviceType, bool notify)
        {
            // The guest is removed locally first. With notify set, the mapped client also tells
            // the remote side; this does not depend on whether the user was a guest.
            this.DisconnectGuestFromDevice(userID, deviceType);
            if (notify)
            {
                MultimediaClient client = this.deviceClients.Get(deviceType);
                client.NotifyDeviceDisconnected(userID, deviceType);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisconnectGuest(bool notify)
        {
            // WhiteBoard's list is always empty here, so in practice only camera, microphone and
            // desktop guests are dropped.
            foreach (string guest in this.GetGuests(MultimediaDeviceType.Camera))
            {
                this.DisconnectGuest(guest, MultimediaDeviceType.Camera, notify);
            }
            foreach (string guest in this.GetGuests(MultimediaDeviceType.Microphone))
            {
                this.DisconnectGuest(guest, MultimediaDeviceType.Microphone, notify);
            }
            foreach (string guest in this.GetGuests(MultimediaDeviceType.Desktop))
            {
                this.DisconnectGuest(guest, MultimediaDeviceType.Desktop, notify);
            }
            foreach (string guest in this.GetGuests(MultimediaDeviceType.WhiteBoard))
            {
                this.DisconnectGuest(guest, MultimediaDeviceType.WhiteBoard, notify);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeviceIsWorking(MultimediaDeviceType deviceType)
        {
            // False for every device type without a channel, since GetGuests returns an empty list
            // for them.
            return (this.GetGuests(deviceType).Count > 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsP2PChannelExist(string userID)
        {
            // Returns false before Initialize or while disconnected, without touching the P2P
            // controller.
            return (!this.Available ? false : this.mainClient.GetChannelClient().GetP2PController().IsP2PChannelExist(userID));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendTextMessage(string userID, string message)
        {
            // Always sent over mainClient, whatever deviceServers contains; requires Initialize.
            this.mainClient.SendCustomMessage(userID, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConnectResult RequestDeviceConnect(string userID, MultimediaDeviceType deviceType)
        {
            ConnectResult result = this.ConnectDevice(userID, deviceType);
            // The result is logged only with security logging on; the same value is returned
            // either way.
            while (!this.securityLogEnabled)
            {
                return result;
            }
            string logMessage = string.Format(ResourceDecoder.ReadEmbeddedString(7062), userID, deviceType, result);
            this.logger.LogWithTime(logMessage);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ConnectResult ConnectDevice(string userID, MultimediaDeviceType deviceType)
        {
            IRemoteChannel channel = null;
            try
            {
                // The checks run in order: session available, device authorized, access controller
                // approval, channel present, channel connected, and channel IsAvailable. The first
                // check that fails decides the result, so an unauthorized device refused by the
                // access controller still yields DeviceUnauthorized.
                if (!this.Available)
                {
                    return ConnectResult.OwnerNotInitialized;
                }
                if (!this.authorization.Authorized(deviceType))
                {
                    return ConnectResult.DeviceUnauthorized;
                }
                if (!this.accessController.AllowAccess(userID, deviceType))
                {
                    return ConnectResult.OwnerReject;
                }
                channel = this.GetChannel(deviceType);
                if (channel == null)
                {
                    return ConnectResult.DeviceInvalid;
                }
                if (!channel.IsConnected())
                {
                    return ConnectResult.DeviceInvalid;
                }
                if (channel.IsAvailable())
                {
                    return ConnectResult.DeviceInUsing;
                }
                // On success the guest is requested on the channel and DeviceConnected is raised
                // through ActionAsyn.
                channel.RequestConnect(userID);
                this.eventSafeTrigger.ActionAsyn<string, MultimediaDeviceType>(ResourceDecoder.ReadEmbeddedString(7246), this.DeviceConnected, userID, deviceType);
                return ConnectResult.Succeed;
            }
            catch (Exception exception)
            {
                this.logger.Log(exception, string.Format(ResourceDecoder.ReadEmbeddedString(7280), deviceType), ErrorLevel.Standard);
                // After an exception, a user the channel already admits is disconnected again so
                // the failed attempt leaves no guest behind; the caller gets DeviceInvalid.
                if ((channel != null) && channel.IsGuestAllowed(userID))
                {
                    channel.Disconnect(userID);
                }
                return ConnectResult.DeviceInvalid;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisconnectGuestFromDevice(string userID, MultimediaDeviceType deviceType)
        {
            try
            {
                IRemoteChannel channel = this.GetChannel(deviceType);
                if (channel == null)
                {
                    return;
                }
                if (!channel.IsGuestAllowed(userID))
                {
                    return;
                }
                channel.Disconnect(userID);
                this.eventSafeTrigger.ActionAsyn<string, MultimediaDeviceType>(ResourceDecoder.ReadEmbeddedString(7376), this.DeviceDisconnected, userID, deviceType);
                // When the last camera guest leaves, ReapplyQuality is called on the camera.
                if ((deviceType == MultimediaDeviceType.Camera) && (channel.GetGuests().Count == 0))
                {
                    this.camera.ReapplyQuality();
                }
            }
            catch (Exception exception)
            {
                // Failures are logged with the device type and not rethrown, so callers such as
                // OnFriendOffline and DisconnectGuest continue.
                this.logger.Log(exception, string.Format(ResourceDecoder.ReadEmbeddedString(7416), deviceType), ErrorLevel.Standard);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendMediaData(string userID, MultimediaDeviceType deviceType, int informationType, byte[] data)
        {
            // Data for device types without a channel, or from a user the access controller
            // refuses, is silently dropped.
            IRemoteChannel channel = this.GetChannel(deviceType);
            if (channel != null && this.accessController.AllowAccess(userID, deviceType))
            {
                channel.SendData(userID, informationType, data);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] ReceiveMediaData(string userID, MultimediaDeviceType deviceType, int informationType, byte[] data)
        {
            IRemoteChannel channel = this.GetChannel(deviceType);

            byte[] response = null;

            // Unlike SendMediaData, receiving does not consult the access controller. Device types
            // without a channel return null.
            if (channel != null)
            {
                response = channel.ReceiveData(userID, informationType, data);
            }

            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartChatGroup(string userID, string groupID, ChatType chatType)
        {
            this.chatGroupManager.NotifyMemberJoined(userID, groupID, chatType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnterChatGroup(string userID, string groupID, ChatType chatType)
        {
            // The group manager is told the member exited. The user is then dropped as microphone
            // guest without notification, and also as camera guest for a video chat.
            this.chatGroupManager.NotifyMemberExited(userID, groupID, chatType);
            this.DisconnectGuest(userID, MultimediaDeviceType.Microphone, false);
            if (chatType == ChatType.Video)
            {
                this.DisconnectGuest(userID, MultimediaDeviceType.Camera, false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RaiseChatMessage(string userID, string message)
        {
            // Handlers added through AddChatMessageHandler run synchronously; with none added
            // nothing happens.
            while (this.chatMessageReceived != null)
            {
                this.chatMessageReceived(userID, message);
                break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CloseConnection(bool notify)
        {
            // Only the main connection is closed; clients for device servers stay open. Requires
            // mainClient, so it cannot run before Initialize or after Dispose.
            if (this.mainClient.Connected)
            {
                this.mainClient.CloseConnection(notify);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            try
            {
                lock (this.locker)
                {
                    // Cleared first so that Available, Mute and the guarded setters treat the
                    // session as not ready while teardown runs.
                    this.initialized = false;
                    // All clients are flagged disposed before the devices are torn down, and
                    // closed only after the devices and audio engine are disposed. The main client
                    // comes last in both passes.
                    foreach (MultimediaClient client in this.deviceClients.GetAll())
                    {
                        if (client != this.mainClient)
                        {
                            client.SetDisposed(true);
                        }
                    }
                    if (this.mainClient != null)
                    {
                        this.mainClient.SetDisposed(true);
                    }
                    if (this.camera != null)
                    {
                        this.camera.Dispose();
                        this.camera = null;
                    }
                    if (this.desktop != null)
                    {
                        this.desktop.Dispose();
                        this.desktop = null;
                    }
                    if (this.microphone != null)
                    {
                        // The audio engine is released together with the microphone, and only when
                        // a microphone exists.
                        this.microphone.Dispose();
                        this.audioEngine.Dispose();
                        this.microphone = null;
                        this.audioEngine = null;
                    }
                    if (this.audioMessageController != null)
                    {
                        this.audioMessageController.Dispose();
                        this.audioMessageController = null;
                    }
                    foreach (MultimediaClient client in this.deviceClients.GetAll())
                    {
                        if (client != this.mainClient)
                        {
                            client.Close();
                        }
                    }
                    // Clearing the table means a later Initialize on this instance starts from an
                    // empty map.
                    this.deviceClients.Clear();
                    if (this.mainClient != null)
                    {
                        this.mainClient.Close();
                        this.mainClient = null;
                    }
                    // Only a FileAgileLogger, whether built here or supplied, is disposed and
                    // released; any other logger stays referenced.
                    FileAgileLogger fileLogger = this.logger as FileAgileLogger;
                    if (fileLogger != null)
                    {
                        fileLogger.Dispose();
                        this.logger = null;
                    }
                }
            }
            catch (Exception exception)
            {
                if (this.SecurityLogEnabled)
                {
                    this.logger.Log(exception, ResourceDecoder.ReadEmbeddedString(7518), ErrorLevel.Standard);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IAgileLogger GetLogger()
        {
            // Returns null after Dispose when the logger was a FileAgileLogger.
            return this.logger;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetPermissions(bool camera, bool microphone, bool desktop, bool whiteBoard)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsUserOnline(string userID)
        {
            // Asks mainClient directly, so this requires Initialize.
            return this.mainClient.IsUserOnline2(userID);
        }
    }
}
