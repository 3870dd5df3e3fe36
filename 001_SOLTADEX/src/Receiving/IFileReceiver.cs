namespace Receiving
{
    internal interface IFileReceiver
    {
        /// <summary>
        /// Accepts the offered project and writes its file at savePath.
        /// </summary>
        void BeginReceiveFile(string projectID, string savePath);

        /// <summary>
        /// Stops the project, sent or received, and tells the peer.
        /// </summary>
        void CancelTransfering(string projectID);
    }
}
