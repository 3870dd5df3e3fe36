/*
 * Carries a group ID and a member ID as one mutable data object, filled either through the
 * two-argument constructor or through its properties.
 */
namespace SOLTADEX.Communication.Plus.Application.Group
{
    public class RecruitOrFireContract
    {
        private string m_groupID;
        public string GroupID
        {
            get { return m_groupID; }
            set { m_groupID = value; }
        }
        private string m_memberID;
        public string MemberID
        {
            get { return m_memberID; }
            set { m_memberID = value; }
        }

        /// <summary>
        /// Leaves both IDs null until the properties are set.
        /// </summary>
        public RecruitOrFireContract() { }

        /// <summary>
        /// Stores both arguments as given, without checking them.
        /// </summary>
        public RecruitOrFireContract(string _groupID, string _memberID)
        {
            this.m_groupID = _groupID;
            this.m_memberID = _memberID;
        }
    }

}
