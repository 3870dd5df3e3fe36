using System.Collections.Generic;

namespace SOLTADEX.Communication.Platform.Platform
{
	/// <summary>
	/// Maps server tokens to server IDs; the members are those ServerUserRouter calls.
	/// </summary>
	public interface IServerTokenAssigner
	{
		string GetServerIDByToken(string sourceServerID, string serverToken);

		void RemoveToken(string serverToken);

		Dictionary<string, string> GetAllServerTokens();
	}
}
