using SOLTADEX.Communication.Platform.Platform;

namespace TransferFactories
{
    /// <summary>
    /// Http工具类
    /// </summary>
    internal static class TransferFactory
    {
        /// <summary>
        /// 创建下载器
        /// </summary>
        /// <param name="srcUrl">目标文件Url</param>
        /// <param name="localFile">本地保存的文件</param>
        /// <param name="timeout">超时</param>
        public static IDownloadTask CreateDownloadTask(string srcUrl, string localFile, int timeout)
        {
            // The timeout is passed through unchanged to the task.
            return new HttpDownloadTask(srcUrl, localFile, timeout);
        }

        /// <summary>
        /// 创建多线程分块下载器
        /// </summary>
        /// <param name="maxThreadCount">最大线程数</param>
        /// <param name="serverEndpoint">服务器端点</param>
        /// <param name="serverTokenAssigner">为每一块下载线程分配一个Http服务器</param>
        public static ITransferSession CreateMultiThreadDownloader(int maxThreadCount, ServerEndpoint serverEndpoint, IServerTokenAssigner serverTokenAssigner = null)
        {
            // serverTokenAssigner may be null because it defaults to null, and it is forwarded as
            // given.
            return new TransferSession(maxThreadCount, serverEndpoint, serverTokenAssigner);
        }
    }
}
