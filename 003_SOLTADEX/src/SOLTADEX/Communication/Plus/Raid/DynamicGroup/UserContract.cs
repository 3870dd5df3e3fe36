/*
 * Wraps one user identifier as a contract object.
 */
namespace SOLTADEX.Communication.Plus.Raid.DynamicGroup
{
    public class UserContract
    {
        #region ExampleContract

        /// <summary>
        /// UserID is null until it is set through the property.
        /// </summary>
        public UserContract()
        {
        }

        public UserContract(string _userID)
        {
            this.userID = _userID;
        }

		#endregion


        #region UserID

        private string userID;
        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }
		#endregion


    }
}
