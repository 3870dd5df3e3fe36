/*
 * Subclasses SOLTADEXConfiguration so that a configuration can travel as this contract type. The
 * empty constructor keeps the base defaults. The copy constructor assigns another configuration's
 * settings onto this instance one by one: video buffering and quality, voice capture delays and
 * package length, frame rate, local saving, the room video sender, timer and connect intervals,
 * the second video, VCR and motion filtering.
 */
using SOLTADEX.Passive;

namespace SOLTADEX.Contracts
{
    /// <summary>
    /// 用户和第三方软件传来的配置
    /// </summary>
    public class SOLTADEXConfigurationContract : SOLTADEX.SOLTADEXConfiguration
    {
        public SOLTADEXConfigurationContract()
            : base()
        { }

        /// <summary>
        /// Copies each setting one by one; a setting added to SOLTADEXConfiguration is not carried over
        /// until added here. MaxVioceCapturePackageLen is assigned twice with the same value.
        /// </summary>
        public SOLTADEXConfigurationContract(SOLTADEXConfiguration config)
        {
            // The base parameterless constructor runs implicitly before these assignments, so any
            // base setting missing from this list keeps its default rather than config's value.
            this.ScreenVideoBufferLen = config.ScreenVideoBufferLen;
            this.VideoQuality = config.VideoQuality;                    
            this.MaxVioceCapturePackageLen = config.MaxVioceCapturePackageLen;
            this.Use728 = config.Use728;
            this.Use728_Com = config.Use728_Com;
            this.AutoCalculateAudioCapturDelay = config.AutoCalculateAudioCapturDelay;
            this.Fps = config.Fps;
            this.MaxAudioCaptureDelay = config.MaxAudioCaptureDelay;
            this.MaxVioceCapturePackageLen = config.MaxVioceCapturePackageLen;
            this.UseVQuality = config.UseVQuality;
            this.VioceCaptureDelay = config.VioceCaptureDelay;
            this.SaveVideoLocal = config.SaveVideoLocal;
            this.SaveVideoQuality = config.SaveVideoQuality;
            this.RoomVideoSender = config.RoomVideoSender;
            this.xAlignTimerInterval = config.xAlignTimerInterval;
            this.xConnectSleepTime = config.xConnectSleepTime;
            this.EnableSecondVideo = config.EnableSecondVideo;
            this.IsVCR = config.IsVCR;
            this.UseMotionVideoFitter = config.UseMotionVideoFitter;
        }
    }
}
