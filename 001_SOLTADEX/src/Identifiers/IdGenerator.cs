/*
 * Hands out process-wide unique string ids from a shared counter and random integers from one
 * shared Random, and both can be used from several threads.
 */
using System.Threading;
using ESBasic;

namespace Identifiers
{
    internal static class IdGenerator
    {
        private static System.Random random;
        private static int counter;
        /// <summary>
        /// 产生不重复的标识
        /// </summary>
        public static string MakeUnique(string prefix)
        {
            // The atomic increment gives the first caller 1, so MakeUnique("job") returns "job_1".
            // Past int.MaxValue the count wraps to negative values.
            int id = Interlocked.Increment(ref counter);
            return prefix + "_" + id.ToString();
        }

        public static int GetRandomInt()
        {
            lock (random)
            {
                return random.Next();
            }
        }

        static IdGenerator()
        {
            random = new System.Random();
            counter = 0;
        }
    }
}
