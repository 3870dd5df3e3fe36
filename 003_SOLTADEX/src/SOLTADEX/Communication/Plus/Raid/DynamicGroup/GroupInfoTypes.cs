namespace SOLTADEX.Communication.Plus.Raid.DynamicGroup
{
    using SOLTADEX.Communication.Plus.Application.CustomizeInfo;

    /// <summary>
    /// The information types of the group chat client: joining, recruiting, firing, quitting and
    /// destroying a group, its members, and the three broadcasts the server relays.
    /// </summary>
    public class GroupInfoTypes : BaseInformationTypes
    {
        /// <summary>
        /// The first code, which the client and the server both count from; past SOLTADEXInfoTypes' codes.
        /// </summary>
        internal const int StartKey = 100;

        /// <summary>
        /// Codes are consecutive ints from startKey, in the order the properties are declared.
        /// </summary>
        public GroupInfoTypes(int startKey)
        {
            this.Join = startKey;
            this.Recruit = startKey + 1;
            this.Fire = startKey + 2;
            this.QuitGroup = startKey + 3;
            this.DestroyGroup = startKey + 4;
            this.GetGroupMembers = startKey + 5;
            this.BroadcastByServer = startKey + 6;
            this.BroadcastBlobByServer = startKey + 7;
            this.BroadcastAudioByServer = startKey + 8;
        }

        public int Join { get; set; }

        public int Recruit { get; set; }

        public int Fire { get; set; }

        public int QuitGroup { get; set; }

        public int DestroyGroup { get; set; }

        public int GetGroupMembers { get; set; }

        public int BroadcastByServer { get; set; }

        public int BroadcastBlobByServer { get; set; }

        public int BroadcastAudioByServer { get; set; }
    }
}
