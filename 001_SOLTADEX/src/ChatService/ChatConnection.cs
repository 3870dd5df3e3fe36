namespace ChatService
{
    /// <summary>
    /// The server as the chat service sees it: what sends information to its users, and who of
    /// them is logged on (with the event raised when one disconnects).
    /// </summary>
    internal interface ChatConnection
    {
        SOLTADEX.Packets.Sudp.Enterprise.IMessageSender GetServerSender();

        IUserManager GetSessionManagement();
    }
}
