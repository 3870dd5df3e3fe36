using System;

namespace SOLTADEX.Communication.Plus.Application.FileTransfering
{
    /// <summary>
    /// A file offered (FileMessageTypeRoom.BeginSendFile).
    /// </summary>
    [Serializable]
    public class BeginSendFileContract
    {
        public BeginSendFileContract() { }

        public BeginSendFileContract(string projectID, string originPath, ulong totalSize, string comment)
        {
            this.ProjectID = projectID;
            this.OriginPath = originPath;
            this.TotalSize = totalSize;
            this.Comment = comment;
        }

        public string ProjectID { get; set; }

        public string OriginPath { get; set; }

        public ulong TotalSize { get; set; }

        public string Comment { get; set; }
    }

    /// <summary>
    /// The receiver's answer to an offer (FileMessageTypeRoom.RejectOrAcceptFile).
    /// </summary>
    [Serializable]
    public class RejectOrAcceptFileContract
    {
        public RejectOrAcceptFileContract() { }

        public RejectOrAcceptFileContract(string projectID, bool agree)
        {
            this.ProjectID = projectID;
            this.Agree = agree;
        }

        public string ProjectID { get; set; }

        public bool Agree { get; set; }
    }

    /// <summary>
    /// A transfer stopped by one side (FileMessageTypeRoom.CancelFileSending / CancelFileReceiving).
    /// </summary>
    [Serializable]
    public class CancelFileContract
    {
        public CancelFileContract() { }

        public CancelFileContract(string projectID, bool innerError)
        {
            this.ProjectID = projectID;
            this.InnerError = innerError;
        }

        public string ProjectID { get; set; }

        public bool InnerError { get; set; }
    }

    /// <summary>
    /// The receiver has the whole file (FileMessageTypeRoom.SingleFileRevFinishedNotify).
    /// </summary>
    [Serializable]
    public class SingleFileNotifyContract
    {
        public SingleFileNotifyContract() { }

        public SingleFileNotifyContract(string projectID)
        {
            this.ProjectID = projectID;
        }

        public string ProjectID { get; set; }
    }
}
