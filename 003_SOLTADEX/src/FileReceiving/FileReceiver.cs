/*
 * Receives a folder transfer package by package: it creates subfolders, starts a new per-file
 * transfer for each file the sender announces, and forwards control packages to that current
 * transfer. Progress, completion and disruption events from the per-file transfer pass through
 * private handlers, which turn per-file counts into project-wide counts and re-raise the public
 * events with the project ID. The first constructor starts a fresh project. The second resumes
 * from a TransferTask, building the current file transfer at once and seeding the completed-size
 * offset. The state they share is currentFileTransfer, which each next-file package replaces, and
 * completedSize, which grows as files finish.
 */
using System;
using System.Text;
using ClientRegistry;
using ESBasic.Loggers;
using ESBasic.Helpers;
using System.IO;
using SOLTADEX.Communication.Plus.FileTransceiver;
using ProgressEvents;
using TransferHandlers;
using TransferErrors;
using TaskModels;

namespace FileReceiving
{
    /// <summary>
    /// Dir/File Receiver
    /// </summary>
    internal class FileReceiver : TransferTasks.TransferTaskBase
    {
        private EventSafeTrigger eventSafeTrigger = new EventSafeTrigger(new EmptyAgileLogger(), "SOLTADEX.Communication.Plus.FileTransceiver.FileReceiver");
        /// <summary>
        /// The per-file transfer now receiving data. System packages and RetryTransfer go to it, so
        /// one must exist before either arrives.
        /// </summary>
        private Transfers.FileTransfer currentFileTransfer = null;

        public FileReceiver(IAgileLogger logger, string _projectID, string save_Path, ulong _totalSize, string _tempFileExtendName)
        {
            agileLogger = logger;

            projectID = _projectID;
            // Adds the decoded suffix only when it is missing, so a path that already ends with it
            // is not extended twice.
            if (!save_Path.EndsWith(TextCodec.eu("XAA=")))
            {
                save_Path += TextCodec.eu("XAA=");
            }

            savePath = save_Path;

            tempFileExtendName = _tempFileExtendName;

            // Takes the second-to-last segment, which assumes a trailing backslash:
            // "D:\\Data\\Proj\\" splits into ["D:","Data","Proj",""], giving "Proj". A path with
            // fewer than two segments makes the index negative and throws.
            String[] projectNames = savePath.Trim().Split('\\');
            projectName = projectNames[projectNames.Length - 2];

            projectTotalSize = _totalSize;

            // Empty handlers keep the events non-null, so the private handlers can invoke them
            // directly without a null check.
            this.FileTransCompleted += delegate(string targetUser){ };
            this.FileTransDisruptted += delegate(String targetUser, TransferError discontinueState, string innerError) { };
            this.FileTransProgress += delegate(String targetUser, ulong totalSize, ulong receivedCount) { };
        }

        /// <summary>
        /// New receiver starts on next file
        /// </summary>
        public FileReceiver(IAgileLogger logger, string _projectID, string _tempFileExtendName,
            TransferTask item)
        {
            agileLogger = logger;

            projectID = _projectID;
            savePath = item.ry();
            tempFileExtendName = _tempFileExtendName;

            String[] projectNames = savePath.Trim().Split('\\');
            projectName = projectNames[projectNames.Length - 2];

            projectTotalSize = item.en107IhdR();
            projectReceivedCount = item.rz();

            this.FileTransCompleted += delegate(string targetUser) { };
            this.FileTransDisruptted += delegate(String targetUser, TransferError discontinueState, string innerError) { };
            this.FileTransProgress += delegate(String targetUser, ulong totalSize, ulong receivedCount) { };

            // Sets the offset that OnFileTransProgress adds to every per-file count, so the
            // reported project progress continues from the resumed point.
            this.completedSize = item.rz() - item.rv();

            string fileFullPath = savePath + item.uG7mtfU9y();
            currentFileTransfer= new Transfers.FileTransfer(agileLogger, projectID, item.nDTBO0TGL(),
                    fileFullPath, item.WgvVqyPfC(), item.rv());
            // Routes the resumed file's events through the same handlers that HandlePackage
            // attaches for later files.
            currentFileTransfer.FileTransDisruptted += new DisruptionHandler(OnFileTransDisruptted);
            currentFileTransfer.FileTransCompleted += new ESBasic.CbGeneric<String>(OnFileTransCompleted);
            currentFileTransfer.FileTransProgress += new ProgressHandler(OnFileTransProgress);
        }

