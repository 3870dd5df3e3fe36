namespace SOLTADEX.Passive.Core
{
    /// <summary>
    /// The graphics adapter that the native codec library reports (GetCpuList) and uses.
    /// </summary>
    public enum GpuType
    {
        _Unknown = 0,
        NVIDIA
    }

    /// <summary>
    /// The codec index that the native codec library takes; CodecFactory casts it from 0 (H264New) or 1.
    /// </summary>
    public enum FFMpegVCodecType
    {
    }
}
