/*
 * A serializable pairing of a user ID with its P2PAddress, kept in private backing fields. The
 * properties read and write those fields with no validation. ResUserDataContract derives from this
 * type to add an initializing constructor.
 */
using System;
using SOLTADEX.Communication.Basic.Server.UserManagement;

namespace SOLTADEX.Communication.Plus.Application.P2PSession
{
	[Serializable]
	public class UserAddressInfo
	{
		private string userID;

		private P2PAddress p2PAddress;

		public UserAddressInfo()
		{
		}

		public string UserID
		{
			get
			{
				return this.userID;
			}
			set
			{
				this.userID = value;
			}
		}

		public P2PAddress P2PAddress
		{
			get
			{
				return this.p2PAddress;
			}
			set
			{
				this.p2PAddress = value;
			}
		}
	}
}
