/*
 * Holds one user's ID as a read/write property that starts null and stores any value, empty or
 * null included, unchanged.
 */
using ESBasic;
namespace SOLTADEX.Communication.Plus.Application.Contacts
{
	/// <summary>
	/// 用户联系体
	/// </summary>
	public  class UserContract 
	{
		#region Public Constructor
		/// <summary>
		/// 构造器
		/// </summary>
		public UserContract()
		{
		}
		#endregion Public Constructor
		#region Public Properties

		private string _UserID;
	/// <summary>
		/// 用户ID
		/// </summary>
		public string UserID
		{
			get
			{
				return _UserID;
			}
		set 
            {
		
				this._UserID = value;
			}
		}
		#endregion Public Properties
	}
}
