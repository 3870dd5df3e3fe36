namespace SOLTADEX.Passive
{
    /// <summary>
    /// 音频编码类型。
    /// </summary>
    public enum AudioCodecType
    {
        /// <summary>
        /// Values are fixed numbers that both ends must agree on.
        /// </summary>
        Speex = 0,

        AAC = 1,

        G711 = 2,

        Opus = 3,
    }

    /// <summary>
    /// 录音模式：仅麦克风、仅扩展音源、麦克风和声卡。
    /// </summary>
    public enum AudioInputMode
    {
        /// <summary> 只有麦克风 </summary>
        OnlyMicrophone = 0,

        /// <summary> 只有扩展音源 </summary>
        OnlyExtendAudioCapturer = 1,

        /// <summary> 声卡输出和麦克风 </summary>
        BothSoundcardAndMicrophone = 2,

        /// <summary> 扩展音源和麦克风 </summary>
        BothExtendAndMicrophone = 3
    }

    /// <summary> 音频混合的策略</summary>
    public enum AudioMixedStrategy
    {
        /// <summary> 全部混合</summary>
        All = 0,

        /// <summary> 按分贝取Top1</summary>
        DecibelTop1 = 1,

        /// <summary> 按分贝取Top2</summary>
        DecibelTop2 = 2,

        /// <summary> 按分贝取Top3</summary>
        DecibelTop3 = 3,

        /// <summary> 等量混合</summary>
        Euqal = 4
    }
}
