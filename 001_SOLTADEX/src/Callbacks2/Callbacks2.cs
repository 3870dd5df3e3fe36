namespace Callbacks2
{
    using CacheModels;

    /// <summary>
    /// Carries a cache entry alongside the file name and a ulong total size.
    /// </summary>
    internal delegate void FileRequestHandler(string projectID, string senderID, string fileName, ulong totalSize, CacheEntry resumedFileItem, string comment);
}
