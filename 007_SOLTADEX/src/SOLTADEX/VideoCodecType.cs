namespace SOLTADEX
{
    /// <summary>
    /// 视频编码类型。
    /// </summary>
    public enum VideoCodecType
    {
        H264New,

        None
    }
}
