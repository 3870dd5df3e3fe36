/*
 * Provides a cache that keeps nothing: the TTL always reads as zero and ignores writes, Find
 * always returns null, and Logger, Add, Remove, Purge and Dispose return at once without doing
 * anything.
 */
using System;
using System.Runtime.CompilerServices;
using ESBasic.Loggers;
using ESBasic.Threading.Engines;
using FfD0terQgmy8ff4Yuse;
using X3y7FQoPTycJ7Awpj5T;
using CacheModels;

namespace CacheStubs
{
    class NullCache : CacheBase, IDisposable
    {
        /// <summary>
        /// Assigning here has no effect, so a caller that sets a TTL and reads it back still gets
        /// 0.
        /// </summary>
        public int TTL4ResumedFileItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Logger(IAgileLogger logger)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(CacheEntry entry)
        {
        }

        /// <summary>
        /// Every query gets null, the same result FileCache gives on a miss or when its TTL is zero
        /// or below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CacheEntry Find(EntryQuery query)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(CacheEntry entry, bool deleteFile)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Purge()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
        }
    }
}
