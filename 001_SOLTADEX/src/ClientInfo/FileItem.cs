namespace ClientInfo
{
    /// <summary>
    /// Every member is a getter only, so callers cannot modify an item through this interface.
    /// </summary>
    internal interface FileItem
    {
        string UserName { get; }

        string HostName { get; }

        ulong SessionId { get; }

        string Nickname { get; }

        string Token { get; }

        bool IsOnline { get; }
    }
}
