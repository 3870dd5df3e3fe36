using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using DeviceRouting;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using SOLTADEX.Server;
using Signaling;

namespace SOLTADEX.Tests
{
    /// <summary>
    /// Server tests run apart from the others: a session's audio engine (AudioEngine) and its Speex
    /// codec keep process-wide state that AudioTests and NativeMediaTests use too.
    /// </summary>
    [Xunit.CollectionDefinition("Server", DisableParallelization = true)]
    public class ServerCollection
    {
    }

    /// <summary>
    /// Starts the server engine and lets users log on behind the gate: the logon's client-ID
    /// prefix check (PlatformUserVerifier) is left where a passed check leaves it, with the
    /// application's verifier deciding.
    /// </summary>
    internal static class BehindTheGate
    {
        /// <summary>
        /// A server on a free port (server.Port) with a DefaultUserVerifier; close it when done.
        /// </summary>
        public static IMultimediaServer StartServer()
        {
            IMultimediaServer server = MultimediaServerFactory.CreateMultimediaServer(0, new SOLTADEX.Server.DefaultUserVerifier(), false, null);
            object engine = Field(server, "engine");
            RoomMessaging.RoomMessageHandler room = (RoomMessaging.RoomMessageHandler)Field(engine, "roomMessageHandler");
            room.UserVerifier = new PassedVerifier((SOLTADEX.Server.IUserVerifier)Field(Field(room, "userVerifier"), "userVerifier"));
            return server;
        }

        /// <summary>
        /// A user's client as MultimediaSession.Initialize builds it, connected and logged on.
        /// </summary>
        public static MultimediaClient Connect(IMultimediaServer server, string userID, DeviceCommandRouter router)
        {
            return new MultimediaClient(true, userID, "pw", "127.0.0.1", server.Port, router, ChannelMode.P2PDisabled, new ESBasic.Loggers.EmptyAgileLogger(), false, false, false, AdvancedOptions.GetInstance());
        }

        /// <summary>
        /// A manager initialized as Initialize leaves it once the licence check has passed, with the
        /// authorization a licence would give its user; configure sets it up before that.
        /// </summary>
        public static Multimedia.MultimediaSession StartSession(IMultimediaServer server, string userID, System.Action<Multimedia.MultimediaSession> configure)
        {
            Multimedia.MultimediaSession session = (Multimedia.MultimediaSession)MultimediaManagerFactory.GetSingleton(true);
            if (configure != null)
            {
                configure(session);
            }
            session.InitializeSession(userID, "pw", "127.0.0.1", server.Port, null);
            Authorization full = DeviceAccess.PermissionGate.GetFullAuthorization();
            typeof(Multimedia.MultimediaSession).GetField("authorization", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(session, full);
            typeof(MultimediaClient).GetField("authorization", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(session.GetDeviceClient(MultimediaDeviceType.Camera), full);
            return session;
        }

        /// <summary>
        /// Makes the session the process's manager (MultimediaManagerFactory.GetSingleton()), as the
        /// program's Initialize on that manager leaves it.
        /// </summary>
        public static void Share(Multimedia.MultimediaSession session)
        {
            typeof(MultimediaManagerFactory).GetField("multimediaManager", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, session);
        }

        /// <summary>
        /// The web bridge as Initialize(port) leaves it once its listener's licence check has passed:
        /// the listener accepting (TcpConnectionBase.Initialize), the sender and the page's session made.
        /// </summary>
        public static SOLTADEX.Service4Web.ISoltadexService4Web StartBridge(int port)
        {
            DesktopCapture.Bridge.CaptureHost host = (DesktopCapture.Bridge.CaptureHost)MultimediaManagerFactory.CreateSoltadexService4Web();
            try
            {
                host.Initialize(port);
            }
            catch (System.Exception)
            {
                // The listener's licence check: no licence here.
            }
            App.Net.Receive.TcpSessionHandler handler = (App.Net.Receive.TcpSessionHandler)Field(host, "sessionHandler");
            System.Reflection.Emit.DynamicMethod listen = new System.Reflection.Emit.DynamicMethod("Listen", null, new[] { typeof(App.Net.TcpConnectionBase) }, typeof(App.Net.TcpConnectionBase), true);
            System.Reflection.Emit.ILGenerator il = listen.GetILGenerator();
            il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
            il.Emit(System.Reflection.Emit.OpCodes.Call, typeof(App.Net.TcpConnectionBase).GetMethod("Initialize"));
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            listen.Invoke(null, new object[] { handler });
            Messaging.MessageSender sender = new Messaging.MessageSender(handler, host.Logger);
            typeof(DesktopCapture.Bridge.CaptureHost).GetField("messageSender", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(host, sender);
            typeof(DesktopCapture.Bridge.CaptureHost).GetField("clientSession", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(host, new ClientSessions.ClientSession(sender, host.Logger, host));
            return host;
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// What PlatformUserVerifier does once its client-ID prefix check has passed.
        /// </summary>
        private class PassedVerifier : global::IUserVerifier
        {
            private SOLTADEX.Server.IUserVerifier appVerifier;

            public PassedVerifier(SOLTADEX.Server.IUserVerifier appVerifier)
            {
                this.appVerifier = appVerifier;
            }

            public bool VerifyUser(string systemToken, string userID, string password, out string failureCause)
            {
                failureCause = null;
                return this.appVerifier.VerifyUser(userID, password);
            }
        }

        /// <summary>
        /// A device command router that records the chat group calls, as "StartChatGroup user group type".
        /// </summary>
        public class Router : DeviceCommandRouter
        {
            private List<string> calls = new List<string>();

            /// <summary>
            /// Waits up to five seconds for the call; true once it was made.
            /// </summary>
            public bool WaitFor(string call)
            {
                lock (this.calls)
                {
                    while (!this.calls.Contains(call))
                    {
                        if (!Monitor.Wait(this.calls, 5000))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }

            private void Record(string call)
            {
                lock (this.calls)
                {
                    this.calls.Add(call);
                    Monitor.PulseAll(this.calls);
                }
            }

            public void StartChatGroup(string userID, string groupID, ChatType chatType) { this.Record("StartChatGroup " + userID + " " + groupID + " " + chatType); }
            public void EnterChatGroup(string userID, string groupID, ChatType chatType) { this.Record("EnterChatGroup " + userID + " " + groupID + " " + chatType); }
            public ConnectResult RequestDeviceConnect(string userID, MultimediaDeviceType deviceType) { return ConnectResult.Succeed; }
            public void DisconnectGuestFromDevice(string userID, MultimediaDeviceType deviceType) { }
            public void SendMediaData(string userID, MultimediaDeviceType deviceType, int commandType, byte[] command) { }
            public byte[] ReceiveMediaData(string userID, MultimediaDeviceType deviceType, int commandType, byte[] command) { return System.Text.Encoding.UTF8.GetBytes("ReceiveMediaData " + userID + " " + deviceType + " " + commandType + " " + command.Length); }
            public bool DeviceIsWorking(MultimediaDeviceType deviceType) { return false; }
            public List<string> GetGuests(MultimediaDeviceType deviceType) { return new List<string>(); }
            public bool HasGuest(string userID) { return false; }
            public void RaiseChatMessage(string userID, string message) { this.Record("RaiseChatMessage " + userID + " " + message); }
        }
    }
}
