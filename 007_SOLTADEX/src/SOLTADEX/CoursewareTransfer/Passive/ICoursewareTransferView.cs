using System.Collections.Generic;
using ESBasic;

namespace SOLTADEX.CoursewareTransfer.Passive
{
    /// <summary>
    /// 显示课件上传/下载进度的视图。
    /// </summary>
    public interface ICoursewareTransferView
    {
        event CbGeneric Disposed;

        event CbGeneric CancelClicked;

        void ShowFileTransProgress(string ssCourseId, ulong transferredSize, ulong totalSize);

        void SetVisiable(bool isVisiable);

        void SetState4Downloading(string err, bool showBar);

        void OnTransferDisruptted(string ssCourseId, string reason);

        /// <summary>
        /// Starts showing files[curIndex] of the transfer.
        /// </summary>
        void ShowNewTotalProgress(List<string> files, int curIndex, bool isUploading);

        void OnTransferCompleted(string ssCourseId, bool isSuccessful);
    }
}
