/*
 * Supplies the next block of audio to be played, for an IAudioAEC given it in Initialize.
 */
namespace SOLTADEX.Passive.OSPlatform
{
    /// <summary>
    /// 语音回波消除器可提供的数据提供器（如扬声器）实现此接口。
    /// </summary>
    public interface IAudioProvider
    {
        byte[] GetAudioToPlay();
    }
}
