/*
 * Declares the internal contracts for a networking layer: group broadcasting clients, response
 * caching, message routing and filtering, key pools, datagram sending, screen capture, peer
 * sessions, file transfer and instance authorization. Only interfaces and one delegate appear
 * here, so there is no shared state and no required call order at this level; both belong to
 * whatever implements them. Many interfaces pair an Add method with a Remove method over the same
 * delegate type, so detaching takes a handler of the same type that was attached. The types refer
 * to each other across namespaces, for example ResponseStore using CompletionHandler and
 * IChannelEvents extending IChannelConnection.
 */
using System;
using System.Net;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Plus.Application.DynamicGroup;
using SOLTADEX.Communication.Plus.FileTransceiver;
using SOLTADEX.Passive.OSPlatform;

namespace GroupBroadcasting
{
	/// <summary>
	/// Client-side group contract that combines handler registration, broadcasting and group
	/// membership operations in one surface.
	/// </summary>
	internal interface ClientBase
	{
		/// <summary>
		/// Carries five values: a leading string ahead of the same string, int, byte array and
		/// trailing string that Broadcast takes.
		/// </summary>
		event CbGeneric<string, string, int, byte[], string> BroadcastReceived;

		/// <summary>
		/// SpecialName marks the member as having a name that tools may treat specially; the Add
		/// and Remove methods that follow come in matching pairs over identical delegate types.
		/// </summary>
		[SpecialName]
		void AddUserJoinedHandler(CbGeneric<string> cbUserLogIn);

		[SpecialName]
		void RemoveUserJoinedHandler(CbGeneric<string> cbUserLogOut);

		[SpecialName]
		void AddUserLeftHandler(CbGeneric<string> cbUserLogin);

		[SpecialName]
		void RemoveUserLeftHandler(CbGeneric<string> cbUserLogout);

		[SpecialName]
		void AddGroupInviteHandler(CbGeneric<string, string> cbFileBeginSending);

		[SpecialName]
		void RemoveGroupInviteHandler(CbGeneric<string, string> cbFileBeginReceiving);

		[SpecialName]
		void AddGroupRemovedHandler(CbGeneric<string, string> cbFileBeginTransfering);

		[SpecialName]
		void RemoveGroupRemovedHandler(CbGeneric<string, string> cbFileProgress);

		[SpecialName]
		void AddMemberListHandler(CbGeneric<string, List<string>, string> cbRequestFileFailed);

		[SpecialName]
		void RemoveMemberListHandler(CbGeneric<string, List<string>, string> cbFileRequestReceived);

		[SpecialName]
		void AddMemberUpdateHandler(CbGeneric<string, List<string>, string> cbRejectFile);

		[SpecialName]
		void RemoveMemberUpdateHandler(CbGeneric<string, List<string>, string> cbCancelTransfering);

		/// <summary>
		/// The first argument is GroupInformation, the same type FindGroupInformation returns, so a
		/// handler receives the same shape of data a direct lookup gives.
		/// </summary>
		[SpecialName]
		void AddGroupInfoHandler(CbGeneric<GroupInformation, string> cbDynamicGroupCreated);

		[SpecialName]
		void RemoveGroupInfoHandler(CbGeneric<GroupInformation, string> cbDynamicGroupClosed);

		[SpecialName]
		void AddMessageHandler(CbGeneric<string, string> cbDynamicGroupOppositeRequestsForJoin);

		[SpecialName]
		void RemoveMessageHandler(CbGeneric<string, string> cbDynamicGroupOppositeRequestsForExit);

		[SpecialName]
		void AddGroupChangedHandler(CbGeneric<GroupInformation, string> cbDynamicGroupMembersChanged);

		[SpecialName]
		void RemoveGroupChangedHandler(CbGeneric<GroupInformation, string> cbDynamicGroupObligateStateChanged);

		[SpecialName]
		void AddNotifyHandler(CbGeneric<string, string, string> cbVoiceCallBegin);

		[SpecialName]
		void RemoveNotifyHandler(CbGeneric<string, string, string> cbVoiceCallEnd);

		void Broadcast(string userName, int type, byte[] arrData, string tag);

		List<string> GetJoinedGroups();

		/// <summary>
		/// Takes a boolean flag alongside the name; how that flag changes the lookup is left to the
		/// implementation.
		/// </summary>
		GroupInformation FindGroupInformation(string userName, bool recentWithPhoneNum);

		List<string> GetOnlineUsers();

		void InviteToGroup(string groupName, string tag);

