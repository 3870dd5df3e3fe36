using SOLTADEX.Paint;

namespace Core2
{
    internal interface CoursewareServiceBase
    {
        /// <summary>
        /// Looks up a Work by a string key, creating it when there is none.
        /// </summary>
        Work GetOrCreateWork(string p0);
    }
}
