/*
 * Holds the contact list returned for a contacts request; the constructor keeps the caller's list
 * itself, so later changes to that list show through UserList.
 */
using System.Collections.Generic;
using ESBasic;
namespace SOLTADEX.Communication.Plus.Application.Contacts
{
	/// <summary>
	/// 返回联系体
	/// </summary>
	public  class ResContactsContract 
	{
		#region Public Constructor
		/// <summary>
		/// 构造器
		/// </summary>
        public ResContactsContract( List<string> users )
		{
			_UserList = new List<string>();
			// Assignment stores a reference, not a copy; passing null leaves UserList null.
			_UserList = users;
		}
		#endregion Public Constructor
		#region Public Properties

		private List<string> _UserList;
	/// <summary>
		/// 联系人列表
		/// </summary>
		public  List<string> UserList
		{
			get
			{
				return _UserList;
			}
		set 
            {
		
				this._UserList = value;
			}
		}
		#endregion Public Properties
	}
}
