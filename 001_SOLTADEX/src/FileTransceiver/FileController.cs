using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ChannelRequests;
using ESBasic;
using Events;
using FileTransferEvents;
using Identifiers;
using Messages;
using Protocol2;
using SOLTADEX.Communication.Plus.Application.FileTransfering;
using SOLTADEX.Communication.Plus.FileTransceiver;
using SOLTADEX.Packets.Sudp.Enterprise;

namespace FileTransceiver
{
    /// <summary>
    /// Sends and receives files over a channel, one project per file, with the FileMessageTypeRoom
    /// messages: the sender offers the file (BeginSendFile), the receiver accepts or refuses it
    /// (RejectOrAcceptFile), the sender then sends the file in FilePackages (FilePackageData), and
    /// the receiver, once it has every byte, tells the sender (SingleFileRevFinishedNotify). Either
    /// side may stop a project (CancelFileSending / CancelFileReceiving). Each message goes out
    /// through post; the channel hands each one that comes in to HandleMessage.
    /// </summary>
    internal class FileController : Sending.IFileSender, Receiving.IFileReceiver, App.Files.IFileSender
    {
        private const int PackageSize = 16 * 1024;
        private string localID;
        private CbGeneric<Message> post;
        private FileMessageTypeRoom messageTypes = new FileMessageTypeRoom();
        private MessageBuilder messageBuilder = new MessageBuilder();
        private Dictionary<string, FileTaskInfo> projects = new Dictionary<string, FileTaskInfo>();

        public FileController(string localID, CbGeneric<Message> post)
        {
            this.localID = localID;
            this.post = post;
            this.messageTypes.Initialize();
            this.FileSendingEvents = new FileTransferNotifier();
            this.FileReceivingEvents = new FileTransferNotifier();
        }

        public event FileRequestHandler FileRequestReceived;

        public event CbGeneric<FileTaskInfo, bool> FileResponseReceived;

        public FileTransferNotifier FileSendingEvents { get; private set; }

        public FileTransferNotifier FileReceivingEvents { get; private set; }

        public bool CanProcess(int messageType)
        {
            return this.messageTypes.Contains(messageType);
        }

        public FileTaskInfo GetTransferingProject(string projectID)
        {
            lock (this.projects)
            {
                FileTaskInfo task;
                this.projects.TryGetValue(projectID, out task);
                return task;
            }
        }

        public void BeginSendFile(string destID, string filePath, string comment, out string projectID)
        {
            FileInfo info = new FileInfo(filePath);
            ulong totalSize = (ulong)info.Length;
            projectID = IdGenerator.MakeUnique(this.localID);
            FileTaskInfo task = new FileTaskInfo(projectID, info.FullName, destID, totalSize, true, comment);
            lock (this.projects)
            {
                this.projects[projectID] = task;
            }
            this.Send(destID, this.messageTypes.BeginSendFile, new BeginSendFileContract(projectID, info.FullName, totalSize, comment));
        }

        public void BeginReceiveFile(string projectID, string savePath)
        {
            FileTaskInfo task = this.GetTransferingProject(projectID);
            if (task != null)
            {
                this.BeginReceiveFile(task.PeerID, projectID, savePath);
            }
        }

        /// <summary>
        /// Accepts the offer, answering through senderID, and writes the file at savePath.
        /// </summary>
        public void BeginReceiveFile(string senderID, string projectID, string savePath)
        {
            FileTaskInfo task = this.GetTransferingProject(projectID);
            if (task == null)
            {
                return;
            }
            task.PeerID = senderID;
            task.SetFilePath(savePath);
            task.Stream = new FileStream(savePath, FileMode.Create, FileAccess.Write);
            this.Send(senderID, this.messageTypes.RejectOrAcceptFile, new RejectOrAcceptFileContract(projectID, true));
            this.FileReceivingEvents.OnFileTransStarted(task);
            if (task.TotalSize == 0)
            {
                this.OnPackageReceived(task, new byte[0]);
            }
        }

        /// <summary>
        /// Refuses an offer or stops a file being received, and tells destID.
        /// </summary>
        public void CancelReceiving(string destID, string projectID)
        {
            FileTaskInfo task = this.GetTransferingProject(projectID);
            if (task == null)
            {
                return;
            }
            this.Send(destID, this.messageTypes.CancelFileReceiving, new CancelFileContract(projectID, false));
            this.Disrupt(task, FileTransDisrupttedType.ActiveCancel);
        }

        public void CancelTransfering(string projectID)
        {
            FileTaskInfo task = this.GetTransferingProject(projectID);
            if (task == null)
            {
                return;
            }
            if (!task.IsSender())
            {
                this.CancelReceiving(task.PeerID, projectID);
                return;
            }
            this.Send(task.PeerID, this.messageTypes.CancelFileSending, new CancelFileContract(projectID, false));
            this.Disrupt(task, FileTransDisrupttedType.ActiveCancel);
        }

        public void SendFilePackage(string destUserID, FilePackage package)
        {
            this.Send(destUserID, this.messageTypes.FilePackageData, package);
        }

