using System.Collections.Generic;

namespace SOLTADEX.Communication.Plus.Raid.FolderSynchronize
{
    /// <summary>
    /// 响应文件列表的消息体。
    /// </summary>
    public class ResDirectoryContract
    {

        /// <summary>
        /// 构建新实例。
        /// </summary>
        public ResDirectoryContract()
        { }

        /// <summary>
        /// 构建具有相应属性的新实例。
        /// </summary>
        /// <param name="_files">文件的具体路径（服务器端（路径当前工作目录）填相对路径）。</param>
        /// <param name="size">文件列表的总字节大小。</param>
        public ResDirectoryContract(List<string> _files, ulong size)
        {
            // The list itself is stored, not copied, so later changes by the caller show up here.
            this.Files = _files;
            // Taken as given rather than computed from Files.
            this.TotalSize = size;
        }

        /// <summary>
        /// 文件的具体路径（服务器端（路径当前工作目录）填相对路径）。
        /// </summary>
        public List<string> Files
        {
            get;
            set;
        }

        /// <summary>
        /// 文件列表的总字节大小。
        /// 注意：响应的一方必须主动设置该属性。
        /// </summary>
        public ulong TotalSize
        {
            get;
            set;
        }

    }

}
