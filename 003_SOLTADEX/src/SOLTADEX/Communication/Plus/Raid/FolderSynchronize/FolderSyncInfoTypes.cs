/*
 * Supplies integer type codes for folder synchronization messages on top of the base
 * information-types class. Each property getter returns GetNextKeyInt() instead of a stored field.
 * The second constructor passes a chosen start key to the base.
 */
namespace SOLTADEX.Communication.Plus.Raid.FolderSynchronize
{
    /// <summary>
    /// “文件夹同步应用嵌套消息类型”的枚举类。
    /// </summary>
    public class FolderSyncInfoTypes : SOLTADEX.Communication.Plus.Application.CustomizeInfo.BaseInformationTypes
    {
        /// <summary>
        /// Implicitly calls the base parameterless constructor, which sets the start key.
        /// </summary>
        public FolderSyncInfoTypes()
        { }

        /// <summary>
        /// 为“基础消息类型”指定起始枚举整数。
        /// </summary>
        /// <param name="_startKey">起始枚举整数。</param>
        public FolderSyncInfoTypes(int _startKey)
            : base(_startKey)
        {

        }

        /// <summary>
        /// “请求远程文件列表类型”。
        /// </summary>
        public int ReqDirectoryInfo
        {
            get { return this.GetNextKeyInt(); }
            // The empty setter discards any assigned value.
            set { }
        }

        /// <summary>
        /// “请求下载文件类型”。
        /// </summary>
        public int DownloadFiles
        {
            get { return this.GetNextKeyInt(); }
            set { }
        }

        /// <summary>
        /// 指示文件不存在的通知类型。
        /// </summary>
        public int FileNotExistNotify
        {
            get { return this.GetNextKeyInt(); }
            set { }
        }



    }

}
