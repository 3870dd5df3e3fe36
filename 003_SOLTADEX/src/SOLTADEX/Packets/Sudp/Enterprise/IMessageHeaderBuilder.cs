namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// A message header that is still being filled before its message is built.
    /// </summary>
    internal interface IMessageHeaderBuilder
    {
        int MessageType { get; set; }

        int MessageID { get; set; }

        string UserID { get; set; }

        string DestUserID { get; set; }
    }
}
