using ESBasic;

namespace SOLTADEX.CoursewareTransfer.Passive
{
    public interface ICoursewareTransferManager
    {
        /// <summary>
        /// A run has ended: the file's name, true for a download, and whether it succeeded.
        /// </summary>
        event CbGeneric<string, bool, bool> SynchronizeCompleted;

        CoursewareTransferTypes FolderSyncInfoTypes { get; set; }
    }
}
