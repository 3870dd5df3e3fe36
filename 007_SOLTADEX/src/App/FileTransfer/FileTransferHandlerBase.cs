/*
 * Routes each incoming file-transfer message to the component that handles it, choosing by its
 * header type code. Each branch parses the message body with Serializer.ParseBody into a contract
 * type. It then calls FileSender, ProjectManager or the file receiver. The Set methods fill the
 * shared fields, and they must all be called before CanProcess or ProcessMessage2, which use these
 * fields with no null checks. Both the sending side (accept, reject, cancel, per-file completion)
 * and the receiving side (begin, data packages, cancel) pass through the same dispatcher.
 */
using System;

using ESBasic;

using SOLTADEX.Communication.Plus.Application.FileTransfering;
using SOLTADEX.Communication.Plus.FileTransceiver;

namespace App.FileTransfer
{
    abstract class FileTransferHandlerBase
    {
        private int reserved;

        /// <summary>
        /// Turns message bodies into the contract type that each branch expects.
        /// </summary>
        protected ChannelBase Serializer;
        protected IFileSender FileSender;

        /// <summary>
        /// Holds the type codes that every comparison in CanProcess and ProcessMessage2 is made
        /// against.
        /// </summary>
        protected FileMessageTypeRoom MessageTypes;
        /// <summary>
        /// Used only to raise the asynchronous file request and file response notifications.
        /// </summary>
        private IFileReceiver fileReceiver;

        protected IProjectManager ProjectManager;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        public void SetMessageTypes(FileMessageTypeRoom messageTypes)
        {
            this.MessageTypes = messageTypes;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        public void SetSerializer(ChannelBase serializer)
        {
            this.Serializer = serializer;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        public void SetFileSender(IFileSender fileSender)
        {
            this.FileSender = fileSender;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        public void SetProjectManager(IProjectManager projectManager)
        {
            this.ProjectManager = projectManager;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        public void SetFileReceiver(IFileReceiver receiver)
        {
            this.fileReceiver = receiver;
        }



        /// <summary>
        /// Returns true when the code is one that MessageTypes holds. If SetMessageTypes was not
        /// called first, the call throws a NullReferenceException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanProcess(int messageType)
        {
            return MessageTypes.Contains(messageType);
        }


        /// <summary>
        /// Tests the type codes in order and handles only the first one that matches. Every return
        /// is null, so callers get no reply message from any branch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected Message ProcessMessage2(Message message)
        {
            // An offer to send a file or folder to this side. A FileTaskInfo is built from the
            // contract, with header DestUserID and UserID as the two parties.
            if (message.Header.MessageType == MessageTypes.BeginSendFile)
            {
                BeginSendFileContract beginSendFileContract = Serializer.ParseBody<BeginSendFileContract>(message);
                FileTaskInfo taskInfo = new FileTaskInfo(beginSendFileContract.ProjectID, beginSendFileContract.IsFolder, beginSendFileContract.OriginPath,
                    beginSendFileContract.LastUpdateTime, message.Header.DestUserID, message.Header.UserID, beginSendFileContract.TotalSize, false, beginSendFileContract.Comment);
                // The request kind is worked out before the task is added as pending. Listeners
                // then get both the kind and the file name taken from OriginPath, not the full
                // path.
                FileRequestKind requestKind = FileSender.PrepareReceiving(taskInfo);
                FileSender.AddPendingProject(taskInfo);


                this.fileReceiver.RaiseFileRequestAsync(beginSendFileContract.ProjectID, message.Header.UserID, ESBasic.Helpers.FileHelper.GetFileNameNoPath(beginSendFileContract.OriginPath),
                    beginSendFileContract.TotalSize, requestKind, beginSendFileContract.Comment);
                return null;
            }

            if (message.Header.MessageType == MessageTypes.RejectOrAcceptFile)
            {
                RejectOrAcceptFileContract rejectOrAcceptFileContract = Serializer.ParseBody<RejectOrAcceptFileContract>(message);
                FileTaskInfo taskInfo = this.ProjectManager.GetProject(rejectOrAcceptFileContract.ProjectID);
                // A response for a project ID that ProjectManager does not know is dropped without
                // any notice.
                if (taskInfo != null)
                {
                    // The reject cause is stored on the task before the response is raised, so
                    // handlers of that event can read it.
                    taskInfo.SetRejectCause(rejectOrAcceptFileContract.RejectCause);
                    this.fileReceiver.RaiseFileResponseAsync(taskInfo, rejectOrAcceptFileContract.Agree);
                    if (!rejectOrAcceptFileContract.Agree)//拒绝接收
                    {
                        // A rejection ends the local sending with RejectAccepting as the reason.
                        this.ProjectManager.CancelSending(rejectOrAcceptFileContract.ProjectID, FileTransDisrupttedType.RejectAccepting, null);
                    }
                    else//同意接受
                    {
                        // The start time and the flag are set before resuming, so the transfer is
                        // marked as started when StartSending runs.
                        taskInfo.SetStartTime(System.DateTime.Now);
                        taskInfo.SetAccepted(true);
                        // Passes on the counts and the partly received file path that the receiver
                        // reported along with its acceptance.
                        this.ProjectManager.StartSending(rejectOrAcceptFileContract.ProjectID, rejectOrAcceptFileContract.ReceivedCount,
                                                            rejectOrAcceptFileContract.DisrupttedFileRelativePath,
                                                            rejectOrAcceptFileContract.DisrupttedFileReceivedCount);
                    }
                }
                return null;
            }

            if (message.Header.MessageType == MessageTypes.FilePackageData)
            {
                FilePackage package = Serializer.ParseBody<FilePackage>(message);
                // Each data package is handed on together with the sender's user ID from the
                // header.
                this.FileSender.HandleFilePackage(message.Header.UserID, package);
                return null;
            }

            // The other side stopped sending, so this side cancels its receiving. InnerError maps
            // to DestInnerError and anything else to DestCancel.
            if ((message.Header.MessageType == MessageTypes.CancelFileSending))
            {
                CancelFileContract fileContract = Serializer.ParseBody<CancelFileContract>(message);
                FileTransDisrupttedType disrupttedType = (fileContract.InnerError) ? FileTransDisrupttedType.DestInnerError : FileTransDisrupttedType.DestCancel;
                this.FileSender.CancelReceiving(fileContract.ProjectID, disrupttedType, fileContract.Cause);
                return null;
            }

            // The mirror case: the other side stopped receiving, so ProjectManager cancels the
            // local sending, using the same mapping of InnerError.
            if ((message.Header.MessageType == MessageTypes.CancelFileReceiving))
            {
                CancelFileContract fileContract = Serializer.ParseBody<CancelFileContract>(message);
                FileTransDisrupttedType disrupttedType = (fileContract.InnerError)? FileTransDisrupttedType.DestInnerError: FileTransDisrupttedType.DestCancel;
                this.ProjectManager.CancelSending(fileContract.ProjectID, disrupttedType, fileContract.Cause);
                return null;
            }

            if ((message.Header.MessageType == MessageTypes.SingleFileRevFinishedNotify))
            {
                SingleFileNotifyContract fileNotifyContract = Serializer.ParseBody<SingleFileNotifyContract>(message);
                // Tells ProjectManager that the other side has finished receiving one file of the
                // project.
                this.ProjectManager.OnSingleFileReceived(fileNotifyContract.ProjectID);
                return null;
            }

            // Message types that no branch matches are ignored and also give null.
            return null;
        }
    }
}
