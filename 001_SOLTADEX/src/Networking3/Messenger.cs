namespace Networking3
{
    using SOLTADEX.Communication.Basic;
    using SOLTADEX.Communication.Plus.Application.CustomizeInfo;

    /// <summary>
    /// Sends information and queries over a channel client, to a user or, where no user is named,
    /// to the server. A query blocks until its answer comes back.
    /// </summary>
    internal class Messenger
    {
        private ChannelClient channelClient;

        public Messenger(ChannelClient channelClient)
        {
            this.channelClient = channelClient;
        }

        public void Send(int informationType, byte[] info)
        {
            this.Send(null, informationType, info);
        }

        public void Send(string destUserID, int informationType, byte[] info)
        {
            this.Send(destUserID, informationType, info, true, ActionTypeOnChannelIsBusy.Continue);
        }

        /// <summary>
        /// One TCP channel carries everything, in order: the post flag and the busy action choose
        /// nothing here.
        /// </summary>
        public void Send(string destUserID, int informationType, byte[] info, bool post, ActionTypeOnChannelIsBusy action)
        {
            this.channelClient.SendInformation(destUserID, this.channelClient.GetCustomizeTypes().InformationBySend, 0, informationType, info);
        }

        public byte[] Query(int informationType, byte[] info)
        {
            return this.Query(null, informationType, info);
        }

        public byte[] Query(string destUserID, int informationType, byte[] info)
        {
            BinaryInformationContract query = new BinaryInformationContract();
            query.InformationType = informationType;
            query.Content = info;
            ChannelRequests.Message answer = this.channelClient.Query<BinaryInformationContract>(destUserID, this.channelClient.GetCustomizeTypes().Request, query);
            return this.channelClient.GetContract<BinaryInformationContract>(answer).Content;
        }
    }
}