		void LeaveGroup(string userName);

		void DisbandGroup(string userName);

		void AddGroupMembers(string userName, List<string> filesPath);

		void RemoveGroupMembers(string userName, List<string> folderPaths);

		void UpdateGroupMembers(string userName, List<string> filesPath);

		void RefreshGroups();
	}
}

namespace SecurityLogging
{
	internal interface ISecurityLogger
	{
		[SpecialName]
		string GetLogDirectory();

		[SpecialName]
		void SetLogDirectory(string appName);

		[SpecialName]
		void AttachLogger(IAgileLogger logger);

		bool SecurityLogEnabled { get; set; }
	}
}

namespace ResponseCaching
{
	/// <summary>
	/// Cache for response messages; it is disposable, so an owner should dispose it when finished.
	/// </summary>
	internal interface ResponseStore : IDisposable
	{
		void PushResponse(ResponseModels.Message response);

		/// <summary>
		/// The callback is registered under a seq and connId pair, and the same pair is what
		/// PickupResponse takes.
		/// </summary>
		void RegisterCallback(int seq, int connId, ResponseDelegates.CompletionHandler responseDelegate, object state);

		ResponseModels.Message PickupResponse(int seq, int connId);

		/// <summary>
		/// ResponseTTL and TimeoutSec are read-only here, so callers can inspect these limits but
		/// not change them through this interface.
		/// </summary>
		int ResponseTTL { get; }

		int TimeoutSec { get; }
	}
}

namespace MessageRouting
{
	/// <summary>
	/// Message pipeline in which both RouteMessage and FilterMessage take a Message and return a
	/// Message, and observers and callbacks attach through Add and Remove pairs.
	/// </summary>
	internal interface IMessageFilter
	{
		[SpecialName]
		void AttachSessionListener(PeerEvents.IInboundChannel value);

		[SpecialName]
		void AddConnectionListener(ConnectionEvents.IMessageObserver p);

		[SpecialName]
		void RemoveConnectionListener(ConnectionEvents.IMessageObserver p);

		ResponseModels.Message RouteMessage(ResponseModels.Message p2PCmd);

		ResponseModels.Message FilterMessage(ResponseModels.Message p2PCmd);

		[SpecialName]
		void AddMessageCallback(CbGeneric<ResponseModels.Message> value);

		[SpecialName]
		void RemoveMessageCallback(CbGeneric<ResponseModels.Message> value);
	}
}

namespace GroupChannels
{
	/// <summary>
	/// Same handler pattern as ClientBase, but with channel opened and closed in place of user
	/// joined and left, plus queries for members, admins and all groups and a per-group mute
	/// switch.
	/// </summary>
	internal interface IMessageProcessor
	{
		event CbGeneric<string, string, int, byte[], string> BroadcastReceived;

		[SpecialName]
		void AddChannelOpenedHandler(CbGeneric<string> cbUserLogIn);

		[SpecialName]
		void RemoveChannelOpenedHandler(CbGeneric<string> cbUserLogOut);

		[SpecialName]
		void AddChannelClosedHandler(CbGeneric<string> cbUserLogin);

		[SpecialName]
		void RemoveChannelClosedHandler(CbGeneric<string> cbUserLogout);

		[SpecialName]
		void AddGroupInviteHandler(CbGeneric<string, string> cbFileBeginSending);

		[SpecialName]
		void RemoveGroupInviteHandler(CbGeneric<string, string> cbFileBeginReceiving);

		[SpecialName]
		void AddGroupRemovedHandler(CbGeneric<string, string> cbFileBeginTransfering);

		[SpecialName]
		void RemoveGroupRemovedHandler(CbGeneric<string, string> cbFileProgress);

		[SpecialName]
		void AddMemberListHandler(CbGeneric<string, List<string>, string> cbRequestFileFailed);

		[SpecialName]
		void RemoveMemberListHandler(CbGeneric<string, List<string>, string> cbFileRequestReceived);

		[SpecialName]
		void AddMemberUpdateHandler(CbGeneric<string, List<string>, string> cbRejectFile);

		[SpecialName]
		void RemoveMemberUpdateHandler(CbGeneric<string, List<string>, string> cbCancelTransfering);

		[SpecialName]
		void AddNotifyHandler(CbGeneric<string, string, string> cbVoiceCallBegin);

		[SpecialName]
		void RemoveNotifyHandler(CbGeneric<string, string, string> cbVoiceCallEnd);

		void Broadcast(string userName, int type, byte[] arrData, string tag);

