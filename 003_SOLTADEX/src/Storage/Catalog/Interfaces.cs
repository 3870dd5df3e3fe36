namespace Storage.Catalog{
internal interface ICatalog{System.Collections.Generic.List<GMA6AlpeOr31ciZB9lw.CatalogItem> GetItems();System.Collections.Generic.List<UYLQR2psflQhZe33Mtk.CatalogGroup> GetGroups();
FdlhaopEcTsmSbk89Gy.ServerSettings GetConfig();}
}
namespace Transfers.Packages{
internal interface IFileSender{void SendFile(string p0,SOLTADEX.Communication.Plus.FileTransceiver.FilePackage p1);
int GetTransferCount();}
}
namespace Auth.Licensing{
/// <summary>
/// Apart from the leading int, all credential arguments are positional strings, so swapping two
/// still compiles. Keep the argument order the same at every call site.
/// </summary>
internal interface ILicenseValidator{bool ValidateCredentials(int p0,string p1,string p2,string p3,string p4,string p5,string p6,
string p7,string p8);bool CheckPassword(string p0,string p1);void RegisterDevice(string p0,string p1,int p2);
void RecordLogin(string p0,string p1,int p2,string p3,int p4);System.DateTime GetExpiry();}}
namespace Audio.Encoding{
internal interface AudioProcessorBase {float Quality();void ApplyQuality(float p0);
byte[] EncodeFrames(System.Collections.Generic.IList<byte[]> frames);}}
namespace Platform.Connection{
internal interface IPlatformConnection : MessageServing.ChannelChange,SecurityConfiguration.ISecurityConfiguration{event ESBasic.CbGeneric PlatformConnectionInterrupted;event ESBasic.CbGeneric PlatformConnectionRebuild;
void SetMessageHandler(Notifications.Handlers.MessageHandlerBase p0);bool IsReady();void Login(string p0);System.Collections.Generic.List<string> GetServerList();
void SendPacket(string p0,int p1,byte[] p2);string Resolve(string p0);}}
namespace Peers.Channels{
internal interface IPeerChannel{void AddMessageSink(global::Channels.Messaging.SessionHandle p0);ChannelState2.IBusyChannel GetState();
/// <summary>
/// Connected is a nullable bool, so callers must handle null as well as true and false.
/// </summary>
void SetState(ChannelState2.IBusyChannel p0);void SetHandler(Transport.P2P.IP2PChannel p0);System.Nullable<bool> Connected{get;}
bool IsP2PChannelExist(string p0);bool SendMessage(Messaging4.ProcessedMessage p0,bool p1,bool p2,SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy p3);
bool SendMessageWithRoute(Messaging4.ProcessedMessage p0,dDyExaJdYJHGwUGoI6n.ChunkInfo p1,bool p2,string p3,SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy p4);}
}
namespace Codecs.Serialization{
internal interface IAudioCaptureSource{void Deserialize(byte[] p0);byte[] Serialize();}}
namespace Imaging.Capture{using System;using System.Drawing;
internal interface IScreenCapture : System.IDisposable{void ProcessFrame(byte[] p0);System.Drawing.Rectangle Bounds();
System.Drawing.Size Dimensions();}}
namespace SocketConnections{using System;using System.Net;using System.Net.Sockets;
internal interface ConnectionKey{
System.DateTime LastActive();bool IsOpen();void SetBlocking(bool p0);
/// <summary>
/// IsAlive can return null as well as true or false, so test for null before using it as a plain
/// bool.
/// </summary>
System.Nullable<bool> IsAlive();bool IsSecure();System.Net.Sockets.NetworkStream Stream();
/// <summary>
/// Receive takes the buffer by ref, so an implementation may swap in a different array. Read the
/// caller's variable again after the call rather than keeping the old array.
/// </summary>
System.Net.IPEndPoint LocalEndPoint();IxohEjMen0J5lGpZjqk.ByteMessage GetHandle();void Receive(ref byte[] p0);
/// <summary>
/// Any implementation that returns normally assigns both out values.
/// </summary>
void Open();void Flush();void ResetTransport();void ConnectTransport();void GetStatistics(out int p0,out int p1);
int GetPendingCount();}}
namespace Paint.Resources{
internal interface SessionInfo{SOLTADEX.Paint.Work LoadWork(string p0);}}
