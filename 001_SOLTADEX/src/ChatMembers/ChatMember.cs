/*
 * Represents one chat member by its ID and the connectors for its media: a microphone connector
 * always, and a camera connector only for video chats. DisconnectConnectors drops both connections
 * but leaves the member valid, while Close also marks it invalid for good.
 */
using SOLTADEX.Passive.Audio;
using SOLTADEX.Passive.Video;
using SOLTADEX.Contracts;
using SOLTADEX.Passive.MultiChat;

namespace ChatMembers
{
    internal sealed class ChatMember: IChatUnit
    {
        #region IChatUnit Members

        private ChatType chatType;
        private string memberID;
        public string MemberID { get { return this.memberID; } }

        /// <summary>
        /// Set true on construction and cleared only by Close; nothing sets it back.
        /// </summary>
        private bool valid;

        public bool Valid
        {
            get { return this.valid; }
        }

        private MicrophoneConnector microphoneConnector;
        private DynamicCameraConnector dynamicCameraConnector;//null when audio chat

        internal ChatMember(string memberID, ChatType chatType)
        {
            this.memberID = memberID;
            this.chatType = chatType;
            this.valid = true;
            this.microphoneConnector = new MicrophoneConnector();
            if (chatType == ChatType.Video)
            {
                this.dynamicCameraConnector = new DynamicCameraConnector();
            }
        }

        public MicrophoneConnector MicrophoneConnector
        {
            get { return this.microphoneConnector; }
        }

        public DynamicCameraConnector DynamicCameraConnector
        {
            get { return this.dynamicCameraConnector; }
        }
  
        internal void Close()
        {
           this.DisconnectConnectors();
            this.valid = false;
        }

        internal void DisconnectConnectors()
        {
            this.microphoneConnector.Disconnect();

            // The camera connector exists only for video, so this check keeps audio members from
            // touching a null field.
            if (this.chatType == ChatType.Video)
            {
                this.dynamicCameraConnector.Disconnect();
            }
        }

        #endregion
    }
}
