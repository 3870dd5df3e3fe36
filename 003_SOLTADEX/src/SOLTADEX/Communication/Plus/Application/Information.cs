namespace SOLTADEX.Communication.Plus.Application
{
    /// <summary>
    /// An event of the server's application, for its log.
    /// </summary>
    internal class Information
    {
    }
}
