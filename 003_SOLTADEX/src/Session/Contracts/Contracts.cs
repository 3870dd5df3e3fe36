namespace Session.Contracts{
/// <summary>
/// SessionClosed passes the closing session itself, so one handler can serve many sessions.
/// </summary>
internal interface ISession{event ESBasic.CbGeneric<ISession, BjWCfJuWo8LEAxjHQOY.SessionCloseReason> SessionClosed;
bool IsOnline();System.Net.IPEndPoint RemoteEndPoint();string SessionId();void Close(BjWCfJuWo8LEAxjHQOY.SessionCloseReason p0, bool p1);}}
namespace Routing.Peers{
internal interface IPeerRouter{bool Route(System.Net.IPEndPoint p0, eh2eXxWpGAnBH4D0UKX.RequestHeader p1, Messaging4.ProcessedMessage p2);}}
namespace Channels.Messaging{
internal interface SessionHandle{void SetLocalHandler(Cryptography.IPacketTransformer p0);void AddMessageObserver(Policies.IAccessPolicy p0);
void RemoveMessageObserver(Policies.IAccessPolicy p0);Messaging4.ProcessedMessage Forward(Messaging4.ProcessedMessage p0);
Messaging4.ProcessedMessage Reply(Messaging4.ProcessedMessage p0);event ESBasic.CbGeneric<Messaging4.ProcessedMessage> MessageForbidden;}}
namespace Notifications.Handlers{
internal interface MessageHandlerBase{void Notify(string p0, int p1, byte[] p2);void HandleInformation(string p0, int p1, byte[] p2);
byte[] HandleQuery(string p0, int p1, byte[] p2);}}
namespace Interop.Filters{using System.Runtime.InteropServices;
/// <summary>
/// With Pack = 1 and Unicode ByValTStr, Name is stored inline as 128 UTF-16 chars (256 bytes), with
/// the terminating null counted in that limit. A longer name is cut to 127 chars plus the
/// terminator. Graph follows at byte offset 256 with no padding, so the struct is 260 bytes in a
/// 32-bit process and 264 in a 64-bit one.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)][ComVisible(false)]
internal struct FilterInfo{[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Name;public SOLTADEX.Engine.DShow.Core.IFilterGraph Graph;}}
namespace Interop.Frames{using System.Runtime.InteropServices;
/// <summary>
/// With Pack = 2 the two shorts sit side by side: Width is at offset 12, Height at 14 and Left at
/// 16, for 40 bytes in total. Field order and types must match the native layout exactly, because
/// reordering or widening any field shifts every offset after it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 2)][ComVisible(false)]
internal struct FrameHeader{public int Size;public int Version;public int Flags;public short Width;public short Height;
public int Left;public int Top;public int Right;public int Bottom;public int Depth;public int Offset;}}
namespace Devices.Gateway{
internal interface ClientOptions{SOLTADEX.Contracts.ConnectResponseContract Connect(string p0, SOLTADEX.MultimediaDeviceType p1);void OnDisconnect(string p0, SOLTADEX.MultimediaDeviceType p1);
void SendData(string p0, SOLTADEX.MultimediaDeviceType p1, int p2, byte[] p3);byte[] ReceiveData(string p0, SOLTADEX.MultimediaDeviceType p1, int p2, byte[] p3);
bool DeviceIsWorking(SOLTADEX.MultimediaDeviceType p0);System.Collections.Generic.List<string> GetGuests(SOLTADEX.MultimediaDeviceType p0);bool HasGuest(string p0);
void SendChatMessage(string p0, string p1, SOLTADEX.Contracts.ChatType p2);void SendWhisper(string p0, string p1, SOLTADEX.Contracts.ChatType p2);void SendNotice(string p0, string p1);}}
namespace Devices.States{
/// <summary>
/// ClientOptions names the device type on each call, but a DeviceState2 carries one fixed type in
/// its property, so its methods drop that parameter.
/// </summary>
internal interface DeviceState2 : System.IDisposable{SOLTADEX.MultimediaDeviceType MultimediaDeviceType{get;}bool IsActive();bool IsBusy();
void JoinRoom(string p0);void LeaveRoom(string p0);bool HasGuest(string p0);System.Collections.Generic.List<string> GetGuests();
void SendData(string p0, int p1, byte[] p2);byte[] ReceiveData(string p0, int p1, byte[] p2);void Disconnect();SOLTADEX.Contracts.ConnectResponseContract Login();}}
namespace Server.Users{
internal interface IUserServer{void Broadcast(int p0, byte[] p1);bool SendToUser(string p0, int p1, byte[] p2);byte[] RequestFromUser(string p0, int p1, byte[] p2);
bool IsUserOnLine(string p0);SOLTADEX.Communication.Basic.Server.UserManagement.UserData GetUserData(string p0);int GetOnlineUserCount();void KickUser(string p0);
/// <summary>
/// The result is a Dictionary, so keys are unique strings and indexing with an absent key throws.
/// Use TryGetValue when a server may be missing.
/// </summary>
System.Collections.Generic.Dictionary<string, string> GetAllServerTokens();}}
namespace Transfers.Sessions{
internal interface ControlPacket : VwPnAppwS0CbMApqaGd.FileEventSource, System.IDisposable{event ESBasic.CbGeneric<string> SingleFileRevFinished;
AOXXUTTpSaqnMyBb6si.FileChunkInfo StartItem(vf7K5ipdRlt83v2tsUC.FileItemInfo p0);int TTL4ResumedFileItem{get;set;}
void ResumeItem(vf7K5ipdRlt83v2tsUC.FileItemInfo p0);void CancelFile(string p0);vf7K5ipdRlt83v2tsUC.FileItemInfo FindItem(string p0);
void UpdateItem(vf7K5ipdRlt83v2tsUC.FileItemInfo p0, AOXXUTTpSaqnMyBb6si.FileChunkInfo p1, bool p2);
void SendFilePackage(string p0, SOLTADEX.Communication.Plus.FileTransceiver.FilePackage p1);
void NotifyDisrupted(string p0, SOLTADEX.Communication.Plus.FileTransceiver.FileTransDisrupttedType p1, string p2);
void Reset();void PauseFile(string p0);void ContinueFile(string p0);string GetFileName(string p0);vf7K5ipdRlt83v2tsUC.FileItemInfo GetItem(string p0);
lyaCF2pc03MLEMTL9Fh.FileTransferProgress GetStatus(string p0);System.Collections.Generic.List<string> ListFiles(string p0);void ClearItems();}}
namespace Server.Presence{
internal interface DeliveryReport{int UserCount{get;}bool IsUserOnLine(string p0);System.Collections.Generic.List<string> GetOnlineUserList();
SOLTADEX.Communication.Basic.Server.UserManagement.UserData GetUserData(string p0);
System.Collections.Generic.List<string> FilterOnline(System.Collections.Generic.IEnumerable<string> users);
event ESBasic.CbGeneric<string, string> UserDisconnected;event ESBasic.CbGeneric<string, string> UserConnected;}}
namespace Platform.Hosting{
/// <summary>
/// ChannelInfo combines the presence contract of DeliveryReport with IRoomDirectory. An
/// implementation therefore also owes UserCount, IsUserOnLine, the online user list, FilterOnline
/// and both presence events.
/// </summary>
internal interface ChannelInfo : Server.Presence.DeliveryReport, Rooms.Lookup2.IRoomDirectory{SOLTADEX.Communication.Platform.Core.AcmsBaseInfo GetBaseInfo();
void RegisterServer(SOLTADEX.Communication.Platform.Core.ApplicationServerInfo p0);void UnregisterServer(string p0);bool IsServerOnline(string p0);
void AddUser(SOLTADEX.Communication.Basic.Server.UserManagement.UserData p0);
void AddUsers(System.Collections.Generic.List<SOLTADEX.Communication.Basic.Server.UserManagement.UserData> users);
void RemoveSession(string p0);void SendToServer(string p0, byte[] p1);void BindP2PAddress(string p0, SOLTADEX.Communication.Basic.Server.UserManagement.P2PAddress p1);}}
namespace Transfers.Progress{
internal interface IFileTransferProgress{event SOLTADEX.Communication.Plus.FileTransceiver.CbFileSendedProgress FileTransProgress;
event SOLTADEX.Communication.Plus.FileTransceiver.CbFileTransDisruptted FileTransDisruptted;event SOLTADEX.Communication.Plus.FileTransceiver.CbFileTransCompleted FileTransCompleted;
void SetAutoResume(bool p0);void Cancel(SOLTADEX.Communication.Plus.FileTransceiver.FileTransDisrupttedType p0, string p1);
lyaCF2pc03MLEMTL9Fh.FileTransferProgress GetStatus();void ClearItems();bool IsCompleted();string FileName();string FilePath();
void SetTargetDirectory(string p0);ulong TotalBytes();int Priority();void SetPriority(int p0);int Retries();void SetRetries(int p0);
int ChunkSize();void SetChunkSize(int p0);}}
namespace Transfers.Resume{
internal interface IResumableTransfer : System.IDisposable{int TTL4ResumedFileItem{get;set;}void AddItem(AOXXUTTpSaqnMyBb6si.FileChunkInfo p0);
AOXXUTTpSaqnMyBb6si.FileChunkInfo FindItem(vf7K5ipdRlt83v2tsUC.FileItemInfo p0);void UpdateItem(AOXXUTTpSaqnMyBb6si.FileChunkInfo p0, bool p1);void Clear();}}
namespace Chat.Rooms{
internal interface ContactListBase{void CreateRoom(string p0);System.Collections.Generic.List<string> GetRoomMembers(string p0);
System.Collections.Generic.List<string> GetRoomsForUser(string p0);}}
