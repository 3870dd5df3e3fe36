/*
 * Adds, removes and clears users, and records sent and received messages by a string and an
 * integer.
 */
using SOLTADEX.Communication.Basic;

namespace UserRegistry2
{
	internal interface ServerOptions
	{
		void ClearAll();

		void AddUser(string p0, ClientType p1, string p2);

		void OnMessageSent(string p0, int p1);

		void OnMessageReceived(string p0, int p1);

		void RemoveUser(string p0, string p1);
	}
}
