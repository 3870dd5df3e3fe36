/*
 * Turns incoming file-transfer messages into calls on the receiving side, the sending side and the
 * event notifier, depending on the message type. Callers inject the collaborators one by one
 * through the setters, and all of them must be set before CanProcess or ProcessMessage2 is called,
 * because neither method checks its fields for null. CanProcess reports whether a message type
 * belongs to this processor's type set. ProcessMessage2 parses the typed contract out of the
 * message body and routes it to the matching collaborator.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using SOLTADEX.Communication.Plus.Application.FileTransfering;
using SOLTADEX.Communication.Plus.FileTransceiver;
using ESBasic;
using ESBasic.Helpers;

namespace FileTransferHandling
{
    internal abstract class FileMessageProcessor
    {
        /// <summary>
        /// Holds the message type codes that this processor handles and compares against; set by
        /// SetMessageTypes.
        /// </summary>
        protected FileMessageTypeRoom MessageTypes;
        protected Transport5.ContractDispatcher Parser;
        protected FileReceiver Receiver;
        protected SendingEvents Controller;
        private FileTransferBase Notifier;

        public void SetMessageTypes(FileMessageTypeRoom messageTypes)
        {
            MessageTypes = messageTypes;
        }
        public void SetParser(Transport5.ContractDispatcher parser)
        {
            Parser = parser;
        }
        public void SetReceiver(FileReceiver receiver)
        {
            Receiver = receiver;
        }
        public void SetController(SendingEvents controller)
        {
            Controller = controller;
        }
        public void SetNotifier(FileTransferBase notifier)
        {
            Notifier = notifier;
        }

        /// <summary>
        /// Returns false for any type code outside MessageTypes, so a caller can skip messages that
        /// ProcessMessage2 would otherwise ignore silently.
        /// </summary>
        public bool CanProcess(int messageType)
        {
            return MessageTypes.Contains(messageType);
        }
        /// <summary>
        /// Returns null on every path, including for unknown project IDs and for unrecognised
        /// message types, so callers get no reply message from it.
        /// </summary>
        protected ChannelRequests.Message ProcessMessage2(ChannelRequests.Message message)
        {
            if (message.Header.MessageType == MessageTypes.BeginSendFile)
            {
                BeginSendFileContract contract = Parser.ParseContract<BeginSendFileContract>(message);
                // The header's DestUserID and UserID are stored on the project, so it records both
                // the local user and the peer that sent the request.
                EntryQuery project = new EntryQuery(contract.ProjectID, contract.IsFolder, contract.OriginPath, contract.LastUpdateTime, message.Header.DestUserID, message.Header.UserID, contract.TotalSize, false, contract.Comment);
                // PrepareReceiving runs before the project is queued and announced, so the cache
                // entry it returns can be handed to the file-request event.
                CacheModels.CacheEntry entry = Receiver.PrepareReceiving(project);
                Receiver.AddPendingProject(project);
                // Only the file name, without its path, is passed to the event, together with the
                // size, the entry and the sender's comment.
                Notifier.RaiseFileRequestAsync(contract.ProjectID, message.Header.UserID, FileHelper.GetFileNameNoPath(contract.OriginPath), contract.TotalSize, entry, contract.Comment);
            }
            else if (message.Header.MessageType == MessageTypes.RejectOrAcceptFile)
            {
                RejectOrAcceptFileContract contract = Parser.ParseContract<RejectOrAcceptFileContract>(message);
                EntryQuery project = Controller.GetProject(contract.ProjectID);
                // A reply for a project the controller does not know about is dropped without any
                // action.
                if (project == null)
                {
                    return null;
                }
                // The reject cause is stored before the response event fires, so handlers of that
                // event can read it from the project.
                project.SetRejectCause(contract.RejectCause);
                Notifier.RaiseFileResponseAsync(project, contract.Agree);
                if (contract.Agree)
                {
                    // The start time and the accepted flag are set before StartSending, so they
                    // are already in place once sending begins; the resume counts from the reply
                    // are passed through to StartSending.
                    project.SetStartTime(DateTime.Now);
                    project.SetAccepted(true);
                    Controller.StartSending(contract.ProjectID, contract.ReceivedCount, contract.DisrupttedFileRelativePath, contract.DisrupttedFileReceivedCount);
                }
                else
                {
                    // A refusal cancels the local send with the RejectAccepting reason and no
                    // cause text.
                    Controller.CancelSending(contract.ProjectID, FileTransDisrupttedType.RejectAccepting, null);
                }
            }
            else if (message.Header.MessageType == MessageTypes.FilePackageData)
            {
                FilePackage package = Parser.ParseContract<FilePackage>(message);
                Receiver.HandleFilePackage(message.Header.UserID, package);
            }
            else if (message.Header.MessageType == MessageTypes.CancelFileSending)
            {
                CancelFileContract contract = Parser.ParseContract<CancelFileContract>(message);
                // The peer stopped its sending, so the local receive is cancelled: InnerError true
                // gives DestInnerError, false gives DestCancel.
                FileTransDisrupttedType disrupttedType = contract.InnerError ? FileTransDisrupttedType.DestInnerError : FileTransDisrupttedType.DestCancel;
                Receiver.CancelReceiving(contract.ProjectID, disrupttedType, contract.Cause);
            }
            else if (message.Header.MessageType == MessageTypes.CancelFileReceiving)
            {
                // The mirror case: the peer stopped its receiving, so the local send is cancelled
                // with the same InnerError mapping.
                CancelFileContract contract = Parser.ParseContract<CancelFileContract>(message);
                FileTransDisrupttedType disrupttedType = contract.InnerError ? FileTransDisrupttedType.DestInnerError : FileTransDisrupttedType.DestCancel;
                Controller.CancelSending(contract.ProjectID, disrupttedType, contract.Cause);
            }
            else if (message.Header.MessageType == MessageTypes.SingleFileRevFinishedNotify)
            {
                SingleFileNotifyContract contract = Parser.ParseContract<SingleFileNotifyContract>(message);
                Controller.OnSingleFileReceived(contract.ProjectID);
            }
            return null;
        }
    }
}
