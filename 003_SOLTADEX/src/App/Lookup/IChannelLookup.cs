/*
 * Looks up a DownloadFileItem by its string ID through FindChannel.
 */
namespace App.Lookup
{
    using I3tVd7qNQgrUbl8Tix2;

    internal interface IChannelLookup 
    {
        DownloadFileItem FindChannel(string id);
    }
}
