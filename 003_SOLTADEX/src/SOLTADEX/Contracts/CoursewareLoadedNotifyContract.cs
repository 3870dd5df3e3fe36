/*
 * Reports how far loading of one courseware file has got for one group, as a total user count and
 * a count of users who have finished, beside the group ID and file name.
 */
namespace SOLTADEX.Contracts
{
    /// <summary>
    /// 课件加载完成通知
    /// </summary>
    public class CoursewareLoadedNotifyContract
    {
        string groupID;
        string coursewareFileName;
        int totalUserCount;
        int completedUserCount;
        public CoursewareLoadedNotifyContract() { }

        /// <summary>
        /// Argument order is group ID, file name, total, done; nothing checks that done stays
        /// between zero and total, so any ratio built from them must handle a total of zero.
        /// </summary>
        public CoursewareLoadedNotifyContract(string _groupID, string file, int total, int done)
        {
            this.groupID = _groupID;
            this.coursewareFileName = file;
            this.totalUserCount = total;
            this.completedUserCount = done;
        }
        /// <summary>
        /// 班课ID
        /// </summary>
        public string GroupID { get { return this.groupID; } set { this.groupID = value; } }

        /// <summary>
        /// 课件文件名
        /// </summary>
        public string CoursewareFileName { get { return this.coursewareFileName; } set { this.coursewareFileName = value; } }

        /// <summary>
        /// 总人数
        /// </summary>
        public int TotalUserCount { get { return this.totalUserCount; } set { this.totalUserCount = value; } }

        /// <summary>
        /// 已完成人数
        /// </summary>
        public int CompletedUserCount { get { return this.completedUserCount; } set { this.completedUserCount = value; } }
    }
}
