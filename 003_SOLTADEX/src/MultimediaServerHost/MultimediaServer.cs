using System.Collections.Generic;
using SOLTADEX;
using SOLTADEX.Server;

namespace MultimediaServerHost
{
	internal partial class MultimediaServer
		: IMultimediaServer, Storage2.PathProvider
	{
		private Thread4MMS engine;
		private SOLTADEX.Contracts.SOLTADEXInfoTypes infoTypes = new SOLTADEX.Contracts.SOLTADEXInfoTypes(SOLTADEX.Contracts.SOLTADEXInfoTypes.StartKey);
		private Classroom.Relay.ChatMessageHandler chatMessageHandler = new Classroom.Relay.ChatMessageHandler();
		private SOLTADEX.Paint.WBBroadcastTypes broadcastTypes = new SOLTADEX.Paint.WBBroadcastTypes(SOLTADEX.Paint.WBBroadcastTypes.StartKey);
		private PaintBridge.PaintInformationHandler whiteBoardHandler = new PaintBridge.PaintInformationHandler();
		private CoursewareTransferHandlers.CoursewareTransferHandler coursewareHandler = new CoursewareTransferHandlers.CoursewareTransferHandler();
		private Transport2.ClientSession coursewareSession;
		private CoursewareSync.PaintWorkManager paintWorkManager;
		private string coursewaresRootPath;
		private ESBasic.Loggers.LogPool customDebugger;
		private string specialRoomSystemSN;

		/// <summary>
		/// Builds a log pool under the configured root log folder's "MultimediaServer" subfolder
		/// and passes it to the logger overload.
		/// </summary>
		public MultimediaServer(int listenPort, SOLTADEX.Server.IUserVerifier userVerifier, SOLTADEXConfiguration config, bool hasSharedWhiteBoard)
			: this(listenPort, userVerifier, config, hasSharedWhiteBoard, new ESBasic.Loggers.LogPool(config.RootLogFolder + "\\MultimediaServer")) { }

		/// <summary>
		/// Same as the log-pool constructor, then records the given SN through
		/// SetSpecialRoomSystemSN once the engine exists.
		/// </summary>
		public MultimediaServer(int listenPort, SOLTADEX.Server.IUserVerifier userVerifier, SOLTADEXConfiguration config, bool hasSharedWhiteBoard, string specialUserSNOnBroadcast)
			: this(listenPort, userVerifier, config, hasSharedWhiteBoard, new ESBasic.Loggers.LogPool(config.RootLogFolder + "\\MultimediaServer")) 
		{
			this.SetSpecialRoomSystemSN(specialUserSNOnBroadcast);
		}

		/// <summary>
		/// All work is delegated to the Thread4MMS engine created here, with the chat message
		/// handler answering what is asked of the server and the group handler keeping the groups;
		/// the other constructors chain to this one. A user gone offline is told to its contacts.
		/// </summary>
		public MultimediaServer(int listenPort, SOLTADEX.Server.IUserVerifier userVerifier, SOLTADEXConfiguration config, bool hasSharedWhiteBoard, ESBasic.Loggers.IAgileLogger logger)
		{
			this.customDebugger = new ESBasic.Loggers.LogPool(config.RootLogFolder + "\\MultimediaServer");
			customDebugger.L(ESBasic.Loggers.LogLevel.Debug, "Multimecia Server is constructing...");
			this.engine = new Thread4MMS(listenPort, userVerifier, config, hasSharedWhiteBoard, logger);
			this.engine.UserConnected += delegate(string userID) { if (this.UserConnected != null) { this.UserConnected(userID); } };
			this.engine.UserDisconnected += delegate(string userID) { if (this.UserDisconnected != null) { this.UserDisconnected(userID); } };
			GroupInfoHandler groupHandler = new GroupInfoHandler(new SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupInfoTypes(SOLTADEX.Communication.Plus.Raid.DynamicGroup.GroupInfoTypes.StartKey), this.engine);
			ChatService.Storage.ContactIndex contactIndex = new ChatService.Storage.ContactIndex();
			this.engine.UserDisconnected += delegate(string userID) { this.engine.NotifyFriendOffline(userID, contactIndex.GetContactList(userID, null)); contactIndex.RemoveUser(userID); };
			// The whiteboards of the groups: a group's work keeps its members' edits and is handed to a
			// member who asks for it (800x600 pages).
			this.paintWorkManager = new CoursewareSync.PaintWorkManager(this.infoTypes, this.broadcastTypes, new System.Drawing.Size(800, 600), groupHandler, groupHandler, this);
			this.chatMessageHandler.Initialize(this.engine, this.infoTypes, config, contactIndex, this.paintWorkManager, groupHandler);
			this.whiteBoardHandler.Initialize(this.infoTypes.GetWhiteboardWork, this.broadcastTypes, this.paintWorkManager, groupHandler, this.engine);
			this.chatMessageHandler.AddChatGroupJoined(delegate(SOLTADEX.Contracts.ChatType chatType, string groupID, string userID) { if (this.SomeoneJoinChatGroup != null) { this.SomeoneJoinChatGroup(chatType, groupID, userID); } });
			this.chatMessageHandler.AddChatGroupExited(delegate(SOLTADEX.Contracts.ChatType chatType, string groupID, string userID) { if (this.SomeoneQuitChatGroup != null) { this.SomeoneQuitChatGroup(chatType, groupID, userID); } });
			this.chatMessageHandler.AddFrameSent(delegate(MultimediaDeviceType deviceType, string sourceUserID, string destUserID) { if (this.FrameDiscarded != null) { this.FrameDiscarded(deviceType, sourceUserID, destUserID); } });
			// An audio message to a user who is not online is told to the program.
			this.engine.InformationPostFailed += delegate(string sourceUserID, string destUserID, int informationType, byte[] content) { if (informationType == this.infoTypes.AudioMessage && this.AudioMessagePostFailed != null) { this.AudioMessagePostFailed(sourceUserID, destUserID, Infrastructure.ObjectSerializer.DefaultSerializer().Deserialize<SOLTADEX.Passive.ShortMessages.AudioMessage>(content, 0)); } };
			this.engine.InformationHandler = this.chatMessageHandler;
			this.engine.WhiteBoardHandler = this.whiteBoardHandler;
			this.engine.GroupHandler = groupHandler;
			// The groups' coursewares are moved as the server's files; the handler takes them once
			// the server has a courseware folder (CoursewaresRootPath), and a file received there
			// sends its board's courseware list again.
			this.coursewareSession = new Transport2.ClientSession(this.engine);
			this.coursewareHandler.SetTypes(new SOLTADEX.CoursewareTransfer.CoursewareTransferTypes());
			this.coursewareHandler.AddCallback(this.paintWorkManager.OnCoursewareFileChanged);
			this.engine.FileController = this.coursewareSession.GetFileController();
		}

		private void SetSpecialRoomSystemSN(string sn)
		{
			this.specialRoomSystemSN = sn;
		}

		/// <summary>
		/// Always returns null; callers must handle a null state.
		/// </summary>
		internal ChannelBusyGuessing.ChannelBusyState GetChannelBusyState()
		{
			return null;
		}

		internal SOLTADEX.Contracts.SOLTADEXInfoTypes GetInfoTypes()
		{
			return this.infoTypes;
		}

		internal SOLTADEX.Paint.WBBroadcastTypes GetBroadcastTypes()
		{
			return this.broadcastTypes;
		}

		private void LogApplicationEvent(SOLTADEX.Communication.Plus.Application.Information info)
		{
		}        

		/// <summary>
		/// 该方法不适合频繁调用
		/// </summary>
		/// <param name="toUserSN">要发送的目标用户的SN，null表示全体助教用户</param>
		/// <param name="message"></param>
		public void SendMicroMessage(string toUserSN, SOLTADEX.Passive.MicroMessages.MicroMessage message)
		{
			this.engine.SendMicroMessage(toUserSN, message);
		}

		private void LogMicroMessageArrvied(UserSessions.UserSession fromUser, SessionMessages.SessionMessage message)
		{
		}

        /// <summary>
        /// Getter always reports true and the setter ignores the assigned value.
        /// </summary>
        public bool AgileChannelBusyGuesserEnabled
        {
            get {
                return true;
            }
            set {
            }
        }

		public event ESBasic.CbGeneric<string, string, SOLTADEX.Passive.MicroMessages.MicroMessage> MicroMessagePostFailed;

		public int Port {
			get {
				return this.engine.Port;
			}
		}
		public int UserCount
		{
			get {
				return this.engine.UserCount;
			}
		}

		public bool IsUserOnLine(string uSN)
		{
			return this.engine.IsUserOnLine(uSN);
		}

		public List<string> GetOnlineUserList()
		{
			return this.engine.GetAllUsers();
		}


		public List<string> GetMultiChatMembers(SOLTADEX.Contracts.ChatType chatType, string groupSN)
		{
			return this.chatMessageHandler.FindChatGroupMembers(chatType, groupSN);
		}

		void LogUserDisconnected(UserSessions.UserSession user)
		{
		}

		public event ESBasic.CbGeneric<string> UserDisconnected;
		public event ESBasic.CbGeneric<string> UserConnected;

		public IGuestFilter GuestFilter
		{
			get { return this.chatMessageHandler.GetGuestFilter(); }
			set { this.chatMessageHandler.SetGuestFilter(value); }
		}

		public ServerAdvancedOptions Advanced
		{
			get {
				return ServerAdvancedOptions.GetInstance();
			}
		}

		/// <summary>
		/// The folder of the groups' coursewares, one subfolder each: uploads land there and
		/// downloads are read from there.
		/// </summary>
		public string CoursewaresRootPath
		{
			get { return this.coursewaresRootPath; }
			set
			{
				this.coursewaresRootPath = value;
				this.coursewareHandler.SetDirectory(value);
				if (this.engine.CoursewareHandler == null)
				{
					this.coursewareHandler.Initialize(this.coursewareSession);
					this.engine.CoursewareHandler = this.coursewareHandler;
				}
			}
		}

		public string GetCoursewaresRootPath()
		{
			return this.CoursewaresRootPath;
		}

		public event ESBasic.CbGeneric<string, string, SOLTADEX.Passive.ShortMessages.AudioMessage> AudioMessagePostFailed;
		public event ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> SomeoneJoinChatGroup;
		public event ESBasic.CbGeneric<SOLTADEX.Contracts.ChatType, string, string> SomeoneQuitChatGroup;
		public event ESBasic.CbGeneric<MultimediaDeviceType, string, string> FrameDiscarded;

		/// <summary>
		/// The audio message goes to the user as the server's information, which the user's audio
		/// message controller reads as one from a user.
		/// </summary>
		public void SendAudioMessage(string destUserID, SOLTADEX.Passive.ShortMessages.AudioMessage msg)
		{
			this.engine.Send(destUserID, this.infoTypes.AudioMessage, Infrastructure.ObjectSerializer.DefaultSerializer().Serialize<SOLTADEX.Passive.ShortMessages.AudioMessage>(msg), true, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
		}

		/// <summary>
		/// Sends the board's courseware list, read from its folder, to its members again.
		/// </summary>
		public void RefreshCoursewares(string whiteBoardID)
		{
			this.paintWorkManager.NotifyChanged(whiteBoardID);
		}


		public void Close()
		{
			this.engine.Close();
		}

	}
}