		void AddGroupMembers(string userName, List<string> filesPath);

		void RemoveGroupMembers(string userName, List<string> folderPaths);

		List<string> GetGroupMembers(string userName);

		List<string> GetGroupAdmins(string groupName);

		List<string> GetAllGroups();

		/// <summary>
		/// The boolean sets the muted state for the named entry.
		/// </summary>
		void SetGroupMuted(string userName, bool isExit);

		void UpdateGroupMembers(string groupName, List<string> notifiedUsers);

		void InviteToGroup(string groupName, string tag);
	}
}

namespace KeyPools
{
	/// <summary>
	/// Pool of integer keys; StartKey can be set, while MaxKeyValue and PushKeyList are read-only.
	/// </summary>
	internal interface IMessageRoom
	{
		void Initialize();

		/// <summary>
		/// Reports whether a single key belongs to the pool.
		/// </summary>
		bool Contains(int key);

		int StartKey { get; set; }

		int MaxKeyValue { get; }

		IList<int> PushKeyList { get; }
	}
}

namespace MessageWriting
{
	/// <summary>
	/// Writer exposing its current write offset and copying bytes from a buffer starting at a given
	/// offset.
	/// </summary>
	internal interface MessageBase
	{
		[SpecialName]
		int GetWriteOffset();

		void WriteBytes(byte[] arrBuff, int offset);
	}
}

namespace DatagramTransport
{
	/// <summary>
	/// Datagram sender; both Send and SendRaw address an IPEndPoint, and the sent handlers receive
	/// that endpoint with the bytes.
	/// </summary>
	internal interface UdpSocket
	{
		[SpecialName]
		void AddDatagramSentHandler(CbGeneric<IPEndPoint, byte[]> value);

		[SpecialName]
		void RemoveDatagramSentHandler(CbGeneric<IPEndPoint, byte[]> value);

		void Initialize();

		void Send(byte[] arrOriData, IPEndPoint remoteEP);

		void SendRaw(byte[] arrData, IPEndPoint remoteEP);

		/// <summary>
		/// Dispose is declared directly on this interface, not inherited from IDisposable.
		/// </summary>
		void Dispose();
	}
}

namespace ScreenCapture
{
	/// <summary>
	/// Screen capturer that is also an IVideoCapturer and is disposable.
	/// </summary>
	internal interface IScreenCapturer : IVideoCapturer, IDisposable
	{
		/// <summary>
		/// The region is a nullable Rectangle, so callers may pass null; what null selects is up to
		/// the implementation, and the float sets the scale that GetCaptureScale returns.
		/// </summary>
		void SetCaptureRegion(Rectangle? captureArea, float factor);

		[SpecialName]
		Rectangle GetCaptureArea();

		[SpecialName]
		float GetCaptureScale();
	}
}

namespace StringQueries
{
	internal interface UserGroupProvider
	{
		List<string> QueryStrings(string subKey);
	}
}

namespace SessionHosting
{
	/// <summary>
	/// Extends IChannelConnection and IDisposable, adds a setter for the connection, and exposes an
	/// activity flag and the session host.
	/// </summary>
	internal interface IChannelEvents : PeerSessions2.IChannelConnection, IDisposable
	{
		/// <summary>
		/// Redeclares GetConnection with the same return type the base interface already declares.
		/// </summary>
		[SpecialName]
		NqOHajvzyb5AGggNJln.MessageKind GetConnection();

		[SpecialName]
		void SetSessionConnection(NqOHajvzyb5AGggNJln.MessageKind cbUdpMessagesCommug);

		[SpecialName]
		bool IsSessionActive();

		[SpecialName]
		Networking.UdpSessions.UdpSessionHost GetSessionState();
	}
}

namespace FileTransfer2
{
	/// <summary>
	/// One file transfer, with byte counts held as ulong values and progress and disruption
	/// handlers attached through Add and Remove pairs.
	/// </summary>
	internal interface TransceiverBase
	{
		[SpecialName]
		void AddFileSendProgressHandler(CbFileSendedProgress value);

		[SpecialName]
		void RemoveFileSendProgressHandler(CbFileSendedProgress value);

		[SpecialName]
		void AddFileDisruptedHandler(CbFileTransDisruptted value);

		[SpecialName]
		void RemoveFileDisruptedHandler(CbFileTransDisruptted value);

		event CbGeneric<string> FileTransCompleted;

		void ReceivePackage(FilePackage response);

