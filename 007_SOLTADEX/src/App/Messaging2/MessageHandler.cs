namespace App.Messaging2
{
    /// <summary>
    /// Handler that ignores incoming information and answers no query.
    /// </summary>
    internal class MessageHandler : InformationHandling.IInformationHandler
    {
        public MessageHandler()
        {
        }

        /// <summary>
        /// Information messages are accepted and dropped with no side effects.
        /// </summary>
        public void HandleInformation(string curTransactionID, int command, byte[] msgBody)
        {
        }

        public byte[] HandleQuery(string curTransactionID, int command, byte[] msgBody)
        {
            // Null means no reply, for every command.
            return null;
        }
    }
}
