namespace Broadcasting
{
    /// <summary>
    /// Sends a reply, as information of the given type, to the user who asked for it; a reply
    /// longer than fragmentSize may go in fragments of that size.
    /// </summary>
    internal interface ResponseSender
    {
        void Send(string userID, int informationType, byte[] blob, int fragmentSize);
    }
}
