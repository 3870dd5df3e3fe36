/*
 * Declares the contract of a peer connection that hands out clients and messages. Most settings
 * come as getter and setter method pairs: client limit, connection count, priority, backlog,
 * security, compression, anonymous access and verbosity. RetryCount, ThreadCount and IsBound have
 * only a getter, and Monitor and Protocol have only a setter. The running flag and buffer size use
 * different names for getter and setter (IsRunning2 and IsRunning, BufferSize2 and BufferSize), so
 * callers must use each name as it stands. Clients are registered and disconnected by IPEndPoint.
 * Events report binding, connects, disconnects, count changes, received messages and cross-server
 * messages.
 */
using ESBasic;
using SOLTADEX.Communication.Basic;
using Connectivity;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using Routing.Peers;
using PeerAddressing;
using ConnectionMetrics;
using ClientConnections;
using RequestHeaders;
using Connections.Engine;
using Messaging4;

namespace ConnectionManagement
{
	internal interface UserQuery : IPeerConnection, ChannelDescriptor, IDisposable
	{
		[SpecialName]
		void Monitor(IPeerRouter p0);

		[SpecialName]
		int MaxClients();

		[SpecialName]
		void MaxClients(int p0);

		[SpecialName]
		int RetryCount();

		[SpecialName]
		int ConnectionCount();

		[SpecialName]
		void ConnectionCount(int p0);

		[SpecialName]
		bool IsRunning2();

		[SpecialName]
		void IsRunning(bool p0);

		[SpecialName]
		int ThreadCount();

		[SpecialName]
		int BufferSize2();

		[SpecialName]
		void BufferSize(int p0);

		[SpecialName]
		bool Priority();

		[SpecialName]
		void Priority(bool p0);

		[SpecialName]
		int Backlog();

		[SpecialName]
		void Backlog(int p0);

		[SpecialName]
		bool IsSecure();

		[SpecialName]
		void IsSecure(bool p0);

		[SpecialName]
		bool IsBound();

		[SpecialName]
		bool Compression();

		[SpecialName]
		void Compression(bool p0);

		[SpecialName]
		bool AllowAnonymous();

		[SpecialName]
		void AllowAnonymous(bool p0);

		[SpecialName]
		bool Verbose();

		[SpecialName]
		void Verbose(bool p0);

		[SpecialName]
		void Protocol(PeerAddress p0);

		void Register(IPEndPoint p0, IClientConnection p1);

		void Start();

		void Disconnect(IPEndPoint p0);

		void Disconnect(IPEndPoint p0, string p1);

		/// <summary>
		/// The result is declared nullable, so callers must handle the case where no entry matches
		/// the endpoint.
		/// </summary>
		RequestHeader? FindConnection(IPEndPoint p0);

		IList<IPEndPoint> GetConnections();

		ConnectionStatistics GetStatistics();

		ProcessedMessage Resolve(ProcessedMessage p0);

		event CbGeneric<IPEndPoint, string, ClientType> ConnectionBound;

		event CbGeneric<IPEndPoint, IClientConnection> SomeOneDisconnected;

		event CbGeneric<IPEndPoint> SomeOneConnected;

		event CbGeneric<int> ConnectionCountChanged;

		event CbGeneric<RequestHeader, ProcessedMessage> MessageReceived2;

		event CbGeneric<ProcessedMessage> CrossServerMessageReceived;
	}
}
