namespace Broadcasting2
{
    using ESBasic;
    using SOLTADEX.Communication.Basic;

    internal interface Channel
    {
        event CbGeneric<string, string, int, byte[]> BroadcastReceived;

        bool GroupNotifyEnabled { get; set; }

        bool UseGroupNotifyThread { get; set; }

        /// <summary>
        /// The payload is raw bytes tagged with an int type; the busy action covers an occupied
        /// channel.
        /// </summary>
        void Broadcast(string groupId, int type, byte[] data, ActionTypeOnChannelIsBusy action);
    }
}