        private ESBasic.Loggers.IAgileLogger agileLogger = new ESBasic.Loggers.EmptyAgileLogger();

        private string savePath;
        private string currentTempFilePath;
        private ulong projectReceivedCount;
        private string currentRelativePath;
        private ulong currentTotalSize;
        private ulong currentReceivedCount;
        private ulong projectTotalSize;
        private string projectID = "";
        private string projectName;
        private string tempFileExtendName;
        private ulong completedSize;

        private event ProgressHandler fileTransProgress;
        private event DisruptionHandler fileTransDisruptted;
        private event ESBasic.CbGeneric<String> fileTransCompleted;

        /// <summary>
        /// Save Path
        /// </summary>
        public string SavePath
        {
            get
            {
                return savePath;
            }
        }

        /// <summary>
        /// Temp File Path
        /// </summary>
        public string CurrentTempFilePath
        {
            get
            {
                return currentTempFilePath;
            }
        }

        /// <summary>
        /// Relative path of the current file
        /// </summary>
        public string CurrentRelativePath
        {
            get
            {
                return currentRelativePath;
            }
        }

        /// <summary>
        /// Total Size
        /// </summary>
        public ulong CurrentTotalSize
        {
            get
            {
                return currentTotalSize;
            }
        }

        /// <summary>
        /// Received Count
        /// </summary>
        public ulong CurrentReceivedCount
        {
            get
            {
                return currentReceivedCount;
            }
        }

        public ulong ReceivedCount
        {
            get { return this.projectReceivedCount; }
        }

        /// <summary>
        /// 接收进度变化触发事件。 (string targetEndpoint,ulong totalSize, ulong receivedCount)
        /// </summary>
        public event ProgressHandler FileTransProgress
        {
            // Subscription changes lock on this instance, so concurrent add and remove calls do
            // not lose handlers.
            add { lock (this) { fileTransProgress += value; } }
            remove { lock (this) { fileTransProgress -= value; } }
        }

        /// <summary>
        /// 接收终止触发事件。 (string targetEndpoint, 终止状态, 如果是内部错误表示内部错误信息)
        /// </summary>
        public event DisruptionHandler FileTransDisruptted
        {
            add { lock (this) { fileTransDisruptted += value; } }
            remove { lock (this) { fileTransDisruptted -= value; } }
        }

        /// <summary>
        /// 接收完成
        /// </summary>
        public event ESBasic.CbGeneric<String> FileTransCompleted
        {
            add { lock (this) { fileTransCompleted += value; } }
            remove { lock (this) { fileTransCompleted -= value; } }
        }

        /// <summary>
        /// 传输包
        /// </summary>
        /// <param name="myPackage">包</param>
        public void HandlePackage(FilePackage myPackage)
        {
            // Every failure is logged and swallowed, so the caller never sees an exception. This
            // includes a path rejected by GetPathInSaveFolder and a System package that arrives
            // with no current transfer.
            try
            {
                if (myPackage.PackageType == PackageType.NewChildFolder) //创建新文件夹
                {
                    // For a folder package, the payload is the folder's UTF-8 relative path, which
                    // is checked against the save folder before creation.
                    String ud = System.Text.Encoding.UTF8.GetString(myPackage.Data);
                    String full_ud = GetPathInSaveFolder(ud);
                    Directory.CreateDirectory(full_ud);
                }
                else if (myPackage.PackageType == PackageType.FoldTransferingNextFile) //创建新子文件
                {
                    // Deserializes the announced file's relative path and length, then replaces
                    // the previous transfer. The old transfer stays subscribed but is no longer
                    // referenced here.
                    FoldTransferingNextFileInfo nextFile = Serialization.BinarySerializer.sr().BuGqDpDqud<FoldTransferingNextFileInfo>(myPackage.Data, 0);
                    //FolderReceiver deal with all subfolders
                    string fn = GetPathInSaveFolder(nextFile.RelativeFilePath);
                    this.currentFileTransfer = new Transfers.FileTransfer(agileLogger, projectID, fn, nextFile.FileLength, tempFileExtendName);
                    currentFileTransfer.FileTransDisruptted += new DisruptionHandler(OnFileTransDisruptted);
                    currentFileTransfer.FileTransCompleted += new ESBasic.CbGeneric<String>(OnFileTransCompleted);
                    currentFileTransfer.FileTransProgress += new ProgressHandler(OnFileTransProgress);
                }
                else if (myPackage.PackageType == PackageType.System) //流程控制
                {
                    //下载子文件。 所有的进度和完成等Trigger都从下载子文件时代理出来                    
                    this.currentFileTransfer.ghrqRlRNFI(myPackage);
                }
                else
                {
                    // Any other package type is treated as the end of the project and raises
                    // completion with the project ID.
                    this.fileTransCompleted(projectID);
                }
            }
            catch (Exception ex)
            {
                agileLogger.Log(ex, TextCodec.eu(""), ErrorLevel.Standard);
            }
        }

