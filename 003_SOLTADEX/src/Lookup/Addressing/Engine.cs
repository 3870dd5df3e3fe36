namespace Lookup.Addressing
{
internal interface IAddressResolver{D4ZQJVMOKYoOMyVl4Cp.ResolveResult ResolveAddress(System.Net.IPEndPoint p0, byte[] p1);}}
namespace Connections.Engine{using System;using System.Net;using ESBasic;using ESBasic.Loggers;
internal interface ChannelDescriptor : System.IDisposable{iYZr1x3UgZTtVwpBt0f.DeviceStatus GetConfig();
eUccVj38r89CCxgX0XT.ConnectionStatus Status();System.DateTime LastActivity();int Port{get;}void SetPort(int p0);
string Name();void SetName(string p0);ESBasic.Loggers.IAgileLogger Logger();void SetLogger(ESBasic.Loggers.IAgileLogger p0);
int MaxConnections();void SetMaxConnections(int p0);int Timeout();void SetTimeout(int p0);int BufferSize();
void SetBufferSize(int p0);Diagnostics.LoggingComponentBase Statistics();void SetStatistics(Diagnostics.LoggingComponentBase p0);
void UpdateStatistics(Diagnostics.LoggingComponentBase p0);gBEyuh3AcVHqg6tIpJc.EncryptionSettings Encryption();void SetEncryption(gBEyuh3AcVHqg6tIpJc.EncryptionSettings p0);
bool IsRunning();int RetryCount();void SetRetryCount(int p0);void Initialize();void Shutdown();
/// <summary>
/// Each event passes its subject as an argument, so one handler can serve several engines.
/// EngineDisposed hands over the disposed descriptor, and MessageSent and InvalidMessageReceived
/// also carry the remote endpoint.
/// </summary>
event ESBasic.CbGeneric<ChannelDescriptor> EngineDisposed;event ESBasic.CbGeneric<Messaging4.ProcessedMessage> MessageReceived;
event ESBasic.CbGeneric<System.Net.IPEndPoint, Messaging4.ProcessedMessage> MessageSent;event ESBasic.CbGeneric<System.Net.IPEndPoint, aFy2On3lURUjbHBI9NH.InvalidMessageInfo> InvalidMessageReceived;}
}
namespace Connections.Peers{using System;
/// <summary>
/// Status() here has the same signature as the one inherited from ChannelDescriptor, so a single
/// public method on an implementing class answers both.
/// </summary>
internal interface IPeerConnection : Connections.Engine.ChannelDescriptor,IDisposable{
eUccVj38r89CCxgX0XT.ConnectionStatus Status();void ApplyStatus(eUccVj38r89CCxgX0XT.ConnectionStatus p0);bool IsAuthenticated();PeerOptionsHolder.Options Options();}
}
namespace Processing.Pipeline{
internal interface IMessageProcessor{bool CanProcess(int p0);Messaging4.ProcessedMessage ProcessMessage(Messaging4.ProcessedMessage p0);}
}
namespace Messaging.Dispatch{
internal interface IServerListener{void AddHandler(Resolution.IResolver p0);Messaging4.ProcessedMessage Dispatch(Messaging4.ProcessedMessage p0);}
}
