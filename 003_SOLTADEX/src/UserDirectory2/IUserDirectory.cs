/*
 * Declares user directory operations, most of which take a string as the first argument. They
 * cover address lookup, banning, kicking, status and port updates, and routing or forwarding
 * through AgileIPE values. The directory also gives the server endpoint and takes P2P address
 * updates.
 */
using System.Net;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Server.UserManagement;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using CounterStatistics;

namespace UserDirectory2
{
	internal interface IUserDirectory
	{
		UserAddressInfo GetAddressInfo(string p0);

		void BanUser(string p0);

		void KickUser(string p0);

		IPEndPoint GetServerEndPoint();

		void UpdateP2PAddress(P2PAddress p0);

		void UpdateStatus(string p0, CounterSet p1);

		void Route(string p0, AgileIPE p1, string p2);

		void Forward(AgileIPE p0, string p1);

		void SetPort(string p0, ushort p1);
	}
}
