/*
 * Holds the metadata of one cached file in private fields, each exposed through a pair of
 * same-named methods: the parameterless overload returns the value and the one-argument overload
 * replaces it. No method validates its argument, so null strings and default DateTime values are
 * stored as given. Every accessor is marked NoInlining, so each call stays a real method call
 * rather than being folded into its caller.
 */
using System;
using System.Runtime.CompilerServices;

namespace CacheModels
{
    class CacheEntry
    {
        private string label;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Label()
        {
            return label;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Label(string value)
        {
            label = value;
        }

        private ulong size;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong Size()
        {
            return size;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Size(ulong value)
        {
            size = value;
        }

        private ulong version;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong Version()
        {
            return version;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Version(ulong value)
        {
            version = value;
        }

        /// <summary>
        /// FileCache files each entry in its dictionary under this value, so all entries with the
        /// same key share one list there.
        /// </summary>
        private string key;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Key()
        {
            return key;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Key(string value)
        {
            key = value;
        }

        /// <summary>
        /// FileCache.Find accepts an entry only when Owner, Revision and Created all equal the
        /// query's values exactly; Created is compared with DateTime equality, which compares
        /// ticks, so two times that differ by a single tick do not match.
        /// </summary>
        private string owner;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Owner()
        {
            return owner;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Owner(string value)
        {
            owner = value;
        }

        private ulong revision;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong Revision()
        {
            return revision;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Revision(ulong value)
        {
            revision = value;
        }

        private DateTime created;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime Created()
        {
            return created;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Created(DateTime value)
        {
            created = value;
        }

        /// <summary>
        /// Path of the cached file on disk; FileCache checks it with File.Exists and deletes that
        /// file when the entry expires, when it is removed with deleteFile set, or when the cache
        /// is disposed.
        /// </summary>
        private string filePath;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string FilePath()
        {
            return filePath;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FilePath(string value)
        {
            filePath = value;
        }

        /// <summary>
        /// Find compares this only when the query carries a non-null group, so a null query group
        /// matches an entry with any value here.
        /// </summary>
        private string group;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Group()
        {
            return group;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Group(string value)
        {
            group = value;
        }

        private ulong priority;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong Priority()
        {
            return priority;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Priority(ulong value)
        {
            priority = value;
        }

        /// <summary>
        /// Drives expiry in FileCache.Purge, which drops the entry once DateTime.Now minus this
        /// value reaches the TTL in seconds, and decides which match Find returns, since the newest
        /// value wins.
        /// </summary>
        private DateTime lastAccess;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime LastAccess()
        {
            return lastAccess;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LastAccess(DateTime value)
        {
            lastAccess = value;
        }
    }
}
