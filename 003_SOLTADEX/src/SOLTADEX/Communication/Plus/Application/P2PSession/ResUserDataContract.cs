/*
 * Subclass of UserAddressInfo that adds a constructor filling UserID and P2PAddress in one call.
 * The parameterless constructor leaves both at their defaults.
 */
using SOLTADEX.Communication.Basic.Server.UserManagement;

namespace SOLTADEX.Communication.Plus.Application.P2PSession
{
	public class ResUserDataContract : UserAddressInfo
	{
		public ResUserDataContract()
		{
		}

		public ResUserDataContract(string userID, P2PAddress addr)
		{
			this.UserID = userID;
			this.P2PAddress = addr;
		}
	}
}
