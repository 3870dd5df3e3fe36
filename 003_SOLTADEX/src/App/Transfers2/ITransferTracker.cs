/*
 * Tracks transfer tasks: it queues new ones, updates them with a finished flag, finds one by its
 * request, and holds TTL4ResumedFileItem.
 */
namespace App.Transfers2
{
    internal interface ITransferTracker
    {
        /// <summary>
        /// 只要是该包属于本地下载包则触发.
        /// </summary>
        /// <param name="task"></param>
        void QueueTransfer(TaskModels.TransferTask task);
        void UpdateTransfer(TaskModels.TransferTask task, bool finished);
        TaskModels.TransferTask FindTransfer(VLEPUQq2bK8ccH3u3w0.TransferRequest request);

        int TTL4ResumedFileItem { get; set; }
    }
}
