namespace SOLTADEX.Contracts
{
    /// <summary>
    /// WB操作Tag类型
    /// </summary>
    public class WBWorkTagType
    {
        /// <summary>
        /// 课件列表
        /// </summary>
        public const int CoursewareList = 0;
        /// <summary>
        /// 当前使用课件文件
        /// </summary>
        public const int CurrentCoursewareFile = 1;
    }
}
