/*
 * Wraps CoursewareTransferParameters into a transfer comment and back again: a fixed prefix loaded
 * from resources, followed by the Base64 text of the parameters.
 */
using System;

using App.Localization;

namespace SOLTADEX.CoursewareTransfer
{
    public static class Comment4CoursewareTransfer
    {
        private static readonly string DIRECTION_COMMENT = ResourceStringLoader.LoadResourceString(28568);

        /// <summary>
        /// Returns null for a null comment or one without the prefix; a prefixed comment with
        /// invalid Base64 makes Convert.FromBase64String throw FormatException instead.
        /// </summary>
        public static CoursewareTransferParameters Parse(string comment)
        {
            return (comment == null || !comment.StartsWith(DIRECTION_COMMENT)) 
                ? null
                : CoursewareTransferParameters.Deserialize(comment.Substring(DIRECTION_COMMENT.Length));
        }

        public static string BuildComment(string fileRelativePath, string serverRelativeDir)
        {
            CoursewareTransferParameters p = new CoursewareTransferParameters { FileRelativePath = fileRelativePath, ServerRelativeDirPath = serverRelativeDir };
            string base64 = p.Serialize();
            string c = DIRECTION_COMMENT + base64;
            return c;
        }
    }
}
