using System.Collections.Generic;
using SOLTADEX;
using SOLTADEX.Server;

namespace MultimediaServerHost
{
	internal partial class MultimediaServer
		: IMultimediaServer
	{
		/// <summary>
		/// Builds a log pool under the configured root log folder's "MultimediaServer" subfolder
		/// and passes it to the logger overload.
		/// </summary>
		public MultimediaServer(int listenPort, IUserVerifier userVerifier, SOLTADEXConfiguration config, bool hasSharedWhiteBoard)
			: this(listenPort, userVerifier, config, hasSharedWhiteBoard, new ESBasic.Loggers.LogPool(config.RootLogFolder + "\\MultimediaServer")) { }

		/// <summary>
		/// Same as the log-pool constructor, then records the given SN through
		/// SetSpecialRoomSystemSN once the engine exists.
		/// </summary>
		public MultimediaServer(int listenPort, IUserVerifier userVerifier, SOLTADEXConfiguration config, bool hasSharedWhiteBoard, string specialUserSNOnBroadcast)
			: this(listenPort, userVerifier, config, hasSharedWhiteBoard, new ESBasic.Loggers.LogPool(config.RootLogFolder + "\\MultimediaServer")) 
		{
			this.SetSpecialRoomSystemSN(specialUserSNOnBroadcast);
		}

		/// <summary>
		/// All work is delegated to the Thread4MMS engine created here; the other constructors
		/// chain to this one.
		/// </summary>
		public MultimediaServer(int listenPort, IUserVerifier userVerifier, SOLTADEXConfiguration config, bool hasSharedWhiteBoard, ESBasic.Loggers.IAgileLogger logger)
		{
			customDebugger.L(ESBasic.Loggers.LogLevel.Debug, "Multimecia Server is constructing...");
			this.engine = new Thread4MMS(listenPort, userVerifier, config, hasSharedWhiteBoard, logger);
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
			return null;
		}

		internal SOLTADEX.Paint.Messages.WBBroadcastTypes GetBroadcastTypes()
		{
			return null;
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

		/// <summary>
		/// Always 0, whatever listen port was passed to the constructor.
		/// </summary>
		public int Port {
			get {
				return 0;
			}
		}
		public int UserCount
		{
			get {
				return 0;
			}
		}

		/// <summary>
		/// Always false and GetOnlineUserList always null here, so online checks cannot rely on
		/// this facade.
		/// </summary>
		public bool IsUserOnLine(string uSN)
		{
			return false;
		}

		public List<string> GetOnlineUserList()
		{
			return null;
		}


		public List<string> GetMultiChatMembers(SOLTADEX.Contracts.ChatType chatType, string groupSN)
		{
			return null;
		}

		void LogUserDisconnected(UserSessions.UserSession user)
		{
		}

		public event ESBasic.CbGeneric<string> UserDisconnected;
		public event ESBasic.CbGeneric<string> UserConnected;


		public void Close()
		{
		}

	}
}
