/*
 * Publishes six lifecycle events for a file transfer: started, paused, resumed, progress,
 * disrupted and completed. Code in the same assembly raises each one through an internal On...
 * method, which first checks that the event has a subscriber. Only the started, disrupted and
 * progress events have public Add/Remove wrapper methods. Listeners for the other three events
 * subscribe directly to the public event.
 */
using ESBasic;
using FileEvents;
using SOLTADEX.Communication.Plus.FileTransceiver;

namespace FileTransferEvents
{
    /// <summary>
    /// 文件传输的监视器。
    /// </summary>
    class FileTransferNotifier
    {
        /// <summary>
        /// Raised when a transfer begins.
        /// </summary>
        public event CbGeneric<FileTransCompletedArgs> FileTransStarted;
        /// <summary>
        /// Paused, resumed and completed have no Add/Remove wrappers, so subscribers use += and -=
        /// on these events directly.
        /// </summary>
        public event CbGeneric<FileTransCompletedArgs> FileTransPaused;   //暂停文件传输
        public event CbGeneric<FileTransCompletedArgs> FileResumedTransStarted;
        /// <summary>
        /// Progress handlers receive the file name, the total size and the amount transferred so
        /// far, in the order that OnFileTransProgress passes them.
        /// </summary>
        public event CbFileSendedProgress FileTransProgress;
        /// <summary>
        /// Disruption handlers also get the FileTransDisrupttedType, which
        /// FileTransferErrorHelper.FormatDisruptionMessage can turn into text.
        /// </summary>
        public event CbGeneric<FileTransCompletedArgs, FileTransDisrupttedType> FileTransDisruptted;
        public event CbGeneric<FileTransCompletedArgs> FileTransCompleted;

        public void AddFileTransStartedHandler(CbGeneric<FileTransCompletedArgs> handler)
        {
            this.FileTransStarted += handler;
        }

        public void RemoveFileTransStartedHandler(CbGeneric<FileTransCompletedArgs> handler)
        {
            this.FileTransStarted -= handler;
        }

        public void AddFileTransDisruptedHandler(CbGeneric<FileTransCompletedArgs, FileTransDisrupttedType> handler)
        {
            this.FileTransDisruptted += handler;
        }

        public void RemoveFileTransDisruptedHandler(CbGeneric<FileTransCompletedArgs, FileTransDisrupttedType> handler)
        {
            this.FileTransDisruptted -= handler;
        }

        public void AddProgressChangedHandler(CbFileSendedProgress handler)
        {
            this.FileTransProgress += handler;
        }

        public void RemoveProgressChangedHandler(CbFileSendedProgress handler)
        {
            this.FileTransProgress -= handler;
        }

        internal void OnFileTransStarted(FileTransCompletedArgs ownerTask)
        {
            // With no subscribers the event field is null, and invoking it would throw
            // NullReferenceException, so raising is skipped.
            if (this.FileTransStarted != null)
            {
                this.FileTransStarted(ownerTask);
            }
        }
        /// <summary>
        /// The values are forwarded unchanged; nothing here checks that transfered stays at or
        /// below total or that fileName is non-null.
        /// </summary>
        internal void OnFileTransProgress(string fileName, ulong total, ulong transfered)
        {
            if (this.FileTransProgress != null)
            {
                this.FileTransProgress(fileName, total, transfered);
            }
        }

        internal void OnFileResumedTransStarted(FileTransCompletedArgs ownerTask)
        {
            if (this.FileResumedTransStarted != null)
            {
                this.FileResumedTransStarted(ownerTask);
            }
        }

        /// <summary>
        /// Delivers the same task object together with the reason for the disruption.
        /// </summary>
        internal void OnFileTransDisruptted(FileTransCompletedArgs ownerTask, FileTransDisrupttedType type)
        {
            if (this.FileTransDisruptted != null)
            {
                this.FileTransDisruptted(ownerTask, type);
            }
        }

        internal void OnFileTransCompleted(FileTransCompletedArgs ownerTask)
        {
            if (this.FileTransCompleted != null)
            {
                this.FileTransCompleted(ownerTask);
            }
        }

        internal void OnFileTransPaused(FileTransCompletedArgs ownerTask)
        {
            if (this.FileTransPaused != null)
            {
                this.FileTransPaused(ownerTask);
            }
        }
    }
}
