namespace UserList
{
    using ESBasic;
    using System.Collections.Generic;

    internal interface ConnectionManager
    {
        int UserCount { get; }

        bool IsUserOnLine(string userId);

        List<string> GetOnlineUserList();

        PeerModels.PeerInfo GetUserProfile(string userId);

        /// <summary>
        /// Narrows the given ids to online ones. The connect and disconnect events each carry two
        /// strings.
        /// </summary>
        List<string> FilterOnlineUsers(IEnumerable<string> userIds);

        event CbGeneric<string, string> UserDisconnected;

        event CbGeneric<string, string> UserConnected;
    }
}
