/*
 * Maps server tokens to server IDs in an ObjectManager keyed by token, so callers can look up the
 * server ID for a token, drop a token, or read the whole map.
 */
using ESBasic.ObjectManagement.Managers;
using SOLTADEX.Communication.Platform.Core;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Communication.Platform.Platform
{
	public class ServerTokenAssigner : IServerTokenAssigner
	{
		private ObjectManager<string, string> serverTokens = new ObjectManager<string, string>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetServerIDByToken(string sourceServerID, string serverToken)
		{
			string serverID;
			// An unknown token yields null rather than an error; sourceServerID plays no part in
			// the lookup.
			if (!this.serverTokens.Contains(serverToken))
			{
				serverID = null;
			}
			else
			{
				serverID = this.serverTokens.Get(serverToken);
			}
			return serverID;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveToken(string serverToken)
		{
			// Removes only the entry keyed by this token.
			this.serverTokens.Remove(serverToken);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetAllServerTokens()
		{
			// ObjectManager.ObjectDictionary is a copy of the map, so later changes do not show in it.
			return this.serverTokens.ObjectDictionary;
		}
	}
}
