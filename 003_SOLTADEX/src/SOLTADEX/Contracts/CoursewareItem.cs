/*
 * Describes one courseware file by name, upload time and size; the parameterless constructor
 * leaves the name null, the time at DateTime.MinValue and the size zero, for filling through the
 * setters.
 */
using System;

namespace SOLTADEX.Contracts
{
    public class CoursewareItem
    {
        string fileName;
        DateTime uploadTime;
        int size;
        public CoursewareItem() { }
        /// <summary>
        /// Stores the values as given, with no check for a null name or a negative size.
        /// </summary>
        public CoursewareItem(string file, DateTime time, int _size)
        {
            this.fileName = file;
            this.uploadTime = time;
            this.size = _size;
        }
        /// <summary>
        /// 课件名
        /// </summary>
        public string FileName { get { return this.fileName; } set { this.fileName = value; } }

        /// <summary>
        /// 上传时间
        /// </summary>
        public DateTime UploadTime { get { return this.uploadTime; } set { this.uploadTime = value; } }

        /// <summary>
        /// 大小
        /// </summary>
        public int Size { get { return this.size; } set { this.size = value; } }
    }
}
