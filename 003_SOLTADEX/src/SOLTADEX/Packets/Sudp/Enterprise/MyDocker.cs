namespace SOLTADEX.Packets.Sudp.Enterprise
{
    /// <summary>
    /// The online check of the server that runs in this process; the server sets it when it starts.
    /// </summary>
    internal static class MyDocker
    {
        public static FriendFilter Instance { get; set; }
    }
}
