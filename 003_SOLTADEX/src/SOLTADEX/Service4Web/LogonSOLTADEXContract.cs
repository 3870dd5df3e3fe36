/*
 * Holds the parameters for a logon made through the web service. The credentials and the server
 * endpoint come from the constructor. The camera, audio device, desktop capture, logging and
 * reconnect settings are assigned later through properties. Every property reads or writes its own
 * private field with no checks, so any range or consistency rules fall to whoever consumes the
 * contract. The audio mixing strategy is stored as an enum but exposed as an int.
 */
namespace SOLTADEX.Service4Web
{
    public class LogonSOLTADEXContract : IBaseContract
    {
        private string userID;

        private string password;

        private string serverIP;

        private int serverPort;

        /// <summary>
        /// This value is only stored: nothing here compares the length of UserID against it.
        /// </summary>
        private int maxLengthOfUserID;

        private string soltadexLogPath;

        private bool securityLogEnabled;

        private int cameraVideoWidth;

        private int cameraVideoHeight;

        private int maxCameraFrameRate;

        private int cameraEncodeQuality;

        private bool outputVideo;

        private int channelMode;

        private bool outputAudio;

        private int microphoneDeviceIndex;

        private int speakerIndex;

        private int cameraDeviceIndex;

        private bool autoReconnect;

        private int desktopEncodeQuality;

        /// <summary>
        /// The desktop width, height and position fields are nullable, so a value that was never
        /// set reads as null. This keeps "not given" apart from an explicit 0.
        /// </summary>
        private int? desktopWidth;

        private int? desktopHeight;

        private int? desktopX;

        private int? desktopY;

        private bool outputDesktop;

        /// <summary>
        /// This float stays 0 unless it is assigned through DesktopZoomCoef.
        /// </summary>
        private float desktopZoomCoef;

        private int desktopIndex;

        /// <summary>
        /// This field is the enum-typed backing store for the int AudioMixedStrategy property.
        /// </summary>
        private SOLTADEX.Passive.AudioMixedStrategy audioMixedStrategy;

        /// <summary>
        /// Only these four values are required. Every other field keeps its type's default until it
        /// is set. For example, a fresh instance has OutputVideo false, CameraVideoWidth 0,
        /// DesktopX null and SoltadexLogPath null.
        /// </summary>
        public LogonSOLTADEXContract(string _userID, string _password, string _serverIP, int _serverPort)
        {
            this.userID = _userID;
            this.password = _password;
            this.serverIP = _serverIP;
            this.serverPort = _serverPort;
        }

        public string UserID
        {
            get { return this.userID; }
            set { this.userID = value; }
        }

        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        public string ServerIP
        {
            get { return this.serverIP; }
            set { this.serverIP = value; }
        }

        public int ServerPort
        {
            get { return this.serverPort; }
            set { this.serverPort = value; }
        }

        public int MaxLengthOfUserID
        {
            get { return this.maxLengthOfUserID; }
            set { this.maxLengthOfUserID = value; }
        }

        public string SoltadexLogPath
        {
            get { return this.soltadexLogPath; }
            set { this.soltadexLogPath = value; }
        }

        public bool SecurityLogEnabled
        {
            get { return this.securityLogEnabled; }
            set { this.securityLogEnabled = value; }
        }

        public int CameraVideoWidth
        {
            get { return this.cameraVideoWidth; }
            set { this.cameraVideoWidth = value; }
        }

        public int CameraVideoHeight
        {
            get { return this.cameraVideoHeight; }
            set { this.cameraVideoHeight = value; }
        }

        public int MaxCameraFrameRate
        {
            get { return this.maxCameraFrameRate; }
            set { this.maxCameraFrameRate = value; }
        }

        public int CameraEncodeQuality
        {
            get { return this.cameraEncodeQuality; }
            set { this.cameraEncodeQuality = value; }
        }

        public bool OutputVideo
        {
            get { return this.outputVideo; }
            set { this.outputVideo = value; }
        }

        public int ChannelMode
        {
            get { return this.channelMode; }
            set { this.channelMode = value; }
        }

        public bool OutputAudio
        {
            get { return this.outputAudio; }
            set { this.outputAudio = value; }
        }

        public int MicrophoneDeviceIndex
        {
            get { return this.microphoneDeviceIndex; }
            set { this.microphoneDeviceIndex = value; }
        }

        public int SpeakerIndex
        {
            get { return this.speakerIndex; }
            set { this.speakerIndex = value; }
        }

        public int CameraDeviceIndex
        {
            get { return this.cameraDeviceIndex; }
            set { this.cameraDeviceIndex = value; }
        }

        public bool AutoReconnect
        {
            get { return this.autoReconnect; }
            set { this.autoReconnect = value; }
        }

        /// <summary>
        /// A null value passes through unchanged, so a consumer has to treat null as "not
        /// supplied".
        /// </summary>
        public int? DesktopWidth
        {
            get { return this.desktopWidth; }
            set { this.desktopWidth = value; }
        }

        public int? DesktopHeight
        {
            get { return this.desktopHeight; }
            set { this.desktopHeight = value; }
        }

        public bool OutputDesktop
        {
            get { return this.outputDesktop; }
            set { this.outputDesktop = value; }
        }

        public float DesktopZoomCoef
        {
            get { return this.desktopZoomCoef; }
            set { this.desktopZoomCoef = value; }
        }

        public int DesktopIndex
        {
            get { return this.desktopIndex; }
            set { this.desktopIndex = value; }
        }

        public int DesktopEncodeQuality
        {
            get { return this.desktopEncodeQuality; }
            set { this.desktopEncodeQuality = value; }
        }

        public int? DesktopX
        {
            get { return this.desktopX; }
            set { this.desktopX = value; }
        }

        public int? DesktopY
        {
            get { return this.desktopY; }
            set { this.desktopY = value; }
        }

        /// <summary>
        /// The int is cast in both directions without validation. Since C# enum casts accept any
        /// underlying value, setting 7 stores (AudioMixedStrategy)7 even if no member has that
        /// value, and the getter then returns 7.
        /// </summary>
        public int AudioMixedStrategy
        {
            get { return (int)this.audioMixedStrategy; }
            set { this.audioMixedStrategy = (SOLTADEX.Passive.AudioMixedStrategy)value; }
        }
    }
}
