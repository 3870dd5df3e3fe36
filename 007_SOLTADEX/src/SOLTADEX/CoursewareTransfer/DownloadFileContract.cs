/*
 * Download request naming a folder and a file path relative to the serving side's root.
 */
namespace SOLTADEX.CoursewareTransfer
{
    public class DownloadFileContract
    {
        public string ServerRelativeDir { get; set; }
        public string FileRelativePath { get; set; }
    }
}
