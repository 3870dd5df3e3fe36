namespace SOLTADEX.Communication.Plus.Raid.FolderSynchronize
{
    /// <summary>
    /// 请求下载文件的消息体。
    /// </summary>
    public class DownloadFileContract
    {

        /// <summary>
        /// 构建新实例。
        /// </summary>
        public DownloadFileContract()
        { }

        /// <summary>
        /// 构建具有相应属性的新实例。
        /// </summary>
        /// <param name="_serverRelativeDir">服务器端的相对目录路径。</param>
        /// <param name="filePath">下载文件的相对路径。</param>
        public DownloadFileContract(string _serverRelativeDir, string filePath)
        {
            // Both paths are stored exactly as passed, with no checks or normalisation; null is
            // accepted.
            this.ServerRelativeDir = _serverRelativeDir;
            // The parameterless constructor leaves both properties null.
            this.FileRelativePath = filePath;
        }

        /// <summary>
        /// 服务器端的相对目录路径。
        /// </summary>
        public string ServerRelativeDir
        {
            get;
            set;
        }

        /// <summary>
        /// 下载文件的相对路径。
        /// </summary>
        public string FileRelativePath
        {
            get;
            set;
        }

    }
 
}
