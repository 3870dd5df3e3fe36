/*
 * Plain data holders for file transfer. FilePackage carries a chunk of bytes tagged with a project
 * id, an index and a PackageType, and FoldTransferingNextFileInfo pairs a relative file path with
 * a length.
 */
using System;

namespace SOLTADEX.Communication.Plus.FileTransceiver
{
    /// <summary>
    /// Only FilePackage is marked serializable; FoldTransferingNextFileInfo has no such attribute.
    /// </summary>
    [Serializable]
    public class FilePackage
    {
        private string projectID;
        /// <summary>
        /// A byte, so the index spans 0 to 255.
        /// </summary>
        private byte index;
        private byte[] data;
        private PackageType packageType;

        public string ProjectID
        {
            get { return projectID; }
            set { projectID = value; }
        }

        public byte Index
        {
            get { return index; }
            set { index = value; }
        }

        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public PackageType PackageType
        {
            get { return packageType; }
            set { packageType = value; }
        }
    }

    public class FoldTransferingNextFileInfo
    {
        private string relativeFilePath;
        private ulong fileLength;

        public string RelativeFilePath
        {
            get { return relativeFilePath; }
            set { relativeFilePath = value; }
        }

        public ulong FileLength
        {
            get { return fileLength; }
            set { fileLength = value; }
        }
    }
}
