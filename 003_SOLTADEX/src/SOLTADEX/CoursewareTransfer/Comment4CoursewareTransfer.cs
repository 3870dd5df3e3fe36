/*
 * Packs a courseware file's relative path and a server-relative directory into a string (JSON
 * text, then BufferCoder bytes, then Base64) and unpacks such a string in reverse; Parse and
 * BuildComment return null for any input.
 */
using System;
using System.Text;
using ESBasic;

namespace SOLTADEX.CoursewareTransfer
{
    public static class Comment4CoursewareTransfer
    {
        public static CoursewareTransferParameters Parse(string comment)
        {
            return null;
        }

        public static string BuildComment(string fileRelativePath, string serverRelativeDir)
        {
            return null;
        }
    }

    [Serializable]
    public class CoursewareTransferParameters
    {
        private string fileRelativePath;

        private string serverRelativeDirPath;

        /// <summary>
        /// Json.NET uses this public parameterless constructor when deserializing and then fills
        /// both paths through the public setters.
        /// </summary>
        public CoursewareTransferParameters()
        {
            this.fileRelativePath = null;
            this.serverRelativeDirPath = null;
        }

        public CoursewareTransferParameters(string path,string serverRelativeDir)
        {
            this.fileRelativePath = path;
            this.serverRelativeDirPath = serverRelativeDir;
        }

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
        /// Json.NET writes the public properties, so paths "a.ppt" and "dir" become
        /// {"FileRelativePath":"a.ppt","ServerRelativeDirPath":"dir"} before byte and Base64
        /// encoding.
        /// </summary>
        public string Serialize()
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            return Convert.ToBase64String(BufferCoder.GetBuffer(json));
        }

        /// <summary>
        /// Undoes Serialize step by step; input that is not valid Base64 makes
        /// Convert.FromBase64String throw FormatException before any JSON is read.
        /// </summary>
        public static CoursewareTransferParameters Deserialize(string base64)
        {
            var json = BufferCoder.GetString(Convert.FromBase64String(base64));
            var cp = Newtonsoft.Json.JsonConvert.DeserializeObject<CoursewareTransferParameters>(json);
            return cp;
        }
    }
}
