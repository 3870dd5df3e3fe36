/*
 * Holds a contacts request as two plain read/write properties: a flag asking for online users
 * only, and a reserved Tag string, neither checked on set.
 */
using ESBasic;
namespace SOLTADEX.Communication.Plus.Application.Contacts
{
	/// <summary>
	/// 请求联系体
	/// </summary>
	public  class ReqContactsContract 
	{
		#region Public Constructor
		/// <summary>
		/// 构造器
		/// </summary>
		public ReqContactsContract()
		{
		}
		#endregion Public Constructor
		#region Public Properties

		/// <summary>
		/// Defaults to false, and Tag to null, until a caller sets them.
		/// </summary>
		private bool _JustOnline;
	/// <summary>
		/// 只取在线用户
		/// </summary>
		public bool JustOnline
		{
			get
			{
				return _JustOnline;
			}
		set 
            {
		
				this._JustOnline = value;
			}
		}

		private string _Tag;
	/// <summary>
		/// 保留
		/// </summary>
		public string Tag
		{
			get
			{
				return _Tag;
			}
		set 
            {
		
				this._Tag = value;
			}
		}
		#endregion Public Properties
	}
}
