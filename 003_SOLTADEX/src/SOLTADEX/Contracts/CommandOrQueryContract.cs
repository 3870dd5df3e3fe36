/*
 * Wraps a command or query aimed at one multimedia device type, made of an integer code and an
 * opaque byte payload. The class interprets neither value: CommandType is a plain int, so its
 * meaning comes from whoever reads it alongside MultimediaDeviceType.
 */
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;

namespace SOLTADEX.Contracts
{
    /// <summary>
    /// 命令/查询 契约
    /// </summary>
    public class CommandOrQueryContract
    {
        /// <summary>
        /// 多媒体设备类型
        /// </summary>
        public MultimediaDeviceType MultimediaDeviceType
        {
            get { return multimediaDeviceType; }
            set { multimediaDeviceType = value; }
        }
        private MultimediaDeviceType multimediaDeviceType;

        /// <summary>
        /// 命令或查询的类型
        /// </summary>
        public int CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }
        private int commandType;
        
        /// <summary>
        /// Raw command bytes. This is null after the empty constructor, and the constructor keeps
        /// the caller's array by reference.
        /// </summary>
        public byte[] Command
        {
            get { return command; }
            set { command = value; }
        }
        private byte[] command;

        public CommandOrQueryContract()
        {
        }
        public CommandOrQueryContract(MultimediaDeviceType type, int _commandType,byte[] _command)
        {
            this.multimediaDeviceType = type;
            this.commandType = _commandType;
            this.command = _command;
        }
        
    }
}
