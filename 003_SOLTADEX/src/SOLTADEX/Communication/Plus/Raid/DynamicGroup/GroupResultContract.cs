/*
 * Holds a single integer result value.
 */
namespace SOLTADEX.Communication.Plus.Raid.DynamicGroup
{
    public class GroupResultContract
    {
        #region GroupResultContract

        /// <summary>
        /// With this constructor Result stays 0, so an unset result looks the same as an explicit
        /// 0.
        /// </summary>
        public GroupResultContract()
        {
        }

        public GroupResultContract(int _result)
        {
            this.result = _result;
        }

		#endregion
		#region Result

        private int result;
        public int Result
        {
            get { return result; }
            set { result = value; }
        }
		#endregion


        
    }
}
