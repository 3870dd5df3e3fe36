namespace Statistics2
{
    using SOLTADEX.Communication.Basic;

    internal interface IStatisticsCollector
    {
        void ClearAll();

        void AddUser(string userId, ClientType clientType, string detail);

        /// <summary>
        /// Sizes are ints, and sent and received amounts are reported through separate calls per
        /// user.
        /// </summary>
        void OnMessageSent(string userId, int size);

        void OnMessageReceived(string userId, int size);

        void RemoveUser(string userId, string detail);
    }
}
