/*
 * Integer-backed values from 0 to 7, with None as the zero default.
 */
namespace App.Features
{
    internal enum TransferError
    {
        None = 0,

        Compression = 1,

        Encryption = 2,

        Retry = 3,

        Priority = 4,

        Batching = 5,

        Ordering = 6,

        Logging = 7
    }
}
