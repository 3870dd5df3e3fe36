using SOLTADEX.Engine.Paint.Application;

namespace Core2
{
    internal interface CoursewareServiceBase
    {
        /// <summary>
        /// Looks up a Work by a string key.
        /// </summary>
        Work FindWork(string p0);
    }
}
