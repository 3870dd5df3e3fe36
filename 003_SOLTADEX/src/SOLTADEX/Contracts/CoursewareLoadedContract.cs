/*
 * Pairs a group ID with a courseware file name in one settable object; the parameterless
 * constructor leaves both null until the setters fill them.
 */
namespace SOLTADEX.Contracts
{
    public class CoursewareLoadedContract
    {
        string groupID;
        string coursewareFileName;
        public CoursewareLoadedContract() { }
        /// <summary>
        /// Takes the group ID first and the file name second, and stores both unchecked.
        /// </summary>
        public CoursewareLoadedContract(string _groupID, string file)
        {
            this.groupID = _groupID;
            this.coursewareFileName = file;
        }
        /// <summary>
        /// 班课ID
        /// </summary>
        public string GroupID { get { return this.groupID; } set { this.groupID = value; } }

        /// <summary>
        /// 课件文件名
        /// </summary>
        public string CoursewareFileName { get { return this.coursewareFileName; } set { this.coursewareFileName = value; } }
    }
}