		/// <summary>
		/// Takes the disruption type, whether the cancel came from the other side, and a reason
		/// string.
		/// </summary>
		void Cancel(FileTransDisrupttedType type, bool cancelFromOpposite, string reason);

		E7X8PloeVTN7Ipwb2vB.TransferProgress GetTransferStatus();

		void ResetTransfer();

		[SpecialName]
		bool IsTransferring();

		[SpecialName]
		string GetRemoteName();

		/// <summary>
		/// Total and transferred bytes are both ulong, so progress can be derived from the two; for
		/// example 512 of 2048 is one quarter.
		/// </summary>
		[SpecialName]
		ulong GetTotalBytes();

		[SpecialName]
		string GetLocalName();

		[SpecialName]
		string GetFileName();

		[SpecialName]
		ulong GetTransferredBytes();
	}
}

namespace ResponseDelegates
{
	/// <summary>
	/// Completion callback; it takes an Exception, the response message and the caller's state
	/// object.
	/// </summary>
	internal delegate void CompletionHandler(Exception ee, ResponseModels.Message response, object state);
}

namespace FileTransferManagement
{
	/// <summary>
	/// Manages file transfers, with each operation keyed by a string projectId.
	/// </summary>
	internal interface IFileTransferManager
	{
		FileTransferStates.IFileEvents FileTransferingEvents { get; }

		event CbGeneric<ClientInfo.FileItem> FileRequestSent;

		event Callbacks2.FileRequestHandler FileRequestReceived;

		void RejectFile(string projectId);

		void CancelTransfering(string projectId);

		/// <summary>
		/// Takes the projectId of the transfer and the path where the received file is saved.
		/// </summary>
		void BeginReceiveFile(string projectId, string savePath);

		ClientInfo.FileItem GetProject(string projectId);
	}
}

namespace PeerLocation
{
	/// <summary>
	/// Resolves a route from the sender's endpoint together with the raw bytes that were received.
	/// </summary>
	internal interface IPeerLocator
	{
		pWf6iKQpNY6BGKKX0mm.PeerRoute LocatePeer(IPEndPoint remoteEP, byte[] arrBuff);
	}
}

namespace ChannelBroadcasts
{
	/// <summary>
	/// Channel broadcaster whose busy flag can be read and set and is paired with the busy action
	/// argument of Broadcast.
	/// </summary>
	internal interface BroadcasterBase
	{
		[SpecialName]
		void AddGroupInviteHandler(CbGeneric<string, string> value);

		[SpecialName]
		void RemoveGroupInviteHandler(CbGeneric<string, string> value);

		[SpecialName]
		void AddGroupRemovedHandler(CbGeneric<string, string> value);

		[SpecialName]
		void RemoveGroupRemovedHandler(CbGeneric<string, string> value);

		[SpecialName]
		void AddUserJoinedHandler(CbGeneric<string> cbUserLogIn);

		[SpecialName]
		void RemoveUserJoinedHandler(CbGeneric<string> cbUserLogOut);

		/// <summary>
		/// Has four parameters, without the trailing string carried by ClientBase's event of the
		/// same name.
		/// </summary>
		event CbGeneric<string, string, int, byte[]> BroadcastReceived;

		[SpecialName]
		void AddChannelDataHandler(CbGeneric<string, string, byte[]> value);

		[SpecialName]
		void RemoveChannelDataHandler(CbGeneric<string, string, byte[]> value);

		[SpecialName]
		bool IsChannelBusy();

		[SpecialName]
		void SetChannelBusy(bool value);

		void LeaveGroup(string userName);

		/// <summary>
		/// Checks access between a sender name and a second name string; RegisterChannel takes the
		/// same two arguments.
		/// </summary>
		bool CheckChannelAccess(string sendUserName, string userNames);

		void RegisterChannel(string sendUserName, string userNames);

		void DisbandGroup(string userName);

		void CloseChannel(string userName);

		List<string> GetGroupMembers(string userName);

		List<string> GetChannelMembers(string userName);

		void SendChannelData(string userName, byte[] arrData);

		/// <summary>
		/// The ActionTypeOnChannelIsBusy value chooses how the broadcast is handled when the
		/// channel is busy.
		/// </summary>
		void Broadcast(string userName, int type, byte[] arrData, ActionTypeOnChannelIsBusy actionTypeOnBusy);
	}
}

namespace TokenLookups
{
	/// <summary>
	/// Maps one name string to a list of strings.
	/// </summary>
	internal interface ITokenResolver
	{
		List<string> ResolveTokens(string userNameOrGroupName);
	}
}

