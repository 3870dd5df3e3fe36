/*
 * Creates audio parts: an echo canceller for a microphone and speaker index pair, and an encoder
 * and decoder for a sample rate.
 */
namespace SOLTADEX.Passive.OSPlatform
{
    public interface IAudioFactory
    {
        /// <summary> 创建语音回声消除器。 </summary>
        IAudioAEC CreateAudioAEC(int micIndex, int speakerIndex);

        IAudioEncoder CreateEncoder(int sampleRate, int quality);

        IAudioDecoder CreateDecoder(int sampleRate);
    }
}
