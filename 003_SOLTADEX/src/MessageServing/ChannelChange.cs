/*
 * Declares a messaging contract that extends the security configuration with connection settings,
 * service accessors and message exchange. Host name, maximum connections, receive buffer size, SSL
 * use, timeout, keep-alive and listening state each come as a getter and setter method pair.
 * RetryCount, ThreadCount, Port, Domain, statistics and the service accessors are read-only, and
 * Policy has only a setter. Initialize takes an integer and an information handler, with an
 * overload that also takes an authenticator.
 */
using ESBasic;
using System.Runtime.CompilerServices;
using Lookup2;
using SecurityConfiguration;
using Chat.Rooms;
using CredentialTypes;
using ConnectionArguments;
using Server.Presence;
using Notification.Sinks;
using Drawing2;
using AuthenticationServices;
using StorageProviders;
using ServerMonitoring;
using Handlers;
using Authentication;

namespace MessageServing
{
	internal interface ChannelChange : ISecurityConfiguration
	{
		[SpecialName]
		INameResolver NameResolver();

		/// <summary>
		/// Carries the same parameter types that the four-argument SendMessage takes.
		/// </summary>
		event CbGeneric<string, int, byte[], string> MessageReceived;

		Settings.IClientSettings Advanced { get; }

		[SpecialName]
		void Policy(ContactListBase p0);

		[SpecialName]
		CredentialSet Credentials();

		[SpecialName]
		void Credentials(CredentialSet p0);

		[SpecialName]
		string HostName();

		[SpecialName]
		void HostName(string p0);

		[SpecialName]
		int MaxConnections();

		[SpecialName]
		void MaxConnections(int p0);

		[SpecialName]
		int ReceiveBufferSize();

		[SpecialName]
		void ReceiveBufferSize(int p0);

		[SpecialName]
		bool UseSsl();

		[SpecialName]
		void UseSsl(bool p0);

		[SpecialName]
		int Timeout();

		[SpecialName]
		void Timeout(int p0);

		[SpecialName]
		bool KeepAlive();

		[SpecialName]
		void KeepAlive(bool p0);

		[SpecialName]
		bool IsListening();

		[SpecialName]
		void IsListening(bool p0);

		[SpecialName]
		int RetryCount();

		[SpecialName]
		int ThreadCount();

		int Port { get; }

		[SpecialName]
		string Domain();

		[SpecialName]
		ConnectionArgs ProtocolInfo();

		[SpecialName]
		DeliveryReport Encoder();

		[SpecialName]
		IMessageHandler Compressor();

		[SpecialName]
		DrawStyle Cipher();

		[SpecialName]
		AuthenticationService Authenticator();

		[SpecialName]
		StorageProvider Storage();

		void SendMessage(string p0, int p1, byte[] p2, string p3);

		/// <summary>
		/// Same as the four-argument overload, plus a fifth integer.
		/// </summary>
		void SendMessage(string p0, int p1, byte[] p2, string p3, int p4);

		[SpecialName]
		ServerStatistics Statistics();

		void Initialize(int p0, IInformationHandler p1);

		void Initialize(int p0, IInformationHandler p1, IAuthenticator p2);

		void Close();
	}
}
