using SOLTADEX.Communication.Basic;
using SOLTADEX.Packets.Sudp.Enterprise;

namespace Transport2
{
    /// <summary>
    /// The server's own end of its clients' channels, as its handlers use it: the server's file
    /// controller (the server sends and receives files as the user "") and its sender of information.
    /// </summary>
    internal class ClientSession
    {
        private IMessageSender sender;
        private FileTransceiver.FileController fileController;

        public ClientSession(IMessageSender sender)
        {
            this.sender = sender;
            this.fileController = new FileTransceiver.FileController("", message => sender.PostMessage(message, ActionTypeOnChannelIsBusy.Continue));
        }

        public FileTransceiver.FileController GetFileController()
        {
            return this.fileController;
        }

        public ClientSession GetCustomizeController()
        {
            return this;
        }

        public void Send(string userID, int informationType, byte[] data)
        {
            this.sender.Send(userID, informationType, data, true, ActionTypeOnChannelIsBusy.Continue);
        }
    }
}
