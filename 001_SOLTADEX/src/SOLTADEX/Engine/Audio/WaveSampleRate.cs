/*
 * Supported audio sample rates; each member's value is the rate in hertz.
 */
namespace SOLTADEX.Engine.Audio
{
    public enum WaveSampleRate
    {
        SR8K = 8000,
        SR16K = 16000,
        SR32K = 32000
    }
}
