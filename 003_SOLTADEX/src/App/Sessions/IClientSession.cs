/*
 * Contract for a client session: logon, lookups of user IDs with sessions, their endpoints and
 * positions, kicking users and disconnecting, plus events for being pushed or kicked out.
 */
using ESBasic;
using SOLTADEX.Communication.Plus.Application.Basic;
using System.Collections.Generic;
using System.Net;

namespace App.Sessions
{
	internal interface IClientSession
	{
		event CbGeneric BeingPushedOut;

		event CbGeneric BeingKickedOut;

		LogonResponse Logon(string userId, string password); //登录

		IPEndPoint GetLocalEndPoint();

		IPEndPoint GetEndPoint(string userId); //得到用户的IP

		List<string> GetSessionIds(); //uid列表

		bool HasSession(string userId); //是否在线

		int GetSessionCount();

		int GetSessionIndex(string userId);

		int GetSessionOrdinal(string userId);

		void Kick(string userId);

		void Disconnect();
	}
}