        private string GetPathInSaveFolder(string relativePath)
        {
            // GetFullPath rejects an empty string, so "." stands in for an empty save path.
            string basePath = Path.GetFullPath(savePath.Length == 0 ? "." : savePath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string combined = savePath + relativePath;
            string fullPath = Path.GetFullPath(combined.Length == 0 ? "." : combined);
            // Rejects paths that resolve outside the save folder. With savePath "C:\\Save\\" and
            // relative "..\\x", fullPath is "C:\\x", which does not start with "C:\\Save\\", so it
            // throws. The second test accepts the save folder itself. The returned value is the
            // unnormalized combined path, not fullPath.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(fullPath + Path.DirectorySeparatorChar, basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Path is outside the save folder: " + relativePath);
            }
            return combined;
        }

        private void OnFileTransProgress(string targetEndpoint, ulong totalSize, ulong receivedCount)
        {
            // Project progress equals the bytes of finished files plus the current file's count.
            // With completedSize 1000 and 300 received, it reports 1300.
            this.projectReceivedCount = this.completedSize + receivedCount;
            this.fileTransProgress(projectID, this.projectTotalSize, this.projectReceivedCount);
            // When the current file reaches its total, its size is added to the offset, so the
            // next file's counts start after it.
            if (receivedCount == totalSize)//如果接收并解析完成
            {
                this.completedSize += currentFileTransfer.TotalSize;
            }
        }

        /// <summary>
        /// Completion of a single file is deliberately ignored. Project completion comes from the
        /// end package in HandlePackage.
        /// </summary>
        private void OnFileTransCompleted(string targetUser)
        {
        }

        private void OnFileTransDisruptted(string targetUser, TransferError discontinueState, string innerError)
        {
            // Snapshots the interrupted file's counts, temp path and relative path, so a caller
            // can read them through the Current* properties after the disruption event.
            this.currentReceivedCount = this.currentFileTransfer.ReceivedCount;
            this.currentTotalSize = this.currentFileTransfer.TotalSize;
            this.currentTempFilePath = this.currentFileTransfer.CurrentTempFilePath;
            // Strips the save-folder prefix. A file path of "C:\\Save\\a\\b.txt" under
            // "C:\\Save\\" yields "a\\b.txt".
            this.currentRelativePath = this.currentFileTransfer.SavePath.Substring(savePath.Length);

            this.fileTransDisruptted(projectID, discontinueState, innerError);
        }
        public void RetryTransfer(TransferError discontinueState, bool flag, string innerError)
        {
            // Passes the arguments unchanged to the current file transfer. A
            // NullReferenceException results if none exists yet.
            currentFileTransfer.bIyqjl8ohf(discontinueState, flag, innerError);
        }

        /// <summary>
        /// 接收对象是否是目录
        /// </summary>
        public bool IsFolder
        {
            // A constant: this receiver only handles folder transfers.
            get { return true; }
        }

        /// <summary>
        /// 工程名称。
        /// </summary>
        public string ProjectName
        {
            get
            {
                return projectName;
            }
        }

        /// <summary>
        /// 工程大小
        /// </summary>
        public ulong TotalSize
        {
            get
            {
                return projectTotalSize;
            }
        } 
    }
}
