/*
 * Wraps a single group identifier so it can be passed around as one contract object.
 */
namespace SOLTADEX.Communication.Plus.Raid.DynamicGroup
{
    public class GroupContract
    {
        #region ExampleContract

        /// <summary>
        /// GroupID stays null unless the setter is called later.
        /// </summary>
        public GroupContract()
        {
        }

        public GroupContract(string _groupID)
        {
            this.groupID = _groupID;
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


    }
}
