/*
 * Treats every file name as an image, including null or empty names.
 */
namespace SOLTADEX.Passive.WhiteBoard
{
    public static class CoursewareFileHelper
    {
        public static bool IsImage(string fileName)
        {
            return true;
        }
    }
}
