/*
 * A single shared settings object holds tuning values for audio, the jitter buffer, sockets, video
 * key frames and bitrate, the whiteboard and chat groups. The constructor fills in the defaults,
 * and a static instance built when the class is first used is handed out by GetInstance, so a
 * change made to that instance is seen by every caller of GetInstance. Most properties store what
 * they are given, but a few setters reject or adjust the value first.
 */
using System;
using ESBasic;

namespace SOLTADEX.Passive
{
    public class AdvancedOptions
    {
        public AdvancedOptions()
        {
            // This assigns the field directly, so the rounding in the MaxEndSoundSpanInMSecs
            // setter does not run, and 1500 is already a multiple of 10.
            this.maxEndSoundSpanInMSecs = 1500;

            //for socket options
            this.writeTimeoutInSecs = 2;
            // 4096 * 1024 gives 4,194,304 bytes, which is 4 MB.
            this.socketSendBuffSize = 4096 * 1024;

            //jitter buffer
            this.MinJitterBufferSize = 200;
            this.maxJitterBufferSize = 600;
            this.encodedAudioFrameCountInPackage = 1;

            this.videoQualityProtectEnabled = false;

            this.maxInterval4CamireKeyFrame = 10; //10s
            this.maxInterval4DesktopKeyFrame = 10; //10s

            this.useOriginImage4Myself = false;
            this.maxImageLengthInsertWhiteBoard = 1000;

            this.checkCameraStateEveryTime = true;
            this._frameDisardedMode = FrameDisardedMode.DiscardAll;           
            this.videoBitrateControlType4Camera = BitrateControlType.None;
            this.videoBitrateControlType4Desktop = BitrateControlType.DrainPower;

            this.recheckMembersOfChatGroup = false;

            // This is set through the property, whose setter has no range check, so any int is
            // kept as it is.
            FdPercent4DEQ = 20;

            this.dontUseAudioDevice = false;
            this.AudioMixedStrategy = AudioMixedStrategy.Euqal;
            this.useTimer4Desktop = true;

            this.AudioCodecType = AudioCodecType.Opus;
        }


        /// <summary>
        /// The static initializer runs the constructor once, before the first use of the class, so
        /// GetInstance never returns null and always returns this same object.
        /// </summary>
        private static AdvancedOptions instance = new AdvancedOptions();
        internal static AdvancedOptions GetInstance()
        {
            return AdvancedOptions.instance;
        }

        internal int spareCounterA;
        internal int spareCounterB;

        /// <summary>
        /// The constructor does not set this or the other auto-properties, so all of these flags
        /// start as false.
        /// </summary>
        public bool UseAEC4Audio
        {
            get;
            set;
        }

        public bool UseNS4Audio
        {
            get;
            set;
        }

        public bool UseAGC4Audio
        {
            get;
            set;
        }

        public bool UseAEQ4Audio
        {
            get;
            set;
        }

        public bool UseCameraOriginFormatFirst
        {
            get;
            set;
        }

        public bool ConvertCameraOutputToRGB24
        {
            get;
            set;
        }

        public bool AllowDiscardFrameWhenBroadcast
        {
            get;
            set;
        }


       

        private int maxEndSoundSpanInMSecs;
        public int MaxEndSoundSpanInMSecs
        {
            get { return maxEndSoundSpanInMSecs; }
            // Integer division truncates toward zero before multiplying back. For example, 1234
            // becomes 1230 and 9 becomes 0, while -15 becomes -10 because -15 / 10 is -1.
            set { maxEndSoundSpanInMSecs = (value / 10) * 10; } //round it
        }

        private int writeTimeoutInSecs;
        public int WriteTimeoutInSecs
        {
            get { return writeTimeoutInSecs; }
            set { writeTimeoutInSecs = value; }
        }

        private int socketSendBuffSize;
        public int SocketSendBuffSize
        {
            get { return socketSendBuffSize; }
            set { socketSendBuffSize = value; }
        }




        private int minJitterBufferSize;
        public int MinJitterBufferSize
        {
            get { return minJitterBufferSize; }
            set
            {
                // Any value of zero or below throws, so negative sizes are rejected too. A
                // rejected value leaves the previous size in place.
                if (value <= 0)
                {
                    throw new ArgumentException("MinJitterBufferSize can't be 0!");
                }
                minJitterBufferSize = value;
            }
        }

        private int maxJitterBufferSize;
        public int MaxJitterBufferSize
        {
            get { return maxJitterBufferSize; }
            set
            {
                // The same check applies here. No comparison is made against MinJitterBufferSize,
                // so the two limits can be set independently.
                if (value <= 0)
                {
                    throw new ArgumentException("MaxJitterBufferSize can't be 0!");
                }
                maxJitterBufferSize = value;
            }
        }
        
