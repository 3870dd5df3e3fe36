/*
 * Defines enums for how buffered audio is played back and for the supported sample rates in hertz.
 */
using ESBasic;

namespace SOLTADEX.Engine.Audio
{
    /// <summary>数据缓冲播放模式
    /// </summary>
    public enum AudioBufferPlayMode
    {
        JustOneMixPlay,
        AllAutoPlay,
        AllMixPlay
    }

    /// <summary>抽样频率
    /// </summary>
    public enum WaveSampleRate
    {
        SR8K = 8000,
        SR16K = 16000,
        SR32K = 32000
    }
}
