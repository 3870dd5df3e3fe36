using System.Net.Sockets;
using ESBasic;
using ESBasic.Network;
using ESBasic.Network.Tcp;
using ESBasic.Security.Cipher;
using ESBasic.Security.Cipher.AES;
using SOLTADEX.Communication.Plus.FileTransceiver;

namespace FileTransferEvents
{
    /// <summary>
    /// 文件传输的监视器。
    /// </summary>
    class FileTransferNotifier : FileEventSource
    {
        /// <summary>
        /// Raised when a transfer begins, after the per-task timer has been reset.
        /// </summary>
        public event CbGeneric<ConnectionArgs> FileTransStarted;
        public event CbGeneric<ConnectionArgs> FileTransPaused;   //暂停文件传输
        public event CbGeneric<ConnectionArgs> FileResumedTransStarted;
        public event CbFileSendedProgress FileTransProgress;
        public event CbGeneric<ConnectionArgs, FileTransDisrupttedType> FileTransDisruptted;
        public event CbGeneric<ConnectionArgs> FileTransCompleted;

        public FileTransferNotifier(FileEventSource sender, FileEventSource receiver)
        {
        }

        private void OnFileTransStarted(ConnectionArgs ownerTask)
        {
            // Tag must hold a boxed int for this cast; any other value throws before the event
            // fires.
            TimeCounter.ResetCounter((int)ownerTask.Tag);
            if (this.FileTransStarted != null)
            {
                this.FileTransStarted(ownerTask);
            }
        }
        /// <summary>
        /// Progress is reported per file name rather than per task; both counts are byte totals as
        /// unsigned longs.
        /// </summary>
        private void OnFileTransProgress(string fileName, ulong total, ulong transfered)
        {
            if (this.FileTransProgress != null)
            {
                this.FileTransProgress(fileName, total, transfered);
            }
        }

        private void OnFileResumedTransStarted(ConnectionArgs ownerTask)
        {
            if (this.FileResumedTransStarted != null)
            {
                this.FileResumedTransStarted(ownerTask);
            }
        }

        /// <summary>
        /// Carries the reason for the interruption so that handlers can tell its causes apart.
        /// </summary>
        private void OnFileTransDisruptted(ConnectionArgs ownerTask, FileTransDisrupttedType type)
        {
            // Each On method checks for null so that raising an event with no subscribers does
            // nothing.
            if (this.FileTransDisruptted != null)
            {
                this.FileTransDisruptted(ownerTask, type);
            }
        }

        private void OnFileTransCompleted(ConnectionArgs ownerTask)
        {
            if (this.FileTransCompleted != null)
            {
                this.FileTransCompleted(ownerTask);
            }
        }

        private void OnFileTransPaused(ConnectionArgs ownerTask)
        {
            if (this.FileTransPaused != null)
            {
                this.FileTransPaused(ownerTask);
            }
        }
    }
}
