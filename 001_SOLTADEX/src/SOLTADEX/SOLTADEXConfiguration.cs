using System;

namespace SOLTADEX
{
    /// <summary>
    /// Settings the server hands to each client (through SOLTADEXConfigurationContract), and the
    /// server's log folder.
    /// </summary>
    [Serializable]
    public class SOLTADEXConfiguration
    {
        public SOLTADEXConfiguration()
        {
            this.RootLogFolder = AppDomain.CurrentDomain.BaseDirectory;
        }

        public string RootLogFolder { get; set; }
        public string SystemToken { get; set; }
        public string Code { get; set; }
        public int ScreenVideoBufferLen { get; set; }
        public int VideoQuality { get; set; }
        public int MaxVioceCapturePackageLen { get; set; }
        public bool Use728 { get; set; }
        public bool Use728_Com { get; set; }
        public bool AutoCalculateAudioCapturDelay { get; set; }
        public int Fps { get; set; }
        public int MaxAudioCaptureDelay { get; set; }
        public bool UseVQuality { get; set; }
        public int VioceCaptureDelay { get; set; }
        public bool SaveVideoLocal { get; set; }
        public int SaveVideoQuality { get; set; }
        public string RoomVideoSender { get; set; }
        public int xAlignTimerInterval { get; set; }
        public int xConnectSleepTime { get; set; }
        public bool EnableSecondVideo { get; set; }
        public bool IsVCR { get; set; }
        public bool UseMotionVideoFitter { get; set; }
    }
}
