/*
 * Initialize with a provider of played audio, then Start; captured audio arrives through
 * AudioCaptured until Stop.
 */
using System;
using ESBasic;
namespace SOLTADEX.Passive.OSPlatform
{
    /// <summary>
    /// 声学回声消除。
    /// </summary>
    public interface IAudioAEC : IDisposable
    {
        event CbGeneric<byte[]> AudioCaptured;

        void Initialize(IAudioProvider provider);

        void Start();

        void Stop();
    }
}
