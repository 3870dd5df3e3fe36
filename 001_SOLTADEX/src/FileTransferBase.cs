/*
 * Coordinates file and folder transfers with remote endpoints by pairing a sending processor and a
 * receiving processor with a message dispatcher. Local actions (start sending, accept, reject,
 * cancel) update the matching processor and send a contract message built by the dispatcher
 * through the abstract SendMessage. The processors, message types and dispatcher are injected
 * through setters and must be set before Initialize2, which stores the local id, builds the
 * combined event hub and registers callbacks that turn processor notices into cancel or finished
 * messages. When ConcurrentLimit is positive, Initialize2 also starts a cycle engine with this
 * object as its actor, and Dispose stops it. Lookups that may match either side check the sending
 * processor first, then the receiving one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ESBasic;
using ESBasic.Helpers;
using ESBasic.Loggers;
using ESBasic.Threading.Engines;
using Identifiers;
using SOLTADEX.Communication.Plus.Application.FileTransfering;
using SOLTADEX.Communication.Plus.FileTransceiver;
using Paging;
using Resources;

internal abstract class FileTransferBase : ITransferNotifier, ITransRecever, IEngineActor, IDisposable
{
    /// <summary>
    /// Raised on a thread-pool task by RaiseFileResponseAsync, so handlers run off the caller's
    /// thread.
    /// </summary>
    public event CbGeneric<EntryQuery, bool> FileResponseReceived;
    public event FileRequestHandler FileRequestReceived;
    /// <summary>
    /// Raised synchronously inside BeginSendFile, after the begin message has been handed to
    /// SendMessage.
    /// </summary>
    public event CbGeneric<FileItem> FileRequestSent;

    private AgileCycleEngine cycleEngine;
    /// <summary>
    /// Sender id on every message built here and the seed for generated file guids; assigned only
    /// in Initialize2.
    /// </summary>
    internal string localId;
    private IAgileLogger logger = new EmptyAgileLogger();
    /// <summary>
    /// Read only by Initialize2: a positive value there starts the cycle engine, and later changes
    /// have no effect on it.
    /// </summary>
    private int concurrentLimit;
    private TransferEventsHub transferEvents;
    protected SendingEvents sendingEvents;
    protected FileReceiver receivingEvents;

    internal FileMessageTypeRoom messageTypes;
    internal ContractDispatcher messageSender;

    /// <summary>
    /// Derived classes decide delivery; urgent is true only for the NetworkSpeedSlow cancel
    /// notices, false everywhere else.
    /// </summary>
    protected abstract void SendMessage(Message message, bool urgent);

    public IAgileLogger Logger
    {
        // A null value falls back to an empty logger, so the Log calls below never meet a null
        // logger.
        set { this.logger = (value == null) ? new EmptyAgileLogger() : value; }
    }

    public int ConcurrentLimit
    {
        get { return this.concurrentLimit; }
        set { this.concurrentLimit = value; }
    }

    /// <summary>
    /// Runs one pass of QDMxiLr5AM6 on the sending processor, then on the receiving one; any
    /// exception is caught and dropped, so a throw in the first pass also skips the second for that
    /// round, and the method always returns true.
    /// </summary>
    public bool EngineAction()
    {
        try
        {
            this.sendingEvents.QDMxiLr5AM6(); // 上传文件
            this.receivingEvents.QDMxiLr5AM6(); // 下载文件
        }
        catch { }

        return true;
    }

    /// <summary>
    /// Precondition: SendingProcessor and ReceivingProcessor must already be set, because both are
    /// dereferenced here, and ConcurrentLimit must be set first for the engine decision to use it.
    /// </summary>
    public void Initialize2(string localId)
    {
        this.localId = localId;
        this.transferEvents = new TransferEventsHub(this.receivingEvents, this.sendingEvents);
        // Disruptions on either side and completed receptions are routed to the handlers below,
        // which send the matching notice to the peer.
        this.receivingEvents.u7UxiaInxuT(new CbGeneric<FileItem, FileTransDisrupttedType>(this.OnReceivingDisrupted));
        this.sendingEvents.u7UxiaInxuT(new CbGeneric<FileItem, FileTransDisrupttedType>(this.OnSendingDisrupted));
        this.receivingEvents.enBxiErHxjV(new CbGeneric<string>(this.OnFileReceived));

        // With a limit of zero or less no engine is created, and Dispose then has nothing to stop.
        if (this.concurrentLimit <= 0)
        {
            return;
        }

        // The engine is given this object as its actor, so EngineAction is the work it drives.
        this.cycleEngine = new AgileCycleEngine(this);
        this.cycleEngine.DetectSpanInSecs = 20;
        this.cycleEngine.Start();
    }

    /// <summary>
    /// Only stops the cycle engine when one was started; overrides can release more.
    /// </summary>
    public virtual void Dispose()
    {
        if (this.cycleEngine != null)
        {
            this.cycleEngine.Stop();
        }
    }

    /// <summary>
    /// Callback for a completed reception: tells the sender, at the address from O44eQOhuNC(), that
    /// the file with this guid has finished arriving.
    /// </summary>
    private void OnFileReceived(string fileGuid)
    {
        EntryQuery project = this.receivingEvents.nBBxiS1rrmS(fileGuid);
        // If the receiving processor no longer knows the guid, no notice is sent.
        if (project == null)
        {
            return;
        }

        SingleFileNotifyContract content = new SingleFileNotifyContract(fileGuid);
        Message message = this.messageSender.CreateMessage<SingleFileNotifyContract>(this.localId, this.messageTypes.SingleFileRevFinishedNotify, content, project.O44eQOhuNC());
        this.SendMessage(message, false);
    }

    /// <summary>
    /// Turns a sending-side disruption into a CancelFileSending message to the address from
    /// VXme8kkm3C(); disruption types other than the three below send nothing.
    /// </summary>
    private void OnSendingDisrupted(FileItem file, FileTransDisrupttedType disrupttedType)
    {
        // The cast throws if the item is not an EntryQuery.
        EntryQuery project = (EntryQuery)file;
        // Only the InnerError case passes true and takes its text from the item's SCyyYnCFFE();
        // the other two cases pass false with a fixed embedded string.
        if (disrupttedType == FileTransDisrupttedType.InnerError)
        {
            CancelFileContract content = new CancelFileContract(project.J4JxiRXLpVd(), true, project.SCyyYnCFFE());
            Message message = this.messageSender.CreateMessage<CancelFileContract>(this.localId, this.messageTypes.CancelFileSending, content, project.VXme8kkm3C());
            this.SendMessage(message, false);
            return;
        }

        if (disrupttedType == FileTransDisrupttedType.ReliableP2PChannelClosed)
        {
            CancelFileContract content = new CancelFileContract(project.J4JxiRXLpVd(), false, ResourceDecoder.ReadEmbeddedString(17170));
            Message message = this.messageSender.CreateMessage<CancelFileContract>(this.localId, this.messageTypes.CancelFileSending, content, project.VXme8kkm3C());
            this.SendMessage(message, false);
            return;
        }

        // The only case that asks SendMessage for urgent delivery.
        if (disrupttedType == FileTransDisrupttedType.NetworkSpeedSlow)
        {
            CancelFileContract content = new CancelFileContract(project.J4JxiRXLpVd(), false, ResourceDecoder.ReadEmbeddedString(14328));
            Message message = this.messageSender.CreateMessage<CancelFileContract>(this.localId, this.messageTypes.CancelFileSending, content, project.VXme8kkm3C());
            this.SendMessage(message, true);
        }
    }

    /// <summary>
    /// Mirror of OnSendingDisrupted for the receiving side: same three cases and texts, but the
    /// message type is CancelFileReceiving and the target comes from O44eQOhuNC().
    /// </summary>
    private void OnReceivingDisrupted(FileItem file, FileTransDisrupttedType disrupttedType)
    {
        EntryQuery project = (EntryQuery)file;
        if (disrupttedType == FileTransDisrupttedType.InnerError)
        {
            CancelFileContract content = new CancelFileContract(project.J4JxiRXLpVd(), true, project.SCyyYnCFFE());
            Message message = this.messageSender.CreateMessage<CancelFileContract>(this.localId, this.messageTypes.CancelFileReceiving, content, project.O44eQOhuNC());
            this.SendMessage(message, false);
            return;
        }

        if (disrupttedType == FileTransDisrupttedType.ReliableP2PChannelClosed)
        {
            CancelFileContract content = new CancelFileContract(project.J4JxiRXLpVd(), false, ResourceDecoder.ReadEmbeddedString(17170));
            Message message = this.messageSender.CreateMessage<CancelFileContract>(this.localId, this.messageTypes.CancelFileReceiving, content, project.O44eQOhuNC());
            this.SendMessage(message, false);
            return;
        }

        if (disrupttedType == FileTransDisrupttedType.NetworkSpeedSlow)
        {
            CancelFileContract content = new CancelFileContract(project.J4JxiRXLpVd(), false, ResourceDecoder.ReadEmbeddedString(14328));
            Message message = this.messageSender.CreateMessage<CancelFileContract>(this.localId, this.messageTypes.CancelFileReceiving, content, project.O44eQOhuNC());
            this.SendMessage(message, true);
        }
    }

    #region 传输文件委托的触发函数

    /// <summary>
    /// Task.Run returns at once; the handler runs later on the thread pool.
    /// </summary>
    internal void RaiseFileResponseAsync(EntryQuery project, bool accepted)
    {
        Task.Run(() => this.RaiseFileResponse(project, accepted));
    }

    /// <summary>
    /// Handler exceptions are logged at Standard level instead of escaping the pool task.
    /// </summary>
    private void RaiseFileResponse(EntryQuery project, bool accepted)
    {
        try
        {
            if (this.FileResponseReceived != null)
            {
                this.FileResponseReceived(project, accepted);
            }
        }
        catch (Exception error)
        {
            this.logger.Log(error, ResourceDecoder.ReadEmbeddedString(17222), ErrorLevel.Standard);
        }
    }

    /// <summary>
    /// Same fire-and-forget pattern as RaiseFileResponseAsync, for an incoming file offer.
    /// </summary>
    internal void RaiseFileRequestAsync(string fileGuid, string remoteEndPoint, string filePath, ulong fileSize, CacheEntry fileEntry, string description)
    {
        Task.Run(() => this.RaiseFileRequest(fileGuid, remoteEndPoint, filePath, fileSize, fileEntry, description));
    }

    private void RaiseFileRequest(string fileGuid, string remoteEndPoint, string filePath, ulong fileSize, CacheEntry fileEntry, string description)
    {
        try
        {
            if (this.FileRequestReceived != null)
            {
                this.FileRequestReceived(fileGuid, remoteEndPoint, filePath, fileSize, fileEntry, description);
            }
        }
        catch (Exception error)
        {
            this.logger.Log(error, ResourceDecoder.ReadEmbeddedString(17420), ErrorLevel.Standard);
        }
    }

    #endregion

    #region 文件查找,监听,发送删除等接口

    /// <summary>
    /// The hub combining both processors is created in Initialize2, so this returns null before
    /// that call.
    /// </summary>
    public IFileEvents FileTransferingEvents
    {
        get { return this.transferEvents; }
    }

    public IFileEvents FileSendingEvents
    {
        get { return this.sendingEvents; }
    }

    public IFileEvents FileReceivingEvents
    {
        get { return this.receivingEvents; }
    }

    /// <summary>
    /// The processor setters, MessageTypeRoom and MessageSender have no getters and must all be set
    /// before Initialize2 or any transfer call.
    /// </summary>
    public SendingEvents SendingProcessor
    {
        set { this.sendingEvents = value; }
    }

    public FileReceiver ReceivingProcessor
    {
        set { this.receivingEvents = value; }
    }

    public FileMessageTypeRoom MessageTypeRoom
    {
        set { this.messageTypes = value; }
    }

    public ContractDispatcher MessageSender
    {
        set { this.messageSender = value; }
    }

    /// <summary>
    /// Stored on the receiving processor, so ReceivingProcessor must be set before this is read or
    /// written.
    /// </summary>
    public int TTL4ResumedFileItem
    {
        get { return this.receivingEvents.TTL4ResumedFileItem; }
        set { this.receivingEvents.TTL4ResumedFileItem = value; }
    }

    /// <summary>
    /// Both public path overloads pass a null guid, so BeginSendFileCore always generates a new one
    /// for them.
    /// </summary>
    public void BeginSendFile(string remoteEndPoint, string filePath, string description, out string fileGuid)
    {
        fileGuid = null;
        this.BeginSendFileCore(remoteEndPoint, filePath, description, null, ref fileGuid);
    }

    public void BeginSendFile(string remoteEndPoint, string filePath, string description, PageRange continueTaskPara, out string fileGuid)
    {
        fileGuid = null;
        this.BeginSendFileCore(remoteEndPoint, filePath, description, continueTaskPara, ref fileGuid);
    }

    /// <summary>
    /// Registers the outgoing item with the sending processor, announces it with a BeginSendFile
    /// message, then raises FileRequestSent with the item looked up by its guid.
    /// </summary>
    protected void BeginSendFileCore(string remoteEndPoint, string filePath, string description, PageRange continueTaskPara, ref string fileGuid)
    {
        // A null endpoint is replaced by a fixed embedded string; CancelTransferingAbout and
        // GetTransferingAbout apply the same default.
        if (remoteEndPoint == null)
        {
            remoteEndPoint = ResourceDecoder.ReadEmbeddedString(10772);
        }

        bool isFolder = Directory.Exists(filePath);
        if (!isFolder)
        {
            // Opening and closing the file makes a missing or unreadable path throw here, before a
            // guid is made or anything is registered or sent.
            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Close();
            }
        }

        // A caller of this protected method may pass an existing guid through ref; only null or
        // empty gets a fresh one.
        if (string.IsNullOrEmpty(fileGuid))
        {
            fileGuid = IdGenerator.MakeUnique(this.localId);
        }

        //取得文件名;得到文件大小,创建时间.
        FileSystemInfo info = null;
        ulong fileSize = 0;

        // A file uses its byte length (a 1048576-byte file gives fileSize 1048576); a folder uses
        // the total from FileHelper.GetDirectorySize.
        if (!isFolder)
        {
            info = new FileInfo(filePath);
            fileSize = (ulong)((FileInfo)info).Length;
        }
        else
        {
            info = new DirectoryInfo(filePath);
            fileSize = FileHelper.GetDirectorySize(filePath);
        }

        string fullName = info.FullName;
        //开始发送文件.
        this.sendingEvents.m7nxfopm018(remoteEndPoint, fullName, isFolder, fileSize, info.LastWriteTime, fileGuid, continueTaskPara, description);

        // The contract carries the same full name, folder flag, size, time and guid that were
        // registered with the sending processor just before.
        BeginSendFileContract content = new BeginSendFileContract(fullName, isFolder, fileSize, info.LastWriteTime, description, fileGuid);
        Message message = this.messageSender.CreateMessage<BeginSendFileContract>(this.localId, this.messageTypes.BeginSendFile, content, remoteEndPoint);
        this.SendMessage(message, false);

        if (null != this.FileRequestSent)
        {
            // This lookup works because m7nxfopm018 registered the guid earlier in this method.
            EntryQuery file = this.sendingEvents.nBBxiS1rrmS(fileGuid);
            this.FileRequestSent(file);
        }
    }

    /// <summary>
    /// Stream variant: the source is not checked on disk, the item is never a folder and the
    /// timestamp sent is the current local time.
    /// </summary>
    public void BeginSendFile(string remoteEndPoint, System.IO.Stream fileStream, string fileName, ulong fileSize, string description, PageRange continueTaskPara, out string fileGuid)
    {
        if (remoteEndPoint == null)
        {
            remoteEndPoint = ResourceDecoder.ReadEmbeddedString(10772);
        }

        // Always generates a new guid; there is no way to reuse one here.
        fileGuid = IdGenerator.MakeUnique(this.localId);
        this.sendingEvents.m7nxfopm018(remoteEndPoint, fileStream, fileName, fileSize, fileGuid, continueTaskPara, description);

        BeginSendFileContract content = new BeginSendFileContract(fileName, false, fileSize, DateTime.Now, description, fileGuid);
        Message message = this.messageSender.CreateMessage<BeginSendFileContract>(this.localId, this.messageTypes.BeginSendFile, content, remoteEndPoint);
        this.SendMessage(message, false);

        if (null != this.FileRequestSent)
        {
            EntryQuery file = this.sendingEvents.nBBxiS1rrmS(fileGuid);
            this.FileRequestSent(file);
        }
    }

    /// <summary>
    /// Defaults doResume to true.
    /// </summary>
    public void BeginReceiveFile(string fileGuid, string remoteEndPoint)
    {
        this.BeginReceiveFile(fileGuid, remoteEndPoint, true);
    }

    public void BeginReceiveFile(string fileGuid, string remoteEndPoint, bool doResume)
    {
        this.BeginReceiveFileCore(fileGuid, remoteEndPoint, doResume, null);
    }

    /// <summary>
    /// Accepts an offered item: fills in its endpoint, time and flag, starts the receiving
    /// processor on it, then replies with RejectOrAcceptFile.
    /// </summary>
    protected void BeginReceiveFileCore(string fileGuid, string remoteEndPoint, bool doResume, string receiveFileMessageID = null)
    {
        if (remoteEndPoint == null)
        {
            // Unlike the send path, a null endpoint is rejected here instead of defaulted.
            throw new Exception(ResourceDecoder.ReadEmbeddedString(17616));
        }

        //取得文件信息.
        EntryQuery project = this.receivingEvents.mddxiUo7hJ8(fileGuid);
        // An unknown guid is ignored and no reply is sent.
        if (project == null)
        {
            return;
        }

        project.urOeVFtyXk(remoteEndPoint);
        project.luCehuLY8f(DateTime.Now);
        project.tlAyxu6w5D(true);
        // Cache entry for this item from the receiving processor; null means no earlier data to
        // resume from.
        CacheEntry cacheEntry = this.receivingEvents.ey3xiuwYnf5(project);

        RejectOrAcceptFileContract content = null;
        // When unfe7Z44In() is true the reply carries the cache entry's Priority, Label, Size and
        // Version, or just 0 if resuming is off or nothing is cached.
        if (project.unfe7Z44In())
        {
            if (cacheEntry == null || !doResume)
            {
                content = new RejectOrAcceptFileContract(fileGuid, true, 0, null);
            }
            else
            {
                content = new RejectOrAcceptFileContract(fileGuid, true, cacheEntry.Priority(), null, cacheEntry.Label(), cacheEntry.Size(), cacheEntry.Version());
            }
        }
        else
        {
            //如果允许断点续传且本地已经拥有文件数据,则请求断点续传.
            ulong resumePosition = (doResume && cacheEntry != null) ? (ulong)cacheEntry.Priority() : 0;
            content = new RejectOrAcceptFileContract(fileGuid, true, resumePosition, null);
        }

        // The processor is started with the item before the acceptance reply is sent.
        this.receivingEvents.zL0xi5PgHXJ(project, cacheEntry, doResume);

        //发送消息告诉发送端已经开始接收了.
        string s = receiveFileMessageID ?? project.O44eQOhuNC();
        Message message = this.messageSender.CreateMessage<RejectOrAcceptFileContract>(this.localId, this.messageTypes.RejectOrAcceptFile, content, s);
        this.SendMessage(message, false);
    }

    public void BeginReceiveFile(string fileGuid, Stream stream)
    {
        this.BeginReceiveStreamCore(fileGuid, stream, null);
    }

    /// <summary>
    /// Accepts an offered item into a caller-supplied stream; there is no resume, so the position
    /// is always 0 and no cache entry is passed.
    /// </summary>
    protected void BeginReceiveStreamCore(string fileGuid, Stream stream, string receiveFileMessageID = null)
    {
        if (stream == null)
        {
            throw new Exception(ResourceDecoder.ReadEmbeddedString(17702));
        }

        //取得文件信息.
        EntryQuery project = this.receivingEvents.mddxiUo7hJ8(fileGuid);
        if (project == null)
        {
            return;
        }

        project.pYseuglaVj(stream);
        project.luCehuLY8f(DateTime.Now);
        project.tlAyxu6w5D(true);

        RejectOrAcceptFileContract content = new RejectOrAcceptFileContract(fileGuid, true, 0, null);
        this.receivingEvents.zL0xi5PgHXJ(project, null, false);

        //发送消息告诉发送端已经开始接收了.
        string s = receiveFileMessageID ?? project.O44eQOhuNC();
        Message message = this.messageSender.CreateMessage<RejectOrAcceptFileContract>(this.localId, this.messageTypes.RejectOrAcceptFile, content, s);
        this.SendMessage(message, false);
    }

    //拒绝文件.
    public void RejectFile(string fileGuid)
    {
        this.RejectFile(fileGuid, null);
    }

    /// <summary>
    /// The item is fetched first because its O44eQOhuNC() address is still needed for the reply
    /// after FHixiM5AjIK has handled the guid.
    /// </summary>
    public void RejectFile(string fileGuid, string notifyMsg)
    {
        EntryQuery project = this.receivingEvents.mddxiUo7hJ8(fileGuid);
        if (project == null)
        {
            return;
        }

        project.NELevamr2p(notifyMsg);
        this.receivingEvents.FHixiM5AjIK(fileGuid);

        // Rejection: accepted false, position 0, and the caller's text, which may be null.
        RejectOrAcceptFileContract content = new RejectOrAcceptFileContract(fileGuid, false, 0, notifyMsg);
        Message message = this.messageSender.CreateMessage<RejectOrAcceptFileContract>(this.localId, this.messageTypes.RejectOrAcceptFile, content, project.O44eQOhuNC());
        this.SendMessage(message, false);
    }

    #endregion 文件查找,监听,发送删除等接口

    #region 取消文件传输

    public void CancelTransfering(string fileGuid)
    {
        this.CancelTransfering(fileGuid, null);
    }

    /// <summary>
    /// Unknown guids on both sides are ignored.
    /// </summary>
    public void CancelTransfering(string fileGuid, string notifyMsg)
    {
        EntryQuery project = this.sendingEvents.nBBxiS1rrmS(fileGuid);
        if (project == null)
        {
            project = this.receivingEvents.nBBxiS1rrmS(fileGuid);
        }

        if (project == null)
        {
            return;
        }

        // Upload: the local processor is stopped first, then the peer is told through
        // CancelFileSending.
        if (project.MgNxiYvyGfo()) // 取消上传.
        {
            this.sendingEvents.VJPxfPahqH0(fileGuid, FileTransDisrupttedType.ActiveCancel, notifyMsg);
            CancelFileContract content = new CancelFileContract(fileGuid, false, notifyMsg);
            Message message = this.messageSender.CreateMessage<CancelFileContract>(this.localId, this.messageTypes.CancelFileSending, content, project.VXme8kkm3C());
            this.SendMessage(message, false);
            return;
        }

        // When Owtytn2uCK() is false the offer is turned down through RejectFile, which looks the
        // guid up again with mddxiUo7hJ8 and does nothing if that finds no item.
        if (!project.Owtytn2uCK())
        {
            this.RejectFile(project.J4JxiRXLpVd());
            return;
        }

        // 取消下载.
        CancelFileContract cancelContent = new CancelFileContract(fileGuid, false, notifyMsg);
        Message cancelMessage = this.messageSender.CreateMessage<CancelFileContract>(this.localId, this.messageTypes.CancelFileReceiving, cancelContent, project.O44eQOhuNC());
        this.SendMessage(cancelMessage, false);
        // Download: here the peer is told before the local processor is stopped, the reverse of
        // the upload order.
        this.receivingEvents.OKSxikliBPL(fileGuid, FileTransDisrupttedType.ActiveCancel, notifyMsg);
    }

    public void CancelAllTransfering()
    {
        this.CancelTransferingAbout(null);
    }

    /// <summary>
    /// Both id lists are fetched before cancelling; downloads are cancelled first, then uploads,
    /// each through CancelTransfering.
    /// </summary>
    public void CancelTransferingAbout(string remoteEndPoint)
    {
        if (remoteEndPoint == null)
        {
            remoteEndPoint = ResourceDecoder.ReadEmbeddedString(10772);
        }

        List<string> downGuids = this.receivingEvents.C4cxiw0syKC(remoteEndPoint); // 取得和远端正在下载的所有文件ID.
        foreach (string i in downGuids) // 根据文件ID取消文件的传送
        {
            this.CancelTransfering(i);
        }

        List<string> uploadGuids = this.sendingEvents.g2ixfqH8sNu(remoteEndPoint); // 取得和远端正在上传的所有文件ID.
        foreach (string i in uploadGuids)
        {
            this.CancelTransfering(i);
        }
    }

    public List<string> GetTransferingAbout(string remoteEndPoint)
    {
        if (remoteEndPoint == null)
        {
            remoteEndPoint = ResourceDecoder.ReadEmbeddedString(10772);
        }

        List<string> fileList = this.receivingEvents.C4cxiw0syKC(remoteEndPoint);
        List<string> files2 = this.sendingEvents.g2ixfqH8sNu(remoteEndPoint);
        // The result lists download ids first, with upload ids appended after them.
        foreach (string i in files2)
        {
            fileList.Add(i);
        }

        return fileList;
    }

    /// <summary>
    /// Returns null when neither processor knows the guid.
    /// </summary>
    public EntryQuery GetTransferingProject(string fileGuid)
    {
        EntryQuery file = this.sendingEvents.nBBxiS1rrmS(fileGuid);
        if (file == null)
        {
            file = this.receivingEvents.nBBxiS1rrmS(fileGuid);
        }
        return file;
    }

    /// <summary>
    /// Same sending-then-receiving lookup as GetTransferingProject, returning null when neither
    /// side has progress for the guid.
    /// </summary>
    public TransferProgress GetTransferingProgress(string fileGuid)
    {
        TransferProgress progress = this.sendingEvents.veDxiNJCbrY(fileGuid);
        if (progress == null)
        {
            progress = this.receivingEvents.veDxiNJCbrY(fileGuid);
        }
        return progress;
    }

    /// <summary>
    /// Same item as GetTransferingProject, typed as FileItem.
    /// </summary>
    public FileItem GetProject(string fileGuid)
    {
        return this.GetTransferingProject(fileGuid);
    }

    #endregion
}
