namespace FileTransfer
{
    using CacheModels;
    using System;
    using X3y7FQoPTycJ7Awpj5T;

    internal interface CacheBase : IDisposable
    {
        int TTL4ResumedFileItem { get; set; }

        void SaveResumeInfo(CacheEntry entry);

        CacheEntry LoadResumeInfo(EntryQuery query);

        /// <summary>
        /// deleteFile chooses whether the file is removed along with its resume record.
        /// </summary>
        void RemoveResumeInfo(CacheEntry entry, bool deleteFile);

        void ClearResumeInfo();
    }
}
