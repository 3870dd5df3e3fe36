/*
 * Gives the three courseware message kinds consecutive integer ids, starting one above a base key,
 * so that handlers can compare incoming information types against them.
 */
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;

namespace SOLTADEX.CoursewareTransfer
{   
    /// <summary>
    /// Define information type for Course ware transfer service
    /// </summary>
    public class CoursewareTransferTypes : BaseInformationTypes
    {
        /// <summary>
        /// The default base of -300 yields ReqDirectoryInfo -299, DownloadFiles -298 and
        /// FileNotExistNotify -297.
        /// </summary>
        public CoursewareTransferTypes() : this(-300) { }

        /// <summary>
        /// Start customized inforamtion type id
        /// </summary>
        public CoursewareTransferTypes(int _startKey)
        {
            // Pre-increment makes the first id one above the key, and the assignment order fixes
            // which kind gets which id.
            reqDirectoryInfo = ++_startKey;
            downloadFiles = ++_startKey;
            fileNotExistNotify = ++_startKey;
        }
        private int reqDirectoryInfo;
        public int ReqDirectoryInfo
        {
            get { return reqDirectoryInfo; }
            set { reqDirectoryInfo = value; }
        }

        private int downloadFiles;
        public int DownloadFiles
        {
            get { return downloadFiles; }
            set { downloadFiles = value; }
        }


        private int fileNotExistNotify;
        public int FileNotExistNotify
        {
            get { return fileNotExistNotify; }
            set { fileNotExistNotify = value; }
        }
    }
}
