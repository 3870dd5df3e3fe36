/*
 * Abstract base for file-transfer message processors. Callers supply a room message, connection
 * envelope, control packet, data packet and transfer status through set-only properties, each
 * stored as object. Derived classes read the protected fields. CanProcess accepts any message
 * type, and ConvertMessage returns its input unchanged.
 */
using SOLTADEX.Communication.Plus.Application.FileTransfering;
using FileTransferCore;

namespace FileTransferProcessing
{
    /// <summary>
    /// 文件传输消息处理器的基类。
    /// </summary>
    internal abstract class MessageProcessorBase
    {
        private int messageType;
        protected object room;
        protected object sender;
        protected object receiver;
        protected object data;
        private object status;

        protected MessageProcessorBase()
        {
        }

        public FileMessageTypeRoom RoomMessage
        {
            set { this.room = value; }
        }

        public ConnectionEventArgs EnvelopeMessage
        {
            // The envelope is stored in the sender field, and ControlMessage below goes into
            // receiver, so subclasses must read them under those names.
            set { this.sender = value; }
        }

        public ControlPacket ControlMessage
        {
            set { this.receiver = value; }
        }

        public DataPacket DataMessage
        {
            set { this.data = value; }
        }

        public FileTransferBase StatusMessage
        {
            set { this.status = value; }
        }

        /// <summary>
        /// The messageType argument is never examined, so every call returns true.
        /// </summary>
        public bool CanProcess(int messageType)
        {
            return true;
        }

        protected ProcessedMessage ConvertMessage(ProcessedMessage message)
        {
            return message;
        }
    }
}
