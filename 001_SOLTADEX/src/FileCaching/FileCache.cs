/*
 * Keeps a lock-guarded index of cached files, grouping CacheEntry objects in lists keyed by Key()
 * and removing entries, together with their files on disk, once their last access is at least the
 * TTL in seconds old. Add2 inserts and then purges, Find returns the matching entry with the
 * newest LastAccess and drops entries whose file has vanished, Remove takes one entry out and can
 * delete its file, and Dispose deletes every remaining file. A TTL of zero or less turns caching
 * off: Add2 deletes the file it is given, Find returns null and Remove does nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ESBasic.Loggers;
using ESBasic.Threading.Engines;
using FfD0terQgmy8ff4Yuse;
using X3y7FQoPTycJ7Awpj5T;
using CacheModels;

namespace FileCaching
{
    class FileCache : CacheBase, IDisposable
    {
        /// <summary>
        /// Purge may replace this dictionary with a new one holding only non-empty lists, so code
        /// must read the field afresh instead of keeping an earlier reference.
        /// </summary>
        private Dictionary<string, List<CacheEntry>> entries;
        
        /// <summary>
        /// Add2, Remove and Find take this lock before touching the entries.
        /// </summary>
        private object syncLock;

        private AgileCycleEngine cycleEngine;
        /// <summary>
        /// TTL in seconds; zero or below disables the cache for Add2, Remove and Find.
        /// </summary>
        private int ttlSeconds;
        public int TTL4ResumedFileItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ttlSeconds; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ttlSeconds = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add2(CacheEntry entry)
        {
            // With caching off the entry is not kept, so its file is deleted at once and any
            // failure to delete is swallowed.
            if (ttlSeconds <= 0)
            {
                try
                {
                    bool exists = File.Exists(entry.FilePath());
                    if (exists)
                    {
                        File.Delete(entry.FilePath());
                    }
                }
                catch
                {
                }
                return;
            }
            object locker = this.syncLock;
            lock (locker)
            {
                // The first entry for a key creates that key's list.
                if (!this.entries.ContainsKey(entry.Key()))
                {
                    List<CacheEntry> list = new List<CacheEntry>();
                    this.entries.Add(entry.Key(), list);
                }
                this.entries[entry.Key()].Add(entry);
                // Purge runs inside the same lock, so each insert also sweeps expired entries
                // under every key.
                this.Purge();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(CacheEntry entry, bool deleteFile)
        {
            if (entry == null || ttlSeconds <= 0)
            {
                return;
            }
            object locker = this.syncLock;
            lock (locker)
            {
                if (!this.entries.ContainsKey(entry.Key()))
                {
                    return;
                }
                // The file is deleted before the entry leaves its list, so an exception from
                // File.Delete leaves the entry in place.
                if (deleteFile)
                {
                    bool exists = File.Exists(entry.FilePath());
                    if (exists)
                    {
                        File.Delete(entry.FilePath());
                    }
                }
                // An emptied list stays in the dictionary until a Purge that removes something
                // rebuilds it.
                this.entries[entry.Key()].Remove(entry);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CacheEntry Find(EntryQuery query)
        {
            if (ttlSeconds <= 0)
            {
                return null;
            }
            CacheEntry result = null;
            object locker = this.syncLock;
            lock (locker)
            {
                if (!this.entries.ContainsKey(query.O44eQOhuNC()))
                {
                    return null;
                }
                CacheEntry latest = null;
                // Loops over a copy because entries whose file is missing are removed from the
                // live list inside the loop.
                foreach (CacheEntry entry in new List<CacheEntry>(this.entries[query.O44eQOhuNC()]))
                {
                    if (entry.Owner() != query.XYiejddXjL() || entry.Revision() != query.WlHxiFABN9I() || entry.Created() != query.q0Aem4DjpO())
                    {
                        continue;
                    }
                    // A null group in the query skips this filter.
                    if (query.FyFegx54NG() != null && query.FyFegx54NG() != entry.Group())
                    {
                        continue;
                    }
                    bool exists = File.Exists(entry.FilePath());
                    if (!exists)
                    {
                        this.entries[query.O44eQOhuNC()].Remove(entry);
                        continue;
                    }
                    // Example: two matching entries last accessed at 10:00 and 10:05 yield the
                    // 10:05 one; on equal times the first one seen stays.
                    if (latest == null || entry.LastAccess() > latest.LastAccess())
                    {
                        latest = entry;
                    }
                }
                result = latest;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Purge()
        {
            // Any exception, such as a file that cannot be deleted, ends the sweep silently;
            // entries already taken out stay out and the dictionary is not rebuilt.
            try
            {
                int removed = 0;
                foreach (List<CacheEntry> list in this.entries.Values)
                {
                    foreach (CacheEntry entry in new List<CacheEntry>(list))
                    {
                        // Example: with ttlSeconds 600, an entry last accessed ten minutes ago
                        // gives 600 seconds, which meets the limit, so it is removed and its file
                        // deleted; called directly with a TTL of zero or below, this removes every
                        // entry whose LastAccess is not in the future.
                        TimeSpan tS = DateTime.Now - entry.LastAccess();
                        if (tS.TotalSeconds >= (double)ttlSeconds)
                        {
                            removed++;
                            list.Remove(entry);
                            bool exists = File.Exists(entry.FilePath());
                            if (exists)
                            {
                                File.Delete(entry.FilePath());
                            }
                        }
                    }
                }
                // Rebuilds the dictionary only when something expired, leaving out keys whose list
                // is now empty.
                if (removed > 0)
                {
                    Dictionary<string, List<CacheEntry>> dictionary = this.entries;
                    this.entries = new Dictionary<string, List<CacheEntry>>();
                    foreach (string key in dictionary.Keys)
                    {
                        if (dictionary[key].Count > 0)
                        {
                            this.entries.Add(key, dictionary[key]);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Deletes each tracked file, ignoring delete failures, then empties the index; the
            // entry lists themselves are not cleared.
            foreach (List<CacheEntry> list in this.entries.Values)
            {
                foreach (CacheEntry entry in new List<CacheEntry>(list))
                {
                    bool exists = File.Exists(entry.FilePath());
                    if (exists)
                    {
                        try
                        {
                            File.Delete(entry.FilePath());
                        }
                        catch
                        {
                        }
                    }
                }
            }
            this.entries.Clear();
        }
    }
}