        public void HandleMessage(Message message)
        {
            int type = message.Header.MessageType;
            string sourceID = message.Header.UserID;
            if (type == this.messageTypes.BeginSendFile)
            {
                BeginSendFileContract offer = this.messageBuilder.GetContractFromPacket<BeginSendFileContract>(message);
                string fileName = ESBasic.Helpers.FileHelper.GetFileNameNoPath(offer.OriginPath);
                lock (this.projects)
                {
                    this.projects[offer.ProjectID] = new FileTaskInfo(offer.ProjectID, fileName, sourceID, offer.TotalSize, false, offer.Comment);
                }
                // Raised off the channel's reader, so a handler may answer at once.
                Task.Run(() => { if (this.FileRequestReceived != null) { this.FileRequestReceived(offer.ProjectID, sourceID, fileName, offer.TotalSize, FileRequestKind.New, offer.Comment); } });
                return;
            }

            if (type == this.messageTypes.FilePackageData)
            {
                FilePackage package = this.messageBuilder.GetContractFromPacket<FilePackage>(message);
                FileTaskInfo task = this.GetTransferingProject(package.ProjectID);
                if (task != null && !task.IsSender() && task.Stream != null)
                {
                    this.OnPackageReceived(task, package.Data);
                }
                return;
            }

            string projectID = type == this.messageTypes.RejectOrAcceptFile ? this.messageBuilder.GetContractFromPacket<RejectOrAcceptFileContract>(message).ProjectID
                : type == this.messageTypes.SingleFileRevFinishedNotify ? this.messageBuilder.GetContractFromPacket<SingleFileNotifyContract>(message).ProjectID
                : this.messageBuilder.GetContractFromPacket<CancelFileContract>(message).ProjectID;
            FileTaskInfo project = this.GetTransferingProject(projectID);
            if (project == null)
            {
                return;
            }

            if (type == this.messageTypes.RejectOrAcceptFile)
            {
                bool agree = this.messageBuilder.GetContractFromPacket<RejectOrAcceptFileContract>(message).Agree;
                Task.Run(() => { if (this.FileResponseReceived != null) { this.FileResponseReceived(project, agree); } });
                if (!agree)
                {
                    this.Disrupt(project, FileTransDisrupttedType.RejectAccepting);
                    return;
                }
                this.FileSendingEvents.OnFileTransStarted(project);
                Task.Run(() => this.SendPackages(project));
                return;
            }

            if (type == this.messageTypes.SingleFileRevFinishedNotify)
            {
                this.Remove(project);
                this.FileSendingEvents.OnFileTransCompleted(project);
                return;
            }

            // A cancel from the peer.
            bool innerError = this.messageBuilder.GetContractFromPacket<CancelFileContract>(message).InnerError;
            this.Disrupt(project, innerError ? FileTransDisrupttedType.DestInnerError : FileTransDisrupttedType.DestCancel);
        }

        private void SendPackages(FileTaskInfo task)
        {
            try
            {
                using (FileStream stream = new FileStream(task.GetFilePath(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    byte index = 0;
                    byte[] buffer = new byte[PackageSize];
                    int count;
                    while (!task.Canceled && (count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        byte[] data = new byte[count];
                        Buffer.BlockCopy(buffer, 0, data, 0, count);
                        FilePackage package = new FilePackage();
                        package.ProjectID = task.GetMessageID();
                        package.Index = index++;
                        package.Data = data;
                        package.PackageType = PackageType.FileTransferingPackage;
                        task.TransferedSize += (ulong)count;
                        // Raised before the package goes: once the receiver has the last one, the
                        // project is forgotten.
                        this.FileSendingEvents.OnFileTransProgress(task.GetMessageID(), task.TotalSize, task.TransferedSize);
                        this.SendFilePackage(task.PeerID, package);
                    }
                }
            }
            catch (Exception)
            {
                if (!task.Canceled)
                {
                    this.Send(task.PeerID, this.messageTypes.CancelFileSending, new CancelFileContract(task.GetMessageID(), true));
                    this.Disrupt(task, FileTransDisrupttedType.InnerError);
                }
            }
        }

        private void OnPackageReceived(FileTaskInfo task, byte[] data)
        {
            try
            {
                task.Stream.Write(data, 0, data.Length);
            }
            catch (Exception)
            {
                this.Send(task.PeerID, this.messageTypes.CancelFileReceiving, new CancelFileContract(task.GetMessageID(), true));
                this.Disrupt(task, FileTransDisrupttedType.InnerError);
                return;
            }
            task.TransferedSize += (ulong)data.Length;
            this.FileReceivingEvents.OnFileTransProgress(task.GetMessageID(), task.TotalSize, task.TransferedSize);
            if (task.TransferedSize < task.TotalSize)
            {
                return;
            }
            this.Remove(task);
            this.Send(task.PeerID, this.messageTypes.SingleFileRevFinishedNotify, new SingleFileNotifyContract(task.GetMessageID()));
            this.FileReceivingEvents.OnFileTransCompleted(task);
        }

        private void Disrupt(FileTaskInfo task, FileTransDisrupttedType type)
        {
            task.Canceled = true;
            this.Remove(task);
            (task.IsSender() ? this.FileSendingEvents : this.FileReceivingEvents).OnFileTransDisruptted(task, type);
        }

        /// <summary>
        /// Forgets the project and closes the file it was writing.
        /// </summary>
        private void Remove(FileTaskInfo task)
        {
            lock (this.projects)
            {
                this.projects.Remove(task.GetMessageID());
            }
            if (task.Stream != null)
            {
                task.Stream.Close();
            }
        }

        private void Send<T>(string destID, int messageType, T contract)
        {
            this.post(this.messageBuilder.BuildPacketWithContract<T>(new MessageHeader(messageType, 0, this.localID, destID ?? ""), contract));
        }
    }
}
