namespace Sending
{
    internal interface IFileSender
    {
        /// <summary>
        /// Offers the file to destID; its packages go once destID accepts. projectID names the transfer.
        /// </summary>
        void BeginSendFile(string destID, string filePath, string comment, out string projectID);
    }
}
