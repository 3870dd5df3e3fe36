using System;
using ESBasic;

namespace SOLTADEX.Passive.Audio
{
    /// <summary>
    /// 音频采集器：麦克风、声卡或者外部音频源。
    /// </summary>
    public interface IAudioCapturer : IDisposable
    {
        /// <summary>
        /// True when AudioCaptured hands out encoded blocks rather than 16-bit PCM.
        /// </summary>
        bool IsEncodedAudioData { get; }

        bool IsAudioCapturing { get; }

        void StartAudio();

        void StopAudio();

        event CbGeneric<byte[]> AudioCaptured;

        event CbGeneric<Exception> AudioError;
    }
}
