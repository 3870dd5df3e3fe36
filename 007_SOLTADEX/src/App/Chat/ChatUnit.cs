/*
 * Models one chat participant. It exposes a member ID, a validity flag, a microphone connector and
 * a camera connector as read-only properties, plus a Tag that callers can set freely. Close shuts
 * the unit down by disconnecting the connectors through DisconnectConnectors and then clearing the
 * valid flag. The camera connector is touched only when the unit's chat type is video.
 */
using SOLTADEX.Passive.MultiChat;
using SOLTADEX.Contracts;
using SOLTADEX.Passive.Audio;
using SOLTADEX.Passive.Video;

namespace App.Chat
{
    /// <summary>
    /// 代表了一个可以接收和发送数据的聊天单元 
    /// </summary>
    class ChatUnit : IChatUnit
    {
        #region IChatUnit members
        /// <summary>
        /// Holds any object the caller attaches. Nothing in this class reads it, so its meaning is
        /// up to the caller.
        /// </summary>
        public object Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        /// <summary>
        /// 聊天单元对应的成员ID 
        /// </summary>
        public string MemberID
        {
            get
            {
                return this.memberID;
            }
        }

        /// <summary>
        /// 是否有效
        /// </summary>
        public bool Valid
        {
            // Reads the valid field, which Close sets to false once the connectors have been
            // disconnected.
            get
            {
                return this.valid;
            }
        }

        /// <summary>
        /// 音频连接器 
        /// </summary>
        public MicrophoneConnector MicrophoneConnector
        {
            get
            {
                return this.microphoneConnector;
            }
        }

        /// <summary>
        ///  视频连接器 
        /// </summary>
        public DynamicCameraConnector DynamicCameraConnector
        {
            get
            {
                return this.dynamicCameraConnector;
            }
        }
        #endregion IChatUnit members

        #region Internal methods
        /// <summary>
        /// 关闭所有聊天设备，并将本单元标记为无效 
        /// </summary>
        internal void Close()
        {
            // The connectors are disconnected before the flag is cleared. If Disconnect throws,
            // valid keeps its earlier value.
            this.DisconnectConnectors();
            this.valid = false;
        }

        /// <summary>
        /// <see cref="Close"/>
        /// </summary>
        internal void DisconnectConnectors()
        {
            this.microphoneConnector.Disconnect();
            // The microphone is always disconnected. The camera connector is disconnected only for
            // ChatType.Video, and for any other chat type the method returns without touching it.
            if (this.chatType != ChatType.Video)
            {
                return;
            }
            this.dynamicCameraConnector.Disconnect();
        }

        private object tag;

        /// <summary>
        /// 成员ID 
        /// </summary>
        private string memberID;

        /// <summary>
        /// 是否有效
        /// </summary>
        private bool valid;

        /// <summary>
        /// 聊天类型 
        /// </summary>
        private ChatType chatType;

        /// <summary>
        /// 用于接收麦克风数据。
        /// </summary>
        private MicrophoneConnector microphoneConnector;
        /// <summary>
        /// Used on shutdown only when chatType is ChatType.Video, as DisconnectConnectors shows.
        /// </summary>
        private DynamicCameraConnector dynamicCameraConnector;
        #endregion Internal methods
    }
}
