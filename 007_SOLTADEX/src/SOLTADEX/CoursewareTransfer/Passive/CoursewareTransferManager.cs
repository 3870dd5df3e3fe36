/*
 * Runs one courseware transfer at a time between this client and a teacher machine: downloading
 * listed files from a server directory, uploading local files, or fetching a single file over
 * HTTP. A Start method resets per-transfer state through SetUIState, then a background task hooks
 * file-transceiver events and requests or sends only the first file. Each FileTransCompleted then
 * advances currentFileIndex and starts the next file until the list runs out. synState, fileNames,
 * currentFileIndex, syncFlag and currentTransferID are shared by the caller's thread, that task
 * and the transceiver callbacks. BeforInitialize must run before Initialize or any Start, because
 * it supplies the channel client and listener they use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ESBasic;
using ESBasic.Helpers;
using SOLTADEX.Passive;
using SOLTADEX.Communication.Plus.FileTransceiver;
using FileTransceiver;
using Downloads;
using App.Localization;
using CoursewareTransferListeners;
using CompactSerialization;
using FileEvents;
using Receiving;
using Sending;
using Events;
using Messages;
using Protocol2;

namespace SOLTADEX.CoursewareTransfer.Passive
{  
    /// <summary>
    /// Keeps at most one transfer in flight: a Start call while synState is not Idel throws from
    /// SetUIState. Completions end in OnSynchronizeCompleted and reported failures end in
    /// DisplayMessage, and both unhook the events and return the state to Idel.
    /// </summary>
    public class CoursewareTransferManager : ICoursewareTransferManager
    {
        //有2类文件同步服务：
        //1：下载教师端的课件（支持取消）;
        //2：上传自己的课件到教师机。（支持取消）；
        ICoursewareTransferView view;
        /// <summary>
        /// Destination ID passed with every Query, Send, BeginSendFile and CancelReceiving call.
        /// </summary>
        string serverToken;
        Networking3.ChannelClient fileTransceiverClient;
        internal Multimedia.MultimediaSession multimediaManager;
        private CoursewareTransferListener coursewareTransferListener;
        private HttpDownloader urlDownloader;
        /// <summary>
        /// True for both kinds of download and false for uploads. It chooses the cancel path and
        /// the next-file step, and it is handed on to SynchronizeCompleted and the view.
        /// </summary>
        private bool syncFlag;
        /// <summary>
        /// Local folder that files are written to or read from. For transceiver transfers it is
        /// joined to a name with the separator char; the URL download appends the name directly.
        /// </summary>
        private string clientDirPath;
        private string serverRelativeDir;
        /// <summary>
        /// Bare file names without directories, indexed by currentFileIndex. SetUIState resets it
        /// to null.
        /// </summary>
        private List<string> fileNames;
        private int currentFileIndex;
        /// <summary>
        /// Read and written both by Cancel on the caller's thread and by transfer callbacks on
        /// other threads. Once it is set, later Cancel calls return at once.
        /// </summary>
        private volatile bool isCanceledTransfering;
        /// <summary>
        /// For uploads this comes from BeginSendFile's out parameter. For downloads it is the
        /// projectID of the last accepted offer. Cancel passes it to the transceiver.
        /// </summary>
        private string currentTransferID;
        private SynchronizePanelState synState;
        /// <summary>
        /// Guards against attaching the receiving handlers twice; CloseFileTransceiverHook clears
        /// it.
        /// </summary>
        private bool isReceivingHooked;
        /// <summary>
        /// Same guard for the sending handlers.
        /// </summary>
        private bool isSendingHooked;

        internal SynchronizePanelState GetPanelState()
        {
            return this.synState;
        }

        #region ICoursewareTransferManager 成员
        /// <summary>
        /// Arguments are the file name, syncFlag (true for downloads), and success: true from
        /// OnSynchronizeCompleted, false from DisplayMessage.
        /// </summary>
        public event ESBasic.CbGeneric<string, bool, bool> SynchronizeCompleted;

        public CoursewareTransferTypes FolderSyncInfoTypes
        {
            get;
            set;
        }        

        #endregion
        /// <summary>
        /// On disposal the listener callback added in BeforInitialize is removed, any running
        /// transfer is cancelled, and the transceiver handlers are detached.
        /// </summary>
        void view_Disposed()
        {
            this.coursewareTransferListener.RemoveCallback(new CbGeneric<string>(this.coursewareTransferListener_DownloadFailed));
            this.Cancel();
            this.CloseFileTransceiverHook();
        }
        /// <summary>
        /// Must be called before Initialize. It takes the channel client and channel context of the
        /// whiteboard device client, reads the message types used for directory queries and
        /// download requests, and registers for download-failure notices.
        /// </summary>
        public void BeforInitialize()
        {
            this.multimediaManager = (Multimedia.MultimediaSession)MultimediaManagerFactory.GetSingleton();
            Signaling.MultimediaClient conferenceClient = this.multimediaManager.GetDeviceClient(MultimediaDeviceType.WhiteBoard);
            this.fileTransceiverClient = conferenceClient.GetChannelClient();
            this.coursewareTransferListener = conferenceClient.GetChannelContext();
            this.FolderSyncInfoTypes = this.coursewareTransferListener.GetTypes();
            this.coursewareTransferListener.AddCallback(new CbGeneric<string>(this.coursewareTransferListener_DownloadFailed));
        }

        /// <summary>
        /// SetUIState(false) hides the panel and throws if a transfer is still active. The Disposed
        /// and CancelClicked handlers are attached once per call.
        /// </summary>
        public void Initialize(string serverRelativeDir, string _serverToken, ICoursewareTransferView view)
        {
            
            this.serverRelativeDir = serverRelativeDir;
            this.serverToken = _serverToken;
            this.view = view;
            this.view.Disposed += new CbGeneric(view_Disposed);
            this.SetUIState(false);
            this.view.CancelClicked += new CbGeneric(view_CancelClicked);
        }

        void view_CancelClicked()
        {
            this.Cancel();
        }

        /// <summary>
        /// Failure counterpart of OnSynchronizeCompleted. While a list exists, the view is told the
        /// current list entry rather than the given name. Example: uploading ["a.ppt","b.ppt"] and
        /// failing with currentFileIndex 1 reports "b.ppt"; with fileNames null the passed name is
        /// shown.
        /// </summary>
        private void DisplayMessage(string fileName, string message)
        {
            this.CloseFileTransceiverHook();
            this.synState = SynchronizePanelState.Idel;
            if (this.SynchronizeCompleted != null)
            {
                this.SynchronizeCompleted(fileName, this.syncFlag, false);
            }
            this.view.OnTransferDisruptted(this.fileNames != null ? this.fileNames[this.currentFileIndex] : fileName, message);
        }

        private void coursewareTransferListener_DownloadFailed(string path)
        {
            // The listener hands its notice to every manager on the channel: only a downloading one
            // asked for it.
            if (this.synState != SynchronizePanelState.Downloading)
            {
                return;
            }
            this.DisplayMessage(path, string.Format("接收文件{0}失败，在下载的过程中发生异常。", path));
        }

        /// <summary>
        /// Called first by every Start and by Initialize. It throws unless the state is Idel, then
        /// clears every per-transfer field so the next run starts at index 0 with no transfer ID or
        /// web downloader left over.
        /// </summary>
        private void SetUIState(bool val)
        {
            if (this.synState != SynchronizePanelState.Idel)
            {
                throw new Exception(ResourceStringLoader.LoadResourceString(28774));
            }
            this.isCanceledTransfering = false;
            this.currentFileIndex = 0;
            this.fileNames = null;
            this.clientDirPath = null;
            this.currentTransferID = null;
            this.urlDownloader = null;
            this.view.SetVisiable(val);
        }

        /// <summary>
        /// Only the bare names are kept, and every file is read from the directory that FileHelper
        /// gives for the first path. So all paths are expected to share that folder, and an empty
        /// array fails at filesPath[0].
        /// </summary>
        public void StartUpload(params string[] filesPath)
        {            
            this.SetUIState(true);
            this.syncFlag = false;
            this.fileNames = new List<string>();
            for (int i = 0; i < filesPath.Length; i++)
            {
                this.fileNames.Add(FileHelper.GetFileNameNoPath(filesPath[i]));                
            }
            this.view.SetState4Downloading("0%", false);
            this.clientDirPath = FileHelper.GetFileDirectory(filesPath[0]);
            // synState becomes Uploading only inside UploadThread, so the work from here on runs
            // off the caller's thread.
            System.Threading.Tasks.Task.Run(this.UploadThread);
        }

        /// <summary>
        /// fileNames is filled here and is never null in DownLoadThread for this call, so the
        /// server directory query there is skipped.
        /// </summary>
        public void StartDownload(string currentDir, params string[] fileNames)
        {
            this.SetUIState(true);
            this.syncFlag = true;

            this.fileNames = new List<string>();
            for (int i = 0; i < fileNames.Length; i++)
            {
                this.fileNames.Add(FileHelper.GetFileNameNoPath(fileNames[i]));
            }

            this.view.SetState4Downloading("0%", false); 
            this.clientDirPath = currentDir;
            System.Threading.Tasks.Task.Run(this.DownLoadThread);
            this.view.SetState4Downloading("0%", true); 
        }

        public void StartDownloadUrl(string currentDir, string fileUrl)
        {
            this.SetUIState(true);
            this.view.SetState4Downloading("0%", false);
            this.clientDirPath = currentDir;
            this.syncFlag = true;
            string fileName = FileHelper.GetFileNameNoPath(fileUrl);
            // A URL with no file part is reported through DisplayMessage. fileNames is still null
            // here, so the URL itself is shown.
            if (string.IsNullOrEmpty(fileName))
            {
                this.DisplayMessage(fileUrl, "无效的课件地址");
                return;
            }
            // As for the other downloads, the state is set before the download starts, so Cancel
            // and a second start see an active download until it completes or fails.
            this.synState = SynchronizePanelState.Downloading;
            this.urlDownloader = new HttpDownloader(fileUrl, currentDir + fileName);
            this.urlDownloader.Completed += new CbGeneric<HttpDownloader>(this.urlDownloader_Completed);
            this.urlDownloader.Failed += new CbGeneric<HttpDownloader, string>(this.urlDownloader_Failed);
            this.urlDownloader.ProgressChanged += new CbGeneric<HttpDownloader, ulong, ulong>(this.urlDownloader_ProgressChanged);
            this.urlDownloader.Start();
            this.view.SetState4Downloading("0%", true);
            // Security log entries are written only when SecurityLogEnabled is set on the
            // multimedia session.
            if (this.multimediaManager.SecurityLogEnabled)
            {
                this.multimediaManager.GetLogger().LogWithTime(string.Format(ResourceStringLoader.LoadResourceString(28910), this.urlDownloader.GetUrl()));
            }
        }

        private void urlDownloader_ProgressChanged(HttpDownloader downloader, ulong downloadedLen, ulong fileLen)
        {
            // Progress is keyed by the downloader's file name. Transceiver progress, by contrast,
            // is keyed by the project ID.
            this.view.ShowFileTransProgress(downloader.GetFileName(), downloadedLen, fileLen);
        }

        private void urlDownloader_Failed(HttpDownloader downloader, string error)
        {
            // The failure is reported first, which also returns the state to Idel before logging.
            this.DisplayMessage(downloader.GetFileName(), error);
            if (this.multimediaManager.SecurityLogEnabled)
            {
                this.multimediaManager.GetLogger().LogWithTime(string.Format(ResourceStringLoader.LoadResourceString(28936), downloader.GetUrl()));
            }
        }

        private void urlDownloader_Completed(HttpDownloader downloader)
        {
            // Success is reported and the state set to Idel before the pause and before the panel
            // is forced closed.
            this.OnSynchronizeCompleted(downloader.GetFileName());
            if (this.multimediaManager.SecurityLogEnabled)
            {
                this.multimediaManager.GetLogger().LogWithTime(string.Format("下载文件{0}完成！", downloader.GetUrl()));
            }
            System.Threading.Thread.Sleep(500);//让底层先结束。
            this.view.SetVisiable(false);//下载网络文件时强行关闭面板。
        }

        /// <summary>
        /// Unhooks before setting Idel, so that events from the finished transfer no longer reach
        /// this manager.
        /// </summary>
        private void OnSynchronizeCompleted(string fileName)
        {
            this.CloseFileTransceiverHook();
            this.synState = SynchronizePanelState.Idel;
            if (this.SynchronizeCompleted != null)
            {
                this.SynchronizeCompleted(fileName, this.syncFlag, true);
            }
            this.view.OnTransferCompleted(fileName, this.syncFlag);
        }

        /// <summary>
        /// 取消当前的同步任务
        /// </summary>
        public void Cancel()
        {
            // Cancelling twice, or cancelling while idle, does nothing.
            if (this.isCanceledTransfering || this.synState == SynchronizePanelState.Idel)
            {
                return;
            }
            this.isCanceledTransfering = true;
            // A web download is stopped through its downloader, detached first so that it reports
            // nothing more, and its end is reported here at once, as a cancelled transfer's is.
            // Otherwise the direction decides which cancel is used: downloads are cancelled with
            // the server token, and uploads by the transfer ID alone.
            if (this.urlDownloader != null)
            {
                this.urlDownloader.Completed -= new CbGeneric<HttpDownloader>(this.urlDownloader_Completed);
                this.urlDownloader.Failed -= new CbGeneric<HttpDownloader, string>(this.urlDownloader_Failed);
                this.urlDownloader.ProgressChanged -= new CbGeneric<HttpDownloader, ulong, ulong>(this.urlDownloader_ProgressChanged);
                this.urlDownloader.CancelDownload();
                this.DisplayMessage(this.urlDownloader.GetFileName(), FileTransDisrupttedType.ActiveCancel.ToString());
            }
            else if (this.syncFlag)
            {
                // Receiving is cancelled with the server token and the ID of the last accepted
                // offer.
                this.fileTransceiverClient.GetFileTransceiver().CancelReceiving(this.serverToken, this.currentTransferID);
            }
            else
            {
                ((IFileReceiver)this.fileTransceiverClient.GetFileTransceiver()).CancelTransfering(this.currentTransferID);
            }
        }

        /// <summary>
        /// When fileNames is null, asks the server for the files in serverRelativeDir and uses that
        /// list. It hooks the receiving events, then requests only the first file. Each later file
        /// is requested from FileTransCompleted after the previous one arrives.
        /// </summary>
        private void DownLoadThread()
        {
            try
            {
                if (this.fileNames == null)
                {
                    // The directory query carries the UTF-8 bytes of serverRelativeDir, and the
                    // reply is deserialized from offset 0.
                    byte[] bytes = Encoding.UTF8.GetBytes(this.serverRelativeDir);
                    byte[] bytes2 = this.fileTransceiverClient.GetMessenger().Query(this.serverToken, this.FolderSyncInfoTypes.ReqDirectoryInfo, bytes);
                    ResDirectoryContract res = CompactObjectSerializer.Instance().Deserialize<ResDirectoryContract>(bytes2, 0);
                    this.fileNames = res.Files;
                }

                // An empty list returns before any state is set, so synState stays Idel.
                if (this.fileNames.Count == 0)
                {
                    return;
                }

                // Set before hooking and requesting, so that download-failure notices and Cancel
                // treat this manager as busy.
                this.synState = SynchronizePanelState.Downloading;
                //首先测试指定的目录是否有效。
                if (!Directory.Exists(this.clientDirPath))
                {
                    Directory.CreateDirectory(this.clientDirPath);
                }
                if (!this.isReceivingHooked)
                {
                    this.fileTransceiverClient.GetFileTransceiver().FileRequestReceived += new FileRequestHandler(fileTransceiver_FileRequestReceived);
                    this.fileTransceiverClient.GetFileTransceiver().FileReceivingEvents.AddFileTransStartedHandler(new CbGeneric<FileTransCompletedArgs>(FileTransStarted));
                    this.fileTransceiverClient.GetFileTransceiver().FileReceivingEvents.FileTransCompleted += new CbGeneric<FileTransCompletedArgs>(FileTransCompleted);
                    this.fileTransceiverClient.GetFileTransceiver().FileReceivingEvents.AddFileTransDisruptedHandler(new CbGeneric<FileTransCompletedArgs, FileTransDisrupttedType>(FileTransDisputted));
                    this.fileTransceiverClient.GetFileTransceiver().FileReceivingEvents.AddProgressChangedHandler(new SOLTADEX.Communication.Plus.FileTransceiver.CbFileSendedProgress(FileEvents_ProgressChanged));
                    this.isReceivingHooked = true;
                }
               
                // Offers that follow this request arrive at fileTransceiver_FileRequestReceived.
                DownloadFileContract contract = new DownloadFileContract(this.serverRelativeDir, this.fileNames[0]);
                byte[] dirBytes = CompactObjectSerializer.Instance().Serialize<DownloadFileContract>(contract);//请求下载第一个文件。
                this.fileTransceiverClient.GetMessenger().Send(this.serverToken, this.FolderSyncInfoTypes.DownloadFiles, dirBytes);
                this.view.ShowNewTotalProgress(this.fileNames, 0, this.syncFlag);
            }
            catch (System.Exception ex)
            {
                // Errors here are always reported under the first file's name.
                this.DisplayMessage(this.fileNames[0], ex.Message);
            }
        }

        /// <summary>
        /// Handles incoming file offers. The local path is clientDirPath plus the relative path
        /// carried in the offer's comment, and the file is received only if that path resolves
        /// inside clientDirPath.
        /// </summary>
        private void fileTransceiver_FileRequestReceived(string projectID, string senderID, string filePath, ulong fileLength, FileRequestKind kind, string comment)
        {
            CoursewareTransferParameters parameters = Comment4CoursewareTransfer.Parse(comment);
            // Offers whose comment does not parse are not courseware transfers and are left
            // untouched, so the ID that Cancel uses stays the courseware transfer's.
            if (parameters == null)
            {
                return;
            }
            this.currentTransferID = projectID;
            string localFilePath = this.clientDirPath + FileHelper.GetFilePathSeparatorChar() + parameters.FileRelativePath;
            // Example: clientDirPath "D:\\c" with relative path "..\\x.ppt" resolves to
            // "D:\\x.ppt". That does not start with "D:\\c\\", so the offer is cancelled.
            if (!IsPathInsideDirectory(this.clientDirPath, localFilePath))
            {
                this.fileTransceiverClient.GetFileTransceiver().CancelReceiving(this.serverToken, projectID);
                return;
            }
            // Creates any subfolders that a nested relative path needs before receiving starts.
            FileHelper.EnsureDirectoryExist(localFilePath);
            this.fileTransceiverClient.GetFileTransceiver().BeginReceiveFile(this.serverToken, projectID, localFilePath);
            if (this.multimediaManager.SecurityLogEnabled)
            {
                this.multimediaManager.GetLogger().LogWithTime(string.Format(ResourceStringLoader.LoadResourceString(28910), filePath));
            }
        }

        /// <summary>
        /// Appends a separator to the root so that a sibling such as "D:\\cd\\x" does not match
        /// "D:\\c". The comparison is ordinal and ignores case, and any exception from GetFullPath
        /// counts as outside.
        /// </summary>
        private static bool IsPathInsideDirectory(string baseDir, string path)
        {
            try
            {
                string root = Path.GetFullPath(baseDir);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hooks the sending events once and sends only the first file. FileTransCompleted sends
        /// each following file after the previous one completes.
        /// </summary>
        private void UploadThread()
        {
            try
            {              
                if (this.fileNames.Count == 0)
                {
                    return;
                }
                this.synState = SynchronizePanelState.Uploading;
                if (!this.isSendingHooked)
                {
                    this.fileTransceiverClient.GetFileTransceiver().FileResponseReceived += new CbGeneric<FileTaskInfo, bool>(FileResponseReceived);
                    this.fileTransceiverClient.GetFileTransceiver().FileSendingEvents.AddFileTransStartedHandler(new CbGeneric<FileTransCompletedArgs>(FileTransStarted));
                    this.fileTransceiverClient.GetFileTransceiver().FileSendingEvents.FileTransCompleted += new CbGeneric<FileTransCompletedArgs>(FileTransCompleted);
                    this.fileTransceiverClient.GetFileTransceiver().FileSendingEvents.AddFileTransDisruptedHandler(new CbGeneric<FileTransCompletedArgs, FileTransDisrupttedType>(FileTransDisputted));
                    this.fileTransceiverClient.GetFileTransceiver().FileSendingEvents.AddProgressChangedHandler(new SOLTADEX.Communication.Plus.FileTransceiver.CbFileSendedProgress(FileEvents_ProgressChanged));
                    this.isSendingHooked = true;
                }
                string fileName = this.fileNames[0];
                // The comment carries the file name and server directory. It marks the transfer as
                // courseware, so the Parse checks in the handlers accept it.
                string comment = Comment4CoursewareTransfer.BuildComment(fileName, this.serverRelativeDir);
                ((IFileSender)this.fileTransceiverClient.GetFileTransceiver()).BeginSendFile(this.serverToken, this.clientDirPath + FileHelper.GetFilePathSeparatorChar() + fileName, comment, out this.currentTransferID);
                this.view.ShowNewTotalProgress(this.fileNames, 0, this.syncFlag);
            }
            catch (System.Exception ex)
            {
                this.DisplayMessage(this.fileNames[0], ex.Message);
            }
        }

        /// <summary>
        /// Only logs accepted offers; a refusal is not acted on here.
        /// </summary>
        private void FileResponseReceived(FileTaskInfo fileInfo, bool isAccepted)
        {
            if (!isAccepted)
            {
                return;
            }
            if (this.multimediaManager.SecurityLogEnabled)
            {
                this.multimediaManager.GetLogger().LogWithTime(string.Format(ResourceStringLoader.LoadResourceString(28988), fileInfo.GetFilePath()));
            }
        }

        /// <summary>
        /// Left empty; it is still added and removed in pairs with the other handlers.
        /// </summary>
        private void FileTransStarted(FileTransCompletedArgs args)
        {
        }

        /// <summary>
        /// Ignores transfers whose comment does not parse. Otherwise it moves to the next file, and
        /// after the last one it reports completion. Example: with 3 files, finishing the third
        /// raises currentFileIndex from 2 to 3, which is not below 3, so completion is reported for
        /// fileNames[2].
        /// </summary>
        private void FileTransCompleted(FileTransCompletedArgs args)
        {
            try
            {
                FileTaskInfo fileInfo = (FileTaskInfo)args;
                if (Comment4CoursewareTransfer.Parse(fileInfo.GetComment()) == null)
                {
                    return;
                }

                if (this.multimediaManager.SecurityLogEnabled)
                {
                    string direction = fileInfo.IsSender() ? ResourceStringLoader.LoadResourceString(6446) : ResourceStringLoader.LoadResourceString(6454);
                    this.multimediaManager.GetLogger().LogWithTime(string.Format(ResourceStringLoader.LoadResourceString(29042), direction, fileInfo.GetFilePath()));
                }

                this.currentFileIndex++;
                if (this.currentFileIndex >= this.fileNames.Count)//已经是最后一个文件了。
                {
                    this.OnSynchronizeCompleted(this.fileNames[this.currentFileIndex - 1]);
                    System.Threading.Thread.Sleep(500);
                    return;
                }

                // Downloads request the next file from the server, while uploads send it directly
                // and replace currentTransferID with the new transfer's ID.
                if (this.syncFlag)
                {
                    DownloadFileContract contract = new DownloadFileContract(this.serverRelativeDir, this.fileNames[this.currentFileIndex]);
                    this.fileTransceiverClient.GetMessenger().Send(this.serverToken, this.FolderSyncInfoTypes.DownloadFiles, CompactObjectSerializer.Instance().Serialize<DownloadFileContract>(contract));
                    this.view.ShowNewTotalProgress(this.fileNames, this.currentFileIndex, this.syncFlag);
                }
                else
                {
                    string fileName = this.fileNames[this.currentFileIndex];
                    string comment = Comment4CoursewareTransfer.BuildComment(fileName, this.serverRelativeDir);
                    ((IFileSender)this.fileTransceiverClient.GetFileTransceiver()).BeginSendFile(this.serverToken, this.clientDirPath + FileHelper.GetFilePathSeparatorChar() + fileName, comment, out this.currentTransferID);
                    this.view.ShowNewTotalProgress(this.fileNames, this.currentFileIndex, this.syncFlag);
                }
            }
            catch (System.Exception ex)
            {
                // A failure while starting the next file is reported under that file's name.
                this.DisplayMessage(this.fileNames[this.currentFileIndex], ex.Message);
            }
        }

        #region 当前文件传输进度改变。
        /// <summary>
        /// Only courseware transfers, recognised by a parsable comment, update the view. The view
        /// receives projectID as the file key.
        /// </summary>
        private void FileEvents_ProgressChanged(string projectID, ulong totalLen, ulong transferedLen)
        {
            FileTaskInfo fileInfo = this.fileTransceiverClient.GetFileTransceiver().GetTransferingProject(projectID);
            if (Comment4CoursewareTransfer.Parse(fileInfo.GetComment()) == null)
            {
                return;
            }
            this.view.ShowFileTransProgress(projectID, transferedLen, totalLen);
        }

        /// <summary>
        /// A disruption of a courseware transfer, including an active cancel, ends the run through
        /// DisplayMessage, with the disruption type's name as the message.
        /// </summary>
        void FileTransDisputted(FileTransCompletedArgs args, FileTransDisrupttedType type)
        {
            FileTaskInfo fileInfo = (FileTaskInfo)args;
            if (Comment4CoursewareTransfer.Parse(fileInfo.GetComment()) == null)
            {
                return;
            }
            DisplayMessage(fileInfo.GetFilePath(), type.ToString());
            if (this.multimediaManager.SecurityLogEnabled)
            {
                string direction = fileInfo.IsSender() ? ResourceStringLoader.LoadResourceString(6446) : ResourceStringLoader.LoadResourceString(6454);
                this.multimediaManager.GetLogger().LogWithTime(string.Format(ResourceStringLoader.LoadResourceString(29014), direction, fileInfo.GetFilePath()));
            }
        }
        #endregion
        /// <summary>
        /// Each removal builds a new delegate for the same instance method, and such a delegate
        /// equals the one that was added. The flags make a second call do nothing.
        /// </summary>
        private void CloseFileTransceiverHook()
        {
            if (this.isReceivingHooked)
            {
                this.fileTransceiverClient.GetFileTransceiver().FileRequestReceived -= new FileRequestHandler(fileTransceiver_FileRequestReceived);
                this.fileTransceiverClient.GetFileTransceiver().FileReceivingEvents.RemoveFileTransStartedHandler(new CbGeneric<FileTransCompletedArgs>(FileTransStarted));
                this.fileTransceiverClient.GetFileTransceiver().FileReceivingEvents.FileTransCompleted -= new CbGeneric<FileTransCompletedArgs>(FileTransCompleted);
                this.fileTransceiverClient.GetFileTransceiver().FileReceivingEvents.RemoveFileTransDisruptedHandler(new CbGeneric<FileTransCompletedArgs, FileTransDisrupttedType>(FileTransDisputted));
                this.fileTransceiverClient.GetFileTransceiver().FileReceivingEvents.RemoveProgressChangedHandler(new SOLTADEX.Communication.Plus.FileTransceiver.CbFileSendedProgress(FileEvents_ProgressChanged));
                this.isReceivingHooked = false;
            }
            if (this.isSendingHooked)
            {
                this.fileTransceiverClient.GetFileTransceiver().FileResponseReceived -= new CbGeneric<FileTaskInfo, bool>(FileResponseReceived);
                this.fileTransceiverClient.GetFileTransceiver().FileSendingEvents.RemoveFileTransStartedHandler(new CbGeneric<FileTransCompletedArgs>(FileTransStarted));
                this.fileTransceiverClient.GetFileTransceiver().FileSendingEvents.FileTransCompleted -= new CbGeneric<FileTransCompletedArgs>(FileTransCompleted);
                this.fileTransceiverClient.GetFileTransceiver().FileSendingEvents.RemoveFileTransDisruptedHandler(new CbGeneric<FileTransCompletedArgs, FileTransDisrupttedType>(FileTransDisputted));
                this.fileTransceiverClient.GetFileTransceiver().FileSendingEvents.RemoveProgressChangedHandler(new SOLTADEX.Communication.Plus.FileTransceiver.CbFileSendedProgress(FileEvents_ProgressChanged));
                this.isSendingHooked = false;
            }
        } 
    }
}
