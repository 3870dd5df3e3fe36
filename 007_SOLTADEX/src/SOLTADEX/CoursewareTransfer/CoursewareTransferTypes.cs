/*
 * Declares three message type codes for courseware transfer, which the handler and the listener
 * compare against incoming types to route custom messages.
 */
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;

namespace SOLTADEX.CoursewareTransfer
{
    /// <summary>
    /// 新的自定义客户端请求，可以同时传输多种消息类型
    /// </summary>
    public partial class CoursewareTransferTypes : BaseInformationTypes
    {
        //自定义消息类型
        public int ReqDirectoryInfo { get; set; }
        public int DownloadFiles { get; set; }
        public int FileNotExistNotify { get; set; }


        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public CoursewareTransferTypes() : this(-300) { }
        #endregion
    }
}
