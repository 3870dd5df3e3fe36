/*
 * Carries one group ID as a settable property; the parameterless constructor leaves it null, the
 * other sets it directly.
 */
namespace SOLTADEX.Communication.Plus.Application.Group
{
    public class GroupContract
    {
        private string groupID;
        public string GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }

        public GroupContract()
        {
        }

        public GroupContract(string _groupID)
        {
            groupID = _groupID;
        }

    }
}
