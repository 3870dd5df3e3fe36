/*
 * Carries the two relative paths that travel inside a file-transfer comment, converting them to
 * and from Base64 text.
 */
using System;
using CompactSerialization;

namespace SOLTADEX.CoursewareTransfer
{
    /// <summary>
    /// 用户交换数据流的文本格式协议通讯参数
    /// </summary>
    [Serializable]
    public class CoursewareTransferParameters
    {
        private string fileRelativePath;    // 传输目标文件相对其节点根目录的相对路径
        private string serverRelativeDirPath;   // 不包含文件名的目录路径。文件将存储于 完整节点根路径\ServerRelativeDirPath\FileRelativePath

        public CoursewareTransferParameters() { }

        public string FileRelativePath
        {
            get { return fileRelativePath; }
            set { fileRelativePath = value; }
        }

        public string ServerRelativeDirPath
        {
            get { return serverRelativeDirPath; }
            set { serverRelativeDirPath = value; }
        }

        /// <summary>
        /// 序列化完整对象，Server 端反序列化为对象才可以使用
        /// </summary>
        /// <returns>序列化后的 Base64 字符串</returns>
        public string Serialize()
        {
            // Serialize and Deserialize are inverses: the object goes to bytes through
            // CompactObjectSerializer, then to Base64 so the result fits in a string comment.
            byte[] timesByte = CompactObjectSerializer.Instance().Serialize<CoursewareTransferParameters>(this);
            
            string base64 = Convert.ToBase64String(timesByte);
            return base64;
        }

        /// <summary>
        /// Throws FormatException on invalid Base64; Comment4CoursewareTransfer.Parse passes in
        /// everything after the prefix.
        /// </summary>
        public static CoursewareTransferParameters Deserialize(string base64)
        {
            byte[] bytes = Convert.FromBase64String(base64);
            return CompactObjectSerializer.Instance().Deserialize<CoursewareTransferParameters>(bytes, 0);
        }

    }
}