namespace ByteBuffers
{
	/// <summary>
	/// Byte buffer contract that is cloneable, with a settable header byte, a read-only payload
	/// length and a settable capacity.
	/// </summary>
	internal interface TransportKind : b8Ltj4hEos4xmj8Whob.ContractContext, ICloneable
	{
		[SpecialName]
		byte GetHeaderByte();

		[SpecialName]
		void SetHeaderByte(byte value);

		[SpecialName]
		int GetPayloadLength();

		[SpecialName]
		int GetCapacity();

		[SpecialName]
		void SetCapacity(int value);

		/// <summary>
		/// Produces the buffer contents as a byte array; WriteBytes instead copies into a caller's
		/// buffer at an offset.
		/// </summary>
		byte[] ToByteArray();

		void WriteBytes(byte[] arrBuff, int offset);
	}
}

namespace MessageProcessing
{
	/// <summary>
	/// Handler that pairs a test on an integer service type with turning a request message into a
	/// response message.
	/// </summary>
	internal interface IMessageHandler
	{
		bool CanProcess(int serviceType);

		ResponseModels.Message ProcessMessage(ResponseModels.Message request);
	}
}

namespace InstanceAuthentication
{
	/// <summary>
	/// Checks authorization and tracks application instances by appId and instanceId.
	/// </summary>
	internal interface IInstanceAuthorizer
	{
		/// <summary>
		/// Takes an integer kind followed by eight string values.
		/// </summary>
		bool CheckAuthorizedUser(int kind, string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8);

		bool AllowStartNewInstance(string appId, string instanceId);

		/// <summary>
		/// Besides the two ids, this also takes a process id.
		/// </summary>
		void UnregisterInstance(string appId, string instanceId, int processId);

		void ClientCallAuth(string appId, string instanceId, int code, string detail, int count);

		DateTime GetTime();
	}
}

namespace PeerSessions2
{
	/// <summary>
	/// Peer connection with get and set pairs for host, port, logger, retry limits, buffer size,
	/// message buffer, filter rule and keep-alive interval.
	/// </summary>
	internal interface IChannelConnection : IDisposable
	{
		[SpecialName]
		Enums.ChannelType GetPeerInfo();

		[SpecialName]
		NqOHajvzyb5AGggNJln.MessageKind GetConnection();

		[SpecialName]
		DateTime GetLastActiveTime();

		/// <summary>
		/// Port is a read-only property, and its value is changed through SetPort.
		/// </summary>
		int Port { get; }

		[SpecialName]
		void SetPort(int p);

		[SpecialName]
		string GetHostName();

		[SpecialName]
		void SetHostName(string p);

		[SpecialName]
		IAgileLogger GetLogger();

		[SpecialName]
		void SetLogger(IAgileLogger p);

		[SpecialName]
		int GetRetryCount();

		[SpecialName]
		void SetRetryCount(int p);

		[SpecialName]
		int GetMaxRetries();

		[SpecialName]
		void SetMaxRetries(int p);

		[SpecialName]
		int GetBufferSize();

		[SpecialName]
		void SetBufferSize(int p);

		[SpecialName]
		LoggingHost.IHostLogger GetMessageBuffer();

		[SpecialName]
		void SetMessageBuffer(LoggingHost.IHostLogger p);

		void AttachMessageBuffer(LoggingHost.IHostLogger p);

		[SpecialName]
		aVngQGhCEZ8nH0HnGt4.ISessionState GetFilterRule();

		[SpecialName]
		void SetFilterRule(aVngQGhCEZ8nH0HnGt4.ISessionState p);

		[SpecialName]
		bool IsStarted();

		[SpecialName]
		int GetKeepAliveInterval();

		[SpecialName]
		void SetKeepAliveInterval(int p);

		void Initialize();

		void ResetSession();

		/// <summary>
		/// The handler receives the connection itself as its argument.
		/// </summary>
		[SpecialName]
		void AddSessionHandler(CbGeneric<IChannelConnection> value);

		[SpecialName]
		void RemoveSessionHandler(CbGeneric<IChannelConnection> value);

		event CbGeneric<ResponseModels.Message> MessageReceived;

		event CbGeneric<IPEndPoint, ResponseModels.Message> MessageSent;

		/// <summary>
		/// Reports the remote endpoint together with a read status for messages that could not be
		/// read.
		/// </summary>
		event CbGeneric<IPEndPoint, HpyivmhMOd3SQ75oisi.ReadStatus> InvalidMessageReceived;
	}
}
