namespace FileSending
{
    using System.IO;

    internal interface IFileTransferSession : ahjV6DT3meDtWkDGXMg.ITransferNotifier, FileTransferManagement.TreiJ7Tz2LqwfIRtc9N
    {
        bool IsSending { get; set; }

        void SendFileStream(string targetId, string fileName, Stream stream);

        void SendFile(string targetId, string fileName, string filePath);

        /// <summary>
        /// Accept and reject both take the sender id and the file id that identify an offer.
        /// </summary>
        void AcceptFile(string senderId, string fileId);

        void RejectFile2(string senderId, string fileId);
    }
}
