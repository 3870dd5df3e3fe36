namespace SOLTADEX.Engine.Audio
{
    /// <summary>
    /// No explicit values; new modes must be added at the end to keep existing numbers.
    /// </summary>
    public enum JitterBufferMode
    {
        /// <summary>
        /// 正常模式。
        /// </summary>
        Normal,

        /// <summary>
        /// 完全丢弃。
        /// </summary>
        MuteFully,

        /// <summary>
        /// 静音，但依然抛出音频数据缺失事件。
        /// </summary>
        MuteButSpringReceivedEvent,
    }
}
