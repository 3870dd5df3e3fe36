/*
 * Turns a disruption type into display text, namely the enum member's name from ToString. The
 * isSender flag does not affect the result.
 */
using SOLTADEX.Communication.Plus.FileTransceiver;

namespace FileTransferHelpers
{
    /// <summary>
    /// 将文件传输中断的类型转换为提示信息。
    /// </summary>
    internal class FileTransferErrorHelper
    {
        public FileTransferErrorHelper()
        {
        }

        public static string FormatDisruptionMessage(FileTransDisrupttedType type, bool isSender)
        {
            return type.ToString();
        }
    }
}
