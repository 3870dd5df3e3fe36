namespace SOLTADEX.Passive.Core
{
    /// <summary>
    /// Hands the library an audio capturer that stands in for the local microphone.
    /// </summary>
    public interface IAudioCapturerFactory
    {
        SOLTADEX.Passive.Audio.IAudioCapturer CreateAudioCapturer(int deviceIndex);
    }
}
