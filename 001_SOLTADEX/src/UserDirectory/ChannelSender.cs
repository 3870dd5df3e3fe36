namespace UserDirectory
{
    using Buffers;
    using SOLTADEX.Communication.Basic;
    using SOLTADEX.Communication.Basic.Server.UserManagement;
    using SOLTADEX.Communication.Plus.Application.P2PSession;
    using System.Net;

    /// <summary>
    /// A per-user address registry keyed by user id; users are added and removed explicitly.
    /// </summary>
    internal interface ChannelSender
    {
        UserAddressInfo GetUserAddress(string userId);

        void AddUser(string userId);

        void RemoveUser(string userId);

        IPEndPoint GetLocalEndPoint();

        void RegisterAddress(P2PAddress address);

        void UpdateUser(string userId, IdListPayload payload);

        void UpdateUserEndPoint(string userId, AgileIPE endPoint, string localAddress);

        void MapEndPointToUser(AgileIPE endPoint, string userId);

        /// <summary>
        /// The port is a ushort, so values run from 0 through 65535.
        /// </summary>
        void SetUserPort(string userId, ushort port);
    }
}
