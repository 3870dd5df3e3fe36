/*
 * Holds the state for courseware upload, download and folder synchronization: a view, a
 * MultimediaManager, the server token and relative directory, a volatile cancel flag, a list of
 * partly sent files, and panel visibility backups. Every method body here is empty. Calls such as
 * Initialize, StartUpload, StartDownload and Cancel therefore change no field. Only the field
 * initializers and the SynchronizePanelVisibleState getter touch state. This class never raises
 * the SynchronizeCompleted event.
 */
using System.Collections.Generic;
using System.Windows;

using ESBasic;

using SOLTADEX.Communication;
using SOLTADEX.Communication.Plus.FileTransceiver;
using SOLTADEX.SubjectLib;
using SOLTADEX.I18n;
using SystemSet.Entity;
using App.Multimedia;
using App.Transfer.Monitoring;

namespace SOLTADEX.CoursewareTransfer.Passive
{
    /// <summary>
    /// 课件传输管理类
    /// </summary>
    public class CoursewareTransferManager : ICoursewareTransferManager
    {
        #region 变量

        private ICoursewareTransferView view;

        private string currentDir;
        private ConnectionStatus connectionStatus;
        internal MultimediaManager fileTransceiver;
        private CoursewareQueryHandler queryHandler;
        private TransferStatus transferStatus;
        bool canSynchronize = false;

        string serverToken; //下载课件需要用到的token
        string serverRelativeDir;//用于上传课件时，上传的相对目录

        /// <summary>
        /// Its initializer creates the list, so it starts empty and non-null before the empty
        /// constructor body runs.
        /// </summary>
        List<string> filesPathToDelete = new List<string>();//正在上传的时候被取消上传后，要删除那些没有传完全的文件
        int currentTransferedDataSize =0; //为了重传

        /// <summary>
        /// Volatile, so a value set on one thread is read fresh on another without a lock; it
        /// starts false.
        /// </summary>
        volatile bool cancelTranseferEnforcelly = false;

        private string multicastUrl;

        /// <summary>
        /// Only field behind SynchronizePanelVisibleState; nothing here assigns it, so it keeps its
        /// default value.
        /// </summary>
        private SynchronizePanelState synchronizePanelVisibleState;
        /// <summary>
        /// Hold earlier visibility flags for the two panels; both start false and nothing here sets
        /// them.
        /// </summary>
        private bool hideUploadDownloadPanelStateBackup;
        private bool hideSynchronizePanelStateBackup;
        #endregion

        /// <summary>
        /// Internal and getter-only, so other code in the assembly can read the panel state but
        /// only this class could change it.
        /// </summary>
        internal SynchronizePanelState SynchronizePanelVisibleState
        {
            get { return this.synchronizePanelVisibleState; }
        }

        #region ICoursewareTransfer 接口实现
       
        /// <summary>
        /// Handlers receive a string and two bools; no shown member raises it, so subscribing alone
        /// produces no calls.
        /// </summary>
        public event ESBasic.CbGeneric<string,bool,bool> SynchronizeCompleted;
        /// <summary>
        /// Auto-property with no initializer; nothing in this class reads it, so its value only
        /// matters to callers.
        /// </summary>
        public CoursewareTransferTypes FolderSyncInfoTypes
        {
        	get;
        	set;
        }

        #endregion

        private void InitSynchronizer()
        {
        }
        #region ICoursewareTransferManager 接口实现

        public void BeforInitialize()
        {

        }
        /// <summary>
        /// The body is empty, so the arguments are dropped: serverRelativeDir, serverToken and view
        /// stay null after the call.
        /// </summary>
        public void Initialize(string serverRelativeDir, string _serverToken, ICoursewareTransferView view)
        {
        }
        private void SetNotBusy()
        {
        }
        private void UploadDirectory_OnResult(string a, string t)
        {
        }
        private void OnCancelButtonClick(string p)
        {
        }

        private void VisibleChang(bool a)
        {
        }      
        /// <summary>
        /// 开始上传
        /// </summary>
        /// <param name="filesPath"></param>
        public void StartUpload(params string[] filesPath)
        {
        }
        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="currentDir"></param>
        /// <param name="fileNames"></param>
        public void StartDownload(string currentDir, params string[] fileNames)
        {
        }
        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="currentDir"></param>
        /// <param name="fileUrl"></param>
        public void StartDownloadUrl(string currentDir, string fileUrl)
        {
        }
        /// <summary>
        /// 需要知道，开始传的是哪一个文件
        /// </summary>
        /// <param name="t"></param>
        /// <param name="total"></param>
        /// <param name="transfered"></param>
        private void OnTransferProgressChanged(TransferStatus  t,
           ulong total, ulong transfered)
        {
        }
        void OnTransferStarted(TransferStatus t,
           string remoteFilePathName)
        {
        }

        void OnStartSync_OnResult(TransferStatus t)
        {
        }
      
        /// <summary>
        /// 取消所有未成功的文件的传输
        /// </summary>
        /// <param name="msg"></param>
        private void CancelTranfer(string msg)
        {
        }
        /// <summary>
        /// Empty body: it neither sets cancelTranseferEnforcelly nor clears filesPathToDelete.
        /// </summary>
        public void Cancel()
        {
        }
        /// <summary>
        /// 主动将课件同步过来，同步目标是该VCourse的资源课件
        /// </summary>
        private void DBArrage()
        {
        }
        private void SyncFinished(string serverPhysicalDir, string clientSubjectDir, string clientTeacherId, ulong totalFileCount,
            FileChunkInfo syncType, string doEveryFileCmdString)
        {
        }
        #region 课件预处理

        private void CoursewarePrepare()
        {
        }
        private void OnDataPrepared(FileItemInfo  result, bool transferResult)
        {
        }
        private void OnCoursewarePrepared(ConnectionArgs  coursewareObject)
        {
        }
        #endregion
        /// <summary>
        /// 对传输状态显示对话框进行赋值
        /// </summary>
        /// <param name="currFile"></param>
        /// <param name="total"></param>
        /// <param name="transferedSize"></param>
        private void SetStatusForDialog(string currFile, ulong total, ulong transferedSize)
        {
        }
        /// <summary>
        /// 当一个文件同步完成
        /// </summary>
        /// <param name="coursewareObject"></param>
        /// <param name="reason"></param>
        private void OnFileSynchronizedCompleted(ConnectionArgs  coursewareObject, FileTransDisrupttedType reason)
        {
        }
        /// <summary>
        /// 同步完成
        /// </summary>
        private void OnAllTransferCompleted()
        {
        }
        /// <summary>
        /// 一个文件传输完成
        /// </summary>
        private void OnFileTransferedCompleted(ConnectionArgs sendFile)
        {
        }

        #endregion

        /// <summary>
        /// The body is empty; the field initializers have already set canSynchronize to false, set
        /// currentTransferedDataSize to 0 and created filesPathToDelete.
        /// </summary>
        public CoursewareTransferManager()
        {
        }
    }
}
