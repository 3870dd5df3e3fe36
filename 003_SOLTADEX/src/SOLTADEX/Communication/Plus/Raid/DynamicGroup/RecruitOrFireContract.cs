/*
 * Pairs a group ID with one member ID.
 */
namespace SOLTADEX.Communication.Plus.Raid.DynamicGroup
{
    public class RecruitOrFireContract
    {
        #region ExampleContract

        /// <summary>
        /// Both IDs stay null until they are set.
        /// </summary>
        public RecruitOrFireContract()
        {
        }

        /// <summary>
        /// The group goes through its field and the member through its property; both paths only
        /// store the string, so the outcome is the same.
        /// </summary>
        public RecruitOrFireContract(string _groupID, string _memberID)
        {
            this.groupID = _groupID;

           
            this.MemberID = _memberID;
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
