namespace Downloads
{
    /// <summary>
    /// 下载器的状态
    /// </summary>
    internal enum HttpDownloaderState
    {
        NotStarted,

        Running,

        Paused,

        Completed,

        Cancelled
    }
}
