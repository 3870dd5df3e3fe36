/*
 * Holds the paths of one download request. CoursewareInfoHandler deserializes it from received
 * bytes and reads only FileRelativePath.
 */
using ESBasic;

namespace SOLTADEX.CoursewareTransfer
{
    public class DownloadFileContract
    {

        public DownloadFileContract() { }
        /// <param name="_serverRelativeDir"></param>
        /// <param name="filePath"></param>
        public DownloadFileContract(string _serverRelativeDir, string filePath) 
        {
            // Neither argument is checked, so null or empty paths are stored as given.
            this.serverRelativeDir = _serverRelativeDir;
            this.fileRelativePath = filePath;
        }
        private string serverRelativeDir;
        public string ServerRelativeDir
        {
            get { return serverRelativeDir; }
            set { serverRelativeDir = value; }
        }

        private string fileRelativePath;
        public string FileRelativePath
        {
            get { return fileRelativePath; }
            set { fileRelativePath = value; }
        }
    }
}
