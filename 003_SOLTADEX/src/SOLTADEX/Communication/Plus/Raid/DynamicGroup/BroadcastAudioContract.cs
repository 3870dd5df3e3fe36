/*
 * Carries one broadcast of audio bytes within a group: the broadcaster's ID, the target group's ID
 * and the raw payload.
 */
namespace SOLTADEX.Communication.Plus.Raid.DynamicGroup
{
    public class BroadcastAudioContract
    {
        #region ExampleContract

        /// <summary>
        /// Leaves BroadcasterID, GroupID and Data null until they are set through the properties.
        /// </summary>
        public BroadcastAudioContract()
        {
        }

        public BroadcastAudioContract(string broadcasterID, string groupID, byte[] data)
        { 
            this.BroadcasterID = broadcasterID;

            this.GroupID = groupID;

            this.Data = data;
        }
		#endregion
		#region BroadcasterID

        private string broadcasterID; 
        public string BroadcasterID
        {
            get { return broadcasterID; }
            set { broadcasterID = value; }
        }
		#endregion

        #region GroupID

        private string groupID; 
        public string GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }
		#endregion

        #region Data

        byte[] data;

        /// <summary>
        /// The setter keeps the array reference it is given rather than a copy, so a later change
        /// to that array is seen by every holder of this contract.
        /// </summary>
        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }
        #endregion
    }
}