        private int encodedAudioFrameCountInPackage;
        public int EncodedAudioFrameCountInPackage
        {
            get { return encodedAudioFrameCountInPackage; }
            set
            {
                // Rejects zero and negative counts. The constructor default of 1 is written to the
                // field directly.
                if (value <= 0)
                {
                    throw new ArgumentException("EncodedAudioFrameCountInPackage can't be 0!");
                }
                encodedAudioFrameCountInPackage = value;
            }
        }


        private bool videoQualityProtectEnabled;
        public bool VideoQualityProtectEnabled
        {
            get { return videoQualityProtectEnabled; }
            set { videoQualityProtectEnabled = value; }
        }

        private int maxInterval4CamireKeyFrame;
        public int MaxInterval4CameraKeyFrame
        {
            get { return maxInterval4CamireKeyFrame; }
            // Negative intervals are clamped to 0, so -5 is stored as 0. The constructor's default
            // of 10 is written to the field and never passes through this setter.
            set { maxInterval4CamireKeyFrame = value < 0 ? 0 : value; }
        }

        private int maxInterval4DesktopKeyFrame;
        public int MaxInterval4DesktopKeyFrame
        {
            get { return maxInterval4DesktopKeyFrame; }
            // Uses the same clamp as the camera interval, so any negative input is stored as 0.
            set { maxInterval4DesktopKeyFrame = value < 0 ? 0 : value; }
        }

        private bool useOriginImage4Myself;
        public bool UseOriginImage4Myself
        {
            get { return useOriginImage4Myself; }
            set { useOriginImage4Myself = value; }
        }

        private int maxImageLengthInsertWhiteBoard;
        /// <summary>
        /// An image inserted into the whiteboard longer than this on a side is scaled down to it.
        /// </summary>
        public int MaxImageLengthInsertWhiteBoard
        {
            get { return maxImageLengthInsertWhiteBoard; }
            set { maxImageLengthInsertWhiteBoard = value; }
        }

        private bool checkCameraStateEveryTime;
        public bool CheckCameraStateEveryTime
        {
            get { return checkCameraStateEveryTime; }
            set { checkCameraStateEveryTime = value; }
        }

        /// <summary>
        /// The constructor sets this to DiscardAll, and the property exposes it under the name
        /// VideoFrameDisardedMode.
        /// </summary>
        private FrameDisardedMode _frameDisardedMode;
        public FrameDisardedMode VideoFrameDisardedMode
        {
            get { return _frameDisardedMode; }
            set { _frameDisardedMode = value; }
        }

        private BitrateControlType videoBitrateControlType4Camera;
        public BitrateControlType VideoBitrateControlType4Camera
        {
            get { return videoBitrateControlType4Camera; }
            set { videoBitrateControlType4Camera = value; }
        }

        /// <summary>
        /// Unlike the camera setting, which defaults to None, the constructor sets this to
        /// DrainPower.
        /// </summary>
        private BitrateControlType videoBitrateControlType4Desktop;
        public BitrateControlType VideoBitrateControlType4Desktop
        {
            get { return videoBitrateControlType4Desktop; }
            set { videoBitrateControlType4Desktop = value; }
        }

         private bool recheckMembersOfChatGroup;
         public bool RecheckMembersOfChatGroup
         {
             get { return recheckMembersOfChatGroup; }
             set { recheckMembersOfChatGroup = value; }
         }

         private int fdPercent4DEQ;
         public int FdPercent4DEQ
         {
             get { return fdPercent4DEQ; }
             set { fdPercent4DEQ = value; }
         }

         private bool dontUseAudioDevice;
         public bool DontUseAudioDevice
         {
             get { return dontUseAudioDevice; }
             set { dontUseAudioDevice = value; }
         }


         private AudioMixedStrategy _audioMixedStrategy;
         /// <summary>
         /// The constructor assigns Euqal through this property. The setter stores whatever value
         /// it is given.
         /// </summary>
         public AudioMixedStrategy AudioMixedStrategy
         {
             get { return _audioMixedStrategy; }
             set { _audioMixedStrategy = value; }
         }

         private bool useTimer4Desktop;
         public bool UseTimer4Desktop
         {
             get { return useTimer4Desktop; }
             set { useTimer4Desktop = value; }
         }

         private AudioCodecType _audioCodecType;
         /// <summary>
         /// The constructor sets this to Opus through the property, and it can be replaced at any
         /// time with no validation.
         /// </summary>
         public AudioCodecType AudioCodecType
         {
             get { return _audioCodecType; }
             set { _audioCodecType = value; }
         }
    }
}
