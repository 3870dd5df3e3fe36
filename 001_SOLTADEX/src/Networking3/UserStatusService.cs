namespace Networking3
{
    using SOLTADEX.Communication.Plus.Application.Basic;

    /// <summary>
    /// Asks the server whether users are online (the basic QueryOnline message).
    /// </summary>
    internal class UserStatusService
    {
        private ChannelClient channelClient;

        public UserStatusService(ChannelClient channelClient)
        {
            this.channelClient = channelClient;
        }

        public bool IsUserOnline(string userID)
        {
            ChannelRequests.Message answer = this.channelClient.Query<QueryOnlineContract>(null, this.channelClient.GetBasicTypes().QueryOnline, new QueryOnlineContract(userID));
            return this.channelClient.GetContract<ResOnlineContract>(answer).Online;
        }
    }
}
