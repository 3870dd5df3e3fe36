/*
 * Names a group and, optionally, one member of that group.
 */
namespace SOLTADEX.Communication.Plus.Raid.DynamicGroup
{
    public class GroupNotifyContract
    {
        #region ExampleContract

        public GroupNotifyContract()
        {
        }

        /// <summary>
        /// Sets only the group, so MemberID stays null and readers must allow for that.
        /// </summary>
        public GroupNotifyContract(string grID)
        {
            this.GroupID = grID;
        }

        /// <summary>
        /// Writes the backing fields directly instead of through the setters, which gives the same
        /// result because both setters only assign.
        /// </summary>
        public GroupNotifyContract(string grID,string userID)
        {
            this.groupID = grID;

            this.memberID = userID;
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

        #region MemberID

        string memberID;
        public string MemberID
        {
            get { return memberID; }
            set { memberID = value; }
        }

        #endregion


        
    }
}
